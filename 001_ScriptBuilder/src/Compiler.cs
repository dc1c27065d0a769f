/*
 * Compiles BASIC-style source files into bytecode and writes the result as a code image, a listing
 * and a C include file. Build runs a fixed pipeline. OpenModule loads a file and Preprocess
 * resolves directives, includes, imports, constants, symbols and class or function headers into
 * the shared Scopes. ExpandLines, ScanLabels and ParseLines then run in that order, followed by
 * data, code and symbol-info generation, a memory check and file output. Every Error call raises
 * the Errors counter, and most later stages run only while it is still zero. OpenModule and
 * Preprocess call each other for included and imported files, switching the process's current
 * directory so relative paths resolve from the including file.
 */
using System;
using System.IO;
using System.Collections.Generic;

namespace ScriptBuilder
{
	public class Compiler
	{
		#region Constants

		// version number
		public readonly string CompilerVersion = "4.1.0 (c)2024 ";

		// file extensions
		public readonly string BAS = ".bas";
		/// <summary>
		/// Extension given to the C-style array file that WriteHexFile produces.
		/// </summary>
		public readonly string INC = ".inc";
		/// <summary>
		/// Extension of the Intel HEX code file that WriteCodeFile produces.
		/// </summary>
		public readonly string CODE = ".cod";
		public readonly string LIST = ".lst";

		#endregion
		#region Attributes

		/// <summary>
		/// Supplies the size and count limits used by CheckMemory, the listing percentages and the
		/// parameter check, and is changed by #target directives.
		/// </summary>
		public readonly Target Target = new Target();

		#endregion

		/// <summary>
		/// Receives every Hint and Error message; when no handler is attached, messages are dropped
		/// but Error still counts them.
		/// </summary>
		public event BuildEventHandler BuildEvent = null;
		#region Properties

		/// <summary>
		/// Flags that select which output files WriteFiles produces and whether GenerateInfo emits
		/// symbol entries.
		/// </summary>
		public BuildOptions BuildOptions { get; set; } = BuildOptions.EmitCodeFile;

        /// <summary>
        /// Set by Build to the main program's directory; import statements search here after the
        /// current directory.
        /// </summary>
        public string ProjectPath { get; set; } = string.Empty;

		/// <summary>
		/// Last place searched by import, root of the Target folder, and the prefix that CanBuild
		/// uses to refuse building library modules.
		/// </summary>
		public string ModulesPath { get; set; } = string.Empty;

		/// <summary>
		/// Defined as a global symbol by Build, so source can test it with #ifdef, and used to pick
		/// the target module for "import target".
		/// </summary>
		public string TargetName { get; set; } = string.Empty;

		/// <summary>
		/// Full paths of every file opened so far; import consults it so a module is pulled in only
		/// once.
		/// </summary>
		public FileList Modules { get; set; } = new FileList();

		public Bytecode Code { get; set; } = new Bytecode(0);

		public Runtime Info { get; set; } = new Runtime();

		public Scopes Scopes { get; set; } = new Scopes();

		public Memory Data { get; set; } = new Memory();


		/// <summary>
		/// Running id for function symbols; each declaration takes the current value and increments
		/// it.
		/// </summary>
		public int Functions { get; set; } = 0;

		/// <summary>
		/// Running id for class types and symbols; a class and its type share the same number.
		/// </summary>
		public int Classes { get; set; } = 0;

		/// <summary>
		/// Count of reported errors; Build skips later stages once it is non-zero, and the final
		/// summary prints it.
		/// </summary>
		public int Errors { get; set; } = 0;

		#endregion
		#region Constructor

		public Compiler()
		{
		}

		#endregion
		#region Methods

		public void Hint(string message)
		{
			// Hints carry no file name or position, only the text.
			if (BuildEvent != null)
				BuildEvent(this, new BuildEventArgs(message, "", 0, 0));
		}

		public void Error(string message, string filename = "", int line = 0)
		{
			// Messages are indented by two spaces and, when a file is known, prefixed as
			// "file(row): ", for example "  main.bas(12): = expected.".
			string text = "  ";

			if (filename != "")
				text += filename + "(" + line.ToString() + "): " + message;
			else
				text += message;

			if (BuildEvent != null)
				BuildEvent(this, new BuildEventArgs(text, filename, line, 0));

			// Incremented even when no handler is attached, because the count alone decides
			// whether Build continues.
			Errors += 1;
		}

		public void Error(string message, string insert, string filename, int line)
		{
			// The message is a format string whose {0} receives the insert, as in "Redeclaration
			// of const '{0}'.".
			string text = string.Format(message, insert);
			Error(text, filename, line);
		}

		/// <summary>
		/// Builds a macro symbol from text such as "(a, b) a+b", replacing each parameter in the
		/// body with #0, #1 and so on by position. Any exception with a non-empty message is
		/// reported as an error at the given file and row; the symbol is returned either way. The
		/// caller checks the parameter count.
		/// </summary>
		Macro ParseMacro(Ident ident, string define, string filename = "", int line = 0)
		{
			Macro symbol = new Macro(ident);
			Reader reader = new Reader(define);
			List<string> idents = new List<string>();

			// parse macro parameters
			try
			{
				// Only a definition that begins with '(' has parameters to parse; otherwise the
				// reader text is kept as the body unchanged.
				if (reader.GetChar() == '(')
				{
					bool quoted = false;

					// State 1 is the start, 2 follows a parameter name, 3 follows a comma and 4
					// follows the closing parenthesis; for example "(a,,b)" throws "Identifier
					// expected." at the second comma because the state is 3, not 2.
					int state = 1;
					while (state != 4)
					{
						string param = GetIdent(reader);

						if (param != null)
						{
							if (state == 2)
								throw new Exception("Comma expected.");

							// Parameter names come back lowercased from GetIdent, so "A" and "a"
							// count as the same name here.
							if (idents.Contains(param))
								throw new Exception("Redeclaration of macro parameter.");

							idents.Add(param);
							state = 2;
						}

						switch (reader.CurrChar)
						{
							case ',':
							if (state != 2)
								throw new Exception("Identifier expected.");
							state = 3;
							break;

							case ')':
							if (state == 3)
								throw new Exception("Missing macro parameter.");
							state = 4;
							break;

							default:
							// Blanks and control characters between tokens are allowed; any other
							// character outside a name, comma or ')' stops the definition.
							if (reader.CurrChar > ' ')
								throw new Exception("Illegal char sequence in macro definition.");
							break;
						}
					}

					// Drops the parameter list so the reader holds only the macro body for the
					// substitution pass.
					reader.Remove(0, reader.CurrPos);
					while (true)
					{
						string name = GetIdent(reader);

						if (name != null && !quoted)
						{
							int index = 0;
							// The position in idents becomes the placeholder number: in "(x, y)
							// y*x" the body becomes "#1*#0".
							foreach (string param in idents)
							{
								if (name == param)
								{
									int start = reader.CurrPos - name.Length - 1;
									string insert = string.Format("#{0}", index);

									reader.Remove(start, name.Length);
									reader.Insert(start, insert);
									// Moves past the inserted placeholder so its digits are not
									// read again as part of a name.
									reader.Forward(insert.Length);
									break;
								}
								index++;
							}
						}

						// Names between double quotes are left untouched, so a parameter name
						// inside a string literal is not substituted.
						if (reader.CurrChar == '"')
							quoted = !quoted;
					}
				}
			}
			catch (Exception e)
			{
                // Exceptions with an empty message are not reported.
                if (e.Message != string.Empty)
                    Error(e.Message, filename, line);
            }

			// The stored body is trimmed of whitespace at both ends.
			symbol.Define = reader.Trim((char[])null);
			symbol.Parameters = idents.Count;

			return symbol;
		}

		/// <summary>
		/// Checks that a constant's value has one of the accepted literal forms and returns a const
		/// symbol holding the trimmed text. A format problem is reported as an error, but the
		/// symbol is still returned so the caller can define it.
		/// </summary>
		Symbol ParseConst(Ident ident, string constant, string filename = "", int line = 0)
		{
			Symbol symbol = new Symbol(SymbolKind.skCONST, ident);
			Reader reader = new Reader(constant);

			// check syntax
			try
			{
				reader.SkipBlanks();
                if (reader.IsDigit() || reader.IsChars("+-"))
                {
                    // Accepted numeric forms: an optional sign with up to ten digits and an
                    // optional fraction of up to ten digits; three dot-separated digit groups;
                    // four dot-separated groups of up to three digits; and a colon-separated form
                    // with an optional third part and an optional fraction.
                    string pattern1 = @"^[+-]?[0-9]{1,10}(\.[0-9]{1,10})?$";
                    string pattern2 = @"^[0-9]{1,2}\.[0-9]{1,2}\.[0-9]{1,4}$";
                    string pattern3 = @"^[0-9]{1,3}\.[0-9]{1,3}\.[0-9]{1,3}\.[0-9]{1,3}$";
                    string pattern4 = @"^[0-9]{1,2}\:[0-9]{1,2}(\:[0-9]{1,2})?(\.[0-9]{1,3})?$";

                    if (!reader.IsRegularExpr(pattern1) &&
                        !reader.IsRegularExpr(pattern2) &&
                        !reader.IsRegularExpr(pattern4) &&
                        !reader.IsRegularExpr(pattern3))
                        throw new Exception("Invalid numeric format - use: -123.456.");
                }
				else if (reader.IsChar('$'))
				{
					// Hexadecimal constants take a '$' and one to eight hex digits, for example
					// $1F.
					string pattern = @"^\$[0-9a-fA-F]{1,8}$";
					if (!reader.IsRegularExpr(pattern))
						throw new Exception("Invalid hexadecimal format - use: $<0..9,A..F>.");
				}
				else if (reader.IsChar('%'))
				{
					// Binary constants take a '%' and one to thirty-two digits of 0 or 1.
					string pattern = @"^%[01]{1,32}$";
					if (!reader.IsRegularExpr(pattern))
						throw new Exception("Invalid binary format - use: %<0,1>.");
				}
				else if (reader.IsChar('\''))
				{
					// A character constant must be exactly one character between single quotes.
					string pattern = @"^\'.\'$";
					if (!reader.IsRegularExpr(pattern))
						throw new Exception("Invalid character format - use: \"<string>\".");
				}
				else if (reader.IsChar('"'))
				{
					// A string constant may hold at most 128 characters between the quotes.
					string pattern = @"^"".{0,128}""$";
					if (!reader.IsRegularExpr(pattern))
						throw new Exception("Invalid string format - use: \"<string>\".");
				}
				else if (reader.IsIdent())
				{
					// A constant may also name another identifier of up to fifty letters, digits
					// or underscores.
					string pattern = @"^[a-zA-Z0-9_]{1,50}$";
					if (!reader.IsRegularExpr(pattern))
						throw new Exception("Syntax error in constant declaration.");
				}
				else throw new Exception("Invalid constant declaration - use: const cc = 123.");
			}
			catch (Exception e)
			{
				// An exception with no message gets a generic "Constant value expected." text.
				if (e.Message != string.Empty)
					Error(e.Message, filename, line);
				else
					Error("Constant value expected.", filename, line);
			}

			symbol.Define = reader.Trim((char[])null);
			return symbol;
		}

		/// <summary>
		/// Accepts a symbol definition of the form ident, ident[index] or ident[index].field, each
		/// part made of letters, digits or underscores, for example regs[100] or regs[4].2, and
		/// returns it as a symbol with the trimmed text. Format problems are reported but the
		/// symbol is still returned.
		/// </summary>
		Symbol ParseSymbol(Ident ident, string define, string filename = "", int line = 0)
		{
			Symbol symbol = new Symbol(SymbolKind.skSYMBOL, ident);
			Reader reader = new Reader(define);

			// check syntax
			try
			{
				reader.SkipBlanks();
				if (reader.IsIdent())
				{
					string pattern = @"^[_a-zA-Z0-9]+(\[[_a-zA-Z0-9]+\])?(\.[_a-zA-Z0-9]+)?$";
					if (!reader.IsRegularExpr(pattern))
						throw new Exception("Invalid symbol format - use: <ident>[<digits>].<digits>.");
				}
				else throw new Exception("Invalid symbol declaration - use: symbol sym = regs[100].");
			}
			catch (Exception e)
			{
				if (e.Message != string.Empty)
					Error(e.Message, filename, line);
				else
					Error("Symbol definition expected.", filename, line);
			}

			symbol.Define = reader.Trim((char[])null);
			return symbol;
		}

		/// <summary>
		/// Opens a new class scope for the symbol through Scopes.NewScope and returns it; the
		/// header text is handed to a Scanner.
		/// </summary>
		Scope ParseClass(Class symbol, string header, string filename = "", int line = 0)
		{
			Scope scope = Scopes.NewScope(ScopeKind.scCLASS, symbol);
			Scanner scanner = new Scanner(header);

			try
			{
			}
			catch (Exception e)
			{
				if (e.Message != string.Empty)
					Error(e.Message, filename, line);
			}

			return scope;
		}

		/// <summary>
		/// Opens a function scope and defines one parameter symbol per declared parameter from a
		/// header such as "(int a, int b[] = f(1,2))". Parameters get offsets -1, -2 and so on in
		/// order. Array parameters are marked with an unlimited length, and a default value marks
		/// the parameter as having a default while its tokens are skipped. Errors are reported
		/// against the given file and row, and the scope is returned even then, with whatever was
		/// defined so far.
		/// </summary>
		Scope ParseFunction(Function function, string header, string filename = "", int line = 0)
		{
			Scope scope = Scopes.NewScope(ScopeKind.scFUNCTION, function);
			Scanner scanner = new Scanner(header);

			try
			{
				if (scanner.GetToken(-1) == Token.tokLPAR)
				{
					int offset = -1;

					scanner.GetToken(-1);
					while (scanner.CurrToken != Token.tokRPAR)
					{
						if (scanner.IsType())
						{
							Type type = Type.GetType((Ident)scanner.CurrIdent);
							if (scanner.GetToken(-1) == Token.tokIDENT)
							{
								Ident ident = (Ident)scanner.CurrIdent;

								if (!scope.IsDefined(ident))
								{
									// Offsets count downward from -1, so the first parameter gets
									// -1, the second -2 and so on.
									Parameter variable = new Parameter(SymbolKind.skPARAMETER, ident, type, offset--);
									int level = 0;

									if (scanner.GetToken(-1) == Token.tokLBRAK)
									{
										// An empty "[]" declares an array parameter of unlimited
										// length; anything between the brackets is rejected with
										// "] expected.".
										variable.MakeArray(int.MaxValue);

										scanner.GetToken(-1);
										if (scanner.CurrToken == Token.tokRBRAK)
											scanner.GetToken(-1);
										else throw new Exception("] expected.");
									}

									if (scanner.CurrToken == Token.tokASSIGN)
									{
										variable.MakeDefault();
										scanner.GetToken(-1);

										// Skips the default-value tokens, tracking parenthesis
										// depth so commas inside a call do not end the value. For
										// "b = max(1,2))" the depth rises to 1 at '(', the inner
										// comma is ignored, falls to 0 at the first ')', and the
										// header's closing ')' makes it -1, which leaves CurrToken
										// at tokRPAR and ends the parameter loop.
										while (scanner.CurrToken != Token.tokNONE)
										{
											// A comma at depth 0 ends this parameter's default; it
											// is consumed here so the next parameter's type comes
											// next.
											if (scanner.CurrToken == Token.tokCOMMA && level == 0)
											{
												scanner.GetToken(-1);
												break;
											}

											if (scanner.CurrToken == Token.tokLPAR)
												level++;

											if (scanner.CurrToken == Token.tokRPAR)
												level--;

											if (level < 0)
												break;

											scanner.GetToken(-1);
										}
									}

									scope.Define(variable);
								}
								else
								{
									string text = string.Format("Redefinition of function parameter {0}.", ident);
									throw new Exception(text);
								}

								// Steps over the comma between parameters that have no default
								// value.
								if (scanner.CurrToken == Token.tokCOMMA)
									scanner.GetToken(-1);
							}
							else throw new Exception("Parameter name expected.");
						}
						else throw new Exception("Type identifier expected.");
					}

					if (scanner.CurrToken != Token.tokRPAR)
						throw new Exception(") expected.");
				}
				else throw new Exception("() expected.");
			}
			catch (Exception e)
			{
				if (e.Message != string.Empty)
					Error(e.Message, filename, line);
			}

			return scope;
		}

		//
		// interpret all preprocessor directives
		//
		void Preprocess(Module module)
		{
			// Open class scope, set by a class header and cleared at ENDCLASS.
			Scope symbolScope = null;
			// Open function scope, set by a function header and cleared at ENDFUNCTION or
			// ENDCLASS.
			Scope functionScope = null;

			// Depth counters for #region and #ifdef/#ifndef nesting; any value left above zero at
			// the end is reported as an unexpected end of file.
			int region = 0;
			int ifdef = 0;
			int index = 0;

			while (index < module.Count)
			{
				Line line = module[index];

				line.Strip();

				if (line.IsEmpty)
				{
					// remove the line
					module.RemoveAt(index);
				}
				else
				{
					// handle multi lines (with trailing backslash)
					if (line.IsMultiline)
					{
						// The next line is merged into this one and the same index is examined
						// again, so a chain of continued lines collapses into one line. A
						// continuation on the last line has nothing to join and the line is
						// handled as it stands.
						if (index + 1 < module.Count)
						{
							line.Append(module[index + 1].Trim());
							module.RemoveAt(index + 1);
							continue;
						}
					}

					//
					// handle directives
					//
					if (line.IsDirective)
					{
						//
						// #define <ident> (<ident {,<ident>}>) <define>
						//
						if (line.IsDefine)
						{
							// The rest of the line after the name becomes the definition; a
							// leading '(' marks a macro with parameters, anything else is a plain
							// text replacement in the global scope.
							if (line.GetToken(-1) == Token.tokIDENT)
							{
								Scope scope = Scopes.Global;
								Ident ident = (Ident)line.CurrIdent;
								string define = line.GetTokens(-1);

								if (define.StartsWith("("))
								{
									Macro macro = ParseMacro(ident, define, module.FileName, line.Row);

									// Macros with parentheses must take between one and ten
									// parameters; violations are reported but the macro is still
									// defined.
									if (macro.Parameters == 0)
										Error("At least one parameter required.", module.FileName, line.Row);

									if (macro.Parameters > 10)
										Error("Too many macro parameters (max. 10).", module.FileName, line.Row);

									scope.Define(macro);
								}
								else
								{
									scope.Define(ident, define);
								}
							}
							else Error("#define expected an identifier.", module.FileName, line.Row);
						}

						//
						// #undef <ident>
						//
						else if (line.IsUndef)
						{
							if (line.GetToken(-1) == Token.tokIDENT)
							{
								Scope scope = Scopes.Global;
								Ident ident = (Ident)line.CurrIdent;

								scope.Undefine(ident);
							}
							else Error("#undef expected an identifier.", module.FileName, line.Row);
						}

						//
						// #ifdef <ident>
						//
						else if (line.IsIfdef)
						{
							// The depth is raised before the name is checked, so the matching
							// #endif always has something to decrement.
							ifdef += 1;

							if (line.GetToken(-1) == Token.tokIDENT)
							{
								Scope scope = Scopes.Global;
								Ident ident = (Ident)line.CurrIdent;

								// When the name is not defined, module.RemoveBlock drops the block
								// starting at this directive and the same index is examined again
								// without advancing.
								if (scope.Lookup(ident) == null)
								{
									module.RemoveBlock(index);
									continue;
								}
							}
							else Error("#ifdef expected an identifier.", module.FileName, line.Row);
						}

						//
						// #ifndef <ident>
						//
						else if (line.IsIfndef)
						{
							ifdef += 1;

							if (line.GetToken(-1) == Token.tokIDENT)
							{
								Scope scope = Scopes.Global;
								string ident = line.CurrIdent;

								if (scope.Lookup((Ident)ident) != null)
								{
									module.RemoveBlock(index);
									continue;
								}
							}
							else Error("#ifndef expected an identifier.", module.FileName, line.Row);
						}

						//
						// #else
						//
						else if (line.IsElse)
						{
							// Reaching #else here means the preceding branch was kept, so the
							// block from the #else onward is dropped.
							if (ifdef > 0)
							{
								module.RemoveBlock(index);
								continue;
							}
							else Error("#else without #if[n]def.", module.FileName, line.Row);
						}

						//
						// #endif
						//
						else if (line.IsEndif)
						{
							if (ifdef > 0)
								ifdef--;
							else Error("#endif without #if[n]def.", module.FileName, line.Row);
						}

						//
						// #error <string>
						//
						else if (line.IsError)
						{
							if (line.GetToken(-1) == Token.tokSTRING)
							{
								string text = line.CurrString;
								Error(text, module.FileName, line.Row);
							}
							else Error("#error expected a message string.", module.FileName, line.Row);
						}

						//
						// #target <ident> <int>
						//
						else if (line.IsTarget)
						{
							if (line.GetToken(-1) == Token.tokIDENT)
							{
								string ident = line.CurrIdent;

								if (line.GetToken(-1) == Token.tokINT)
								{
									int value = line.CurrInt;

									// Target.SetProperty decides which property names and values
									// are valid; a false result is reported as an error.
									if (!Target.SetProperty(ident, value))
										Error("Invalid target property.", module.FileName, line.Row);
								}
								else Error("#target expected a property value.", module.FileName, line.Row);
							}
							else Error("#target expected a property name.", module.FileName, line.Row);
						}

						//
						// #include <ident> | <string>
						//
						else if (line.IsInclude)
						{
							Token next = line.GetToken(-1);
							// Relative include names resolve against the current directory, which
							// OpenModule sets to the including file's directory.
							string dir = Directory.GetCurrentDirectory();
							string filename = null;

							if (next == Token.tokIDENT)
							{
								Scope scope = Scopes.Global;
								Ident ident = (Ident)line.CurrIdent;
								Symbol symbol = scope.Lookup(ident);
								if (symbol != null)
								{
									// An identifier is accepted only when it names a global define
									// whose text starts with a double quote; the quotes are
									// stripped to give the file name.
									string define = symbol.Define.Trim();

									// check for leading quote
									if (define.StartsWith("\""))
									{
										// remove quotes and make full path
										string filepath = define.Trim(new char[] { '"' });
										string pathname = Path.Combine(dir, filepath);
										filename = Path.GetFullPath(pathname);
									}
									else Error("#include expected a file name.", module.FileName, line.Row);
								}
								else Error("#include expected a file name.", module.FileName, line.Row);
							}
							else if (next == Token.tokSTRING)
							{
								string filepath = line.CurrString;
								string pathname = Path.Combine(dir, filepath);
								filename = Path.GetFullPath(pathname);
							}
							else Error("#include expected a file name.", module.FileName, line.Row);

							if (filename != null)
							{
								Module include = new Module(filename);

								// OpenModule preprocesses the included file completely, so after
								// splicing its lines in, the index jumps past them rather than
								// processing them again. Unlike import, include does not check
								// Modules, so the same file can be included more than once.
								if (OpenModule(include))
								{
									module.RemoveAt(index);
									module.InsertRange(index, include);
									index += include.Count;
									continue;
								}
								else
								{
									string text = string.Format("Can't open include file: '{0}'.", filename);
									Error(text, module.FileName, line.Row);
								}
							}
						}

						//
						// #region <ident>
						//
						else if (line.IsRegion)
						{
							region++;

							if (line.GetToken(-1) != Token.tokIDENT)
								Error("#region expected an identifier.", module.FileName, line.Row);
						}

						//
						// #endregion
						//
						else if (line.IsEndregion)
						{
							if (region > 0)
								region--;
							else
								Error("#endregion without #region.", module.FileName, line.Row);
						}

						else Error("Unknown directive.", module.FileName, line.Row);
						// Every directive line, including unknown or faulty ones, is removed after
						// handling, so none reaches the later stages.
						module.RemoveAt(index);
					}

					//
					// handle constants
					//
					else if (line.IsConst)
					{
						if (line.GetToken(-1) == Token.tokIDENT)
						{
							// Constants go into the currently open scope, so a const inside a
							// function or class is local to it.
							Scope scope = Scopes.Local;
							Ident ident = (Ident)line.CurrIdent;

							// A redeclaration is reported, yet the new constant is still parsed
							// and defined.
							if (scope.IsDefined(ident))
								Error("Redeclaration of const '{0}'.", (string)ident, module.FileName, line.Row);

							if (line.GetToken(-1) == Token.tokASSIGN)
							{
								Symbol symbol = ParseConst(ident, line.GetTokens(-1), module.FileName, line.Row);
								scope.Define(symbol);
							}
							else Error("= expected.", module.FileName, line.Row);
						}
						else Error("Const expected a const name.", module.FileName, line.Row);
						module.RemoveAt(index);
					}

					//
					// handle symbols
					//
					else if (line.IsSymbol)
					{
						if (line.GetToken(-1) == Token.tokIDENT)
						{
							Scope scope = Scopes.Local;
							Ident ident = (Ident)line.CurrIdent;

							if (scope.IsDefined(ident))
								Error("Redeclaration of symbol '{0}'.", (string)ident, module.FileName, line.Row);

							if (line.GetToken(-1) == Token.tokASSIGN)
							{
								Symbol symbol = ParseSymbol(ident, line.GetTokens(-1), module.FileName, line.Row);

								// When the definition names another symbol declared with symbol,
								// its definition is copied, so "symbol b = a" after "symbol a =
								// regs[1]" stores regs[1] in b rather than a.
								Symbol prev = scope.Lookup((Ident)symbol.Define);
								if (prev != null && prev.Kind == SymbolKind.skSYMBOL)
									symbol.Define = prev.Define;

								scope.Define(symbol);
							}
							else Error("= expected.", module.FileName, line.Row);
						}
						else Error("Symbol expected a symbol name.", module.FileName, line.Row);
						module.RemoveAt(index);
					}

					//
					// handle import statements
					//
					else if (line.IsImport)
					{
						// Dotted names form a relative path: "import io.serial" looks for
						// io/serial.bas.
						if (line.GetToken(-1) == Token.tokIDENT)
						{
							// store the current directory
							string dir = Directory.GetCurrentDirectory();

							// get the first path name
							string path = line.CurrIdent;

							// get remaining path names
							while (line.GetToken(-1) == Token.tokDOT)
							{
								if (line.GetToken(-1) == Token.tokIDENT)
									path = Path.Combine(path, line.CurrIdent);
								else Error("Invalid module path.", module.FileName, line.Row);
							}

							// With FROM, the dotted path is placed under the given folder, taken
							// from a quoted string or from a global define holding a quoted
							// string; for example "import io.serial from "lib"" resolves to
							// <dir>/lib/io/serial.bas.
							if (line.CurrToken == Token.keyFROM)
							{
								Token next = line.GetToken(-1);

								if (next == Token.tokIDENT)
								{
									Scope scope = Scopes.Global;
									Ident ident = (Ident)line.CurrIdent;
									Symbol symbol = scope.Lookup(ident);
									if (symbol != null)
									{
										string define = symbol.Define.Trim();

										// check for leading quote
										if (define.StartsWith("\""))
										{
											// remove quotes and make rel path
											string filepath = define.Trim(new char[] { '"' });
											string pathname = Path.Combine(dir, filepath);
											string filename = Path.Combine(pathname, path + BAS);
											path = Path.GetFullPath(filename);
										}
										else Error("Import from path expected a path name.", module.FileName, line.Row);
									}
									else Error("Import from path expected a path name.", module.FileName, line.Row);
								}
								else if (next == Token.tokSTRING)
								{
									string filepath = line.CurrString;
									string pathname = Path.Combine(dir, filepath);
									string filename = Path.Combine(pathname, path + BAS);
									path = Path.GetFullPath(filename);
								}
								else Error("Import from path expected a path name.", module.FileName, line.Row);
							}

							// check for target platform
							else if (path.ToLower() != "target" || TargetName == "")
							{
								// check for the relative path in dir
								string filename = path + BAS;
								path = Path.Combine(dir, filename);

								// check for the relative path in project dir
								if (!File.Exists(path))
									path = Path.Combine(ProjectPath, filename);

								// check for the absolute path in modules folder
								if (!File.Exists(path))
									path = Path.Combine(ModulesPath, filename);
							}
							else
							{
								// load the public functions for the selected target platform
								string prefix = Path.Combine(ModulesPath, "Target");
								string filename = TargetName + BAS;
								path = Path.Combine(prefix, filename);
							}

							// include file if not included earlier
							if (!Modules.Find(path))
							{
								Module import = new Module(path);

								if (OpenModule(import))
								{
									module.RemoveAt(index);
									module.InsertRange(index, import);
									// The imported lines are already preprocessed by OpenModule,
									// so the index moves past them.
									index += import.Count;
									continue;
								}
								else Error("Can't open module: '{0}'.", path, module.FileName, line.Row);
							}
						}
						module.RemoveAt(index);
					}

					else
					{
						//
						// handle class declaration
						//
						if (line.IsClassDecl)
						{
							if (line.IsClass)
							{
								// A class header while a function or class is still open is
								// reported, but the new class is still processed.
								if (functionScope != null)
									Error("ENDFUNCTION expected.", module.FileName, line.Row);
								else if (symbolScope != null)
									Error("ENDCLASS expected.", module.FileName, line.Row);

								line.GetToken(-1);
								if (line.CurrToken == Token.tokIDENT)
								{
									Scope scope = Scopes.Local;
									Ident ident = (Ident)line.CurrIdent;

									if (!scope.IsDefined(ident))
									{
										// Classes is read for the type and then post-incremented
										// for the class, so both get the same number.
										Type type = new Type(TypeKind.tkCLASS, ident, Classes);
										Class symbol = new Class(ident, type, Classes++);

										if (type != null && symbol != null)
										{
											Scope classScope = ParseClass(symbol, line.GetTokens(-1), module.FileName, line.Row);

											if (classScope != null)
											{
												Range range = new Range(module.FileName, line.Row, 0);
												symbol.Scope = classScope;
												classScope.Range = range;
												type.Scope = classScope;
											}

											scope.Define(symbol);
											symbolScope = classScope;
										}
									}
									else Error("Redeclaration of class '{0}'.", (string)ident, module.FileName, line.Row);
								}
								else Error("Class declaration expected a class name.", module.FileName, line.Row);
							}
							else
							{
								// ENDCLASS while a function is still open reports the unclosed
								// function at its start row, closes its range and forgets it
								// before closing the class.
								if (functionScope != null)
								{
									Range range = functionScope.Range;
									Error("No matching ENDFUNCTION found for '{0}'.", (string)functionScope.Ident, range.FileName, range.StartRow);
									range.EndRow = line.Row;
	                                functionScope = null;
	                            }
								if (symbolScope != null)
								{
									Range range = symbolScope.Range;
									// Scopes.CloseScopes is used here while ENDFUNCTION uses
									// Scopes.CloseScope; the row of ENDCLASS becomes the end of
									// the class range.
									Scopes.CloseScopes();
									range.EndRow = line.Row;
	                                symbolScope = null;
								}
								else Error("ENDCLASS without matching class declaration", module.FileName, line.Row);
							}
						}

						//
						// handle function declaration
						//
						if (line.IsFunctionDecl)
						{
							if (line.IsFunction)
							{
								Type type = Type.Void;

								// A second function header before ENDFUNCTION is reported, but the
								// new function is still declared.
								if (functionScope != null)
									Error("ENDFUNCTION expected.", module.FileName, line.Row);

								line.GetToken(-1);
								// A leading type name sets the return type; without it the
								// function is Void and the current token must be its name.
								if (line.IsType())
								{
									type = Type.GetType((Ident)line.CurrIdent);
									line.GetToken(-1);
								}

								if (line.CurrToken == Token.tokIDENT)
								{
									Scope scope = Scopes.Local;
									Ident ident = (Ident)line.CurrIdent;

									if (!scope.IsDefined(ident))
									{
										Function symbol = new Function(ident, type, Functions++);
										if (symbol != null)
										{
											Scope newScope = ParseFunction(symbol, line.GetTokens(-1), module.FileName, line.Row);

											if (newScope != null)
											{
												Range range = new Range(module.FileName, line.Row, 0);
												// The new scope holds only the parameters at this
												// point, so its symbol count is the parameter count
												// checked against Target.MaxParameters.
												int cnt = newScope.Symbols.Count;

												if (cnt > Target.MaxParameters)
													Error("Too many function parameters.", module.FileName, line.Row);

												symbol.Params = cnt;
												symbol.Scope = newScope;
												newScope.Range = range;
											}

											scope.Define(symbol);
											functionScope = newScope;
										}
									}
									else Error("Redeclaration of function '{0}'.", (string)ident, module.FileName, line.Row);
								}
								else Error("Function declaration expected a function name.", module.FileName, line.Row);
							}
							else
							{
								if (functionScope != null)
								{
									Range range = functionScope.Range;
									// Closes the function's scope and records the ENDFUNCTION row
									// as the end of its range.
									Scopes.CloseScope();
									range.EndRow = line.Row;
	                                functionScope = null;
	                            }
								else Error("ENDFUNCTION without matching function declaration", module.FileName, line.Row);
							}
						}

						// Each kept line remembers its scope so that ScanLabels can define labels
						// there; the Preprocess flag is cleared on each kept line.
						line.Scope = Scopes.Local;
						line.Preprocess = false;

						index++;
					}
				}
			}

			// An unclosed function is reported first; an unclosed class, or leftover #region or
			// #ifdef depth, is reported only if no function is open.
			if (functionScope != null)
			{
				Range range = functionScope.Range;
				Error("No matching ENDFUNCTION found for '{0}'.", (string)functionScope.Ident, range.FileName, range.StartRow);
			}
			else if (symbolScope != null)
			{
				Range range = symbolScope.Range;
				Error("No matching ENDCLASS found for '{0}'.", (string)symbolScope.Ident, range.FileName, range.StartRow);
			}
			else if (region != 0 || ifdef != 0)
				Error("Unexpected end of file.", module.FileName, module.LineCount);
		}

		/// <summary>
		/// Loads the module's file, records it in Modules and preprocesses it with the current
		/// directory set to the file's own folder, restoring the previous directory afterwards.
		/// Returns false, without reporting, when loading fails; the caller reports it.
		/// </summary>
		bool OpenModule(Module module)
		{
			if (module.LoadFromFile(null))
			{
				string filename = module.FileName;
				string dirname = Path.GetDirectoryName(filename);
				string prevdirname = Directory.GetCurrentDirectory();

				// Each opened file name is shown as a progress hint.
				Hint("  " + filename);
				Modules.Add(filename);

				Directory.SetCurrentDirectory(dirname);
				// Preprocess may open further modules, which in turn switch directory, so nested
				// relative includes resolve from their own files.
				Preprocess(module);
				Directory.SetCurrentDirectory(prevdirname);

				return true;
			}
			else return false;
		}
		//
		// expand symbols and macros
		//
		void ExpandLines(Module program)
		{
			int index = 0;

			while (index < program.Count)
			{
				Line line = program[index];

				// The global file and line values are updated before each expansion, using the
				// program's file name and the line's row.
				Scopes.Global.DefineFile(program.FileName);
				Scopes.Global.DefineLine(line.Row);

				if (line.ExpandSymbols())
				{
					if (line.IsEmpty)
					{
						program.RemoveAt(index);
						continue;
					}
				}
				else Error("Can't expand symbols.", program.FileName, line.Row);

				index++;
			}
		}

		//
		// generate all label definitions
		//
		void ScanLabels(Module program)
		{
			int index = 0;

			while (index < program.Count)
			{
				Line line = program[index];

				if (line.IsLabeled)
				{
					Scope scope = line.Scope;
					string ident = line.CurrIdent;
					// The position is read before the next token is fetched, so it marks where the
					// label ends and the statement begins.
					int position = line.CurrPos;

					if (!scope.IsDefined((Ident)ident))
					{
						Label label = new Label((Ident)ident, index);
						scope.Define(label);
					}
					else Error("Redeclaration of label '{0}'.", ident, program.FileName, line.Row);
					
					if (line.GetToken(-1) == Token.tokEOL)
					{
						program.RemoveAt(index);
						continue;
					}

					line.Remove(0, position);
				}
				index++;
			}
		}

		//
		// parse line tokens using grammar
		//
		void ParseLines(Module program)
		{
			Parser parser = new Parser(this);
			Module module = null;
			
			foreach (Line line in program)
			{
				if (line.Module != module)
					parser.CheckFlow();

				parser.ParseLine(line);
				module = line.Module;
			};

			parser.CheckFlow();
		}

		// check if module is allowed to build
		bool CanBuild(Module module)
		{
			string fileName = module.FileName.ToLower();
			string prefix = ModulesPath.ToLower();

            if (prefix != string.Empty && fileName.StartsWith(prefix))
				return false;

			return true;
		}

		//
		// generate variable data
		//
		void GenerateData(Module module)
		{
			foreach (Variable variable in Scopes.Global.Variables)
				Data.Add(variable);
		}

		//
		// generate byte code
		//
		void GenerateCode(Module module)
		{
			int codeLabel = 0;

			// append all line code
			foreach (Line line in module)
			{
				Bytecode code = line.Code;
				if (code != null)
				{
					Code.Append(code);
					codeLabel = code.CodeLabel;
				}
			}

			// append HALT assembler instruction
			Code.Finalize(codeLabel + 1);
		}

		//
		// generate symbol information
		//
		void GenerateInfo(Module module)
		{
			if (BuildOptions.HasFlag(BuildOptions.EmitSymbolInfo))
			{
				// emit information entries for all declared symbols
				foreach (Symbol symbol in Scopes.Global.Properties)
				{
					Ident ident = symbol.Ident;
                    string define = symbol.Define;

                    if (symbol.IsAdc) Info.EmitProperty(InfoKind.infADC, ident, define);
                    else if (symbol.IsPwm) Info.EmitProperty(InfoKind.infPWM, ident, define);
                    else if (symbol.IsPin) Info.EmitProperty(InfoKind.infPIN, ident, define);
                    else if (symbol.IsPort) Info.EmitProperty(InfoKind.infPORT, ident, define);
                    else if (symbol.IsDrive) Info.EmitProperty(InfoKind.infDRIVE, ident, define);
                    else if (symbol.IsTimer) Info.EmitProperty(InfoKind.infTIMER, ident, define);
                    else if (symbol.IsCounter) Info.EmitProperty(InfoKind.infCOUNTER, ident, define);
                    else if (symbol.IsTrigger) Info.EmitProperty(InfoKind.infTRIGGER, ident, define);
                }

				// emit information entries for all declared symbols
				foreach (Symbol symbol in Scopes.Global.Registers)
				{
					Ident ident = symbol.Ident;
					string define = symbol.Define;

					Info.EmitRegister(ident, define);
				}

				// emit debug information entries for all declared variables
				foreach (Variable variable in Scopes.Global.Variables)
				{
					Ident ident = variable.Ident;
					Type type = variable.Type;
					int varid = variable.Id;

					Info.EmitVariable(ident, type, varid);
				}

				// emit end of symbols information
				Info.EmitEnd();
			}
		}

		// check for program or data memory overflow
		void CheckMemory(Module module)
		{
			if (Data.Size >= Target.MaxDataSize)
			{
				float used = Data.Size / 1024.0f;
				float available = Target.MaxDataSize / 1024.0f;

				string text = string.Format("Variable size of {0:F1}kB exceeds available data memory of {1:F1}kB!", used, available);
				// Commas from a locale's decimal format become dots, and ".0" is removed so whole
				// values print without a fraction.
				text = text.Replace(',', '.'); text = text.Replace(".0", ""); // remove decimal for round values
				Error(text, module.FileName, 0);
			}

			if (Code.Size + Info.Size > Target.MaxCodeSize)
			{
				float used = (Code.Size + Info.Size) / 1024.0f;
				float available = Target.MaxCodeSize / 1024.0f;

				string text = string.Format("Program size of {0:F1}kB exceeds available code memory of {1:F1}kB!", used, available);
				text = text.Replace(',', '.'); text = text.Replace(".0", ""); // remove decimal for round values
				Error(text, module.FileName, 0);
			}
		}

		#region Write output files

		//
		// write binary code file - *.cod
		//
		void WriteCodeFile(Module module)
		{
			string filename = module.FileName;
			string codename = Path.ChangeExtension(filename, CODE);
			string basename = Path.GetFileNameWithoutExtension(codename);

			string version = CompilerVersion;
			string platform = TargetName;

			Hint("  " + codename);
			using (StreamWriter writer = new StreamWriter(codename))
			{
				// write file header
				string timestamp = DateTime.Now.ToString("dd.MM.yyyy HH:mm:ss");
				string[] codeImage = Code.ToIntelHex(0, 32);

				writer.WriteLine("[Info]");
				writer.WriteLine(" Build = " + timestamp);
				writer.WriteLine(" Version = " + version);
				writer.WriteLine(" Project = " + basename);
				writer.WriteLine(" Platform = " + platform);

				writer.WriteLine("[Program]");
				foreach (string line in codeImage)
					writer.WriteLine(line);

				if (Info.Size > 0)
				{
					// Symbol records start at Code.Size, so in the address space the symbol info
					// directly follows the code.
					string[] symbolImage = Info.ToIntelHex(Code.Size, 32);

					writer.WriteLine("[Symbols]");
					foreach (string line in symbolImage)
						writer.WriteLine(line);
				}

				// write end of intel hex file
				writer.WriteLine(":00000001FF");
				writer.Close();
			}
		}

		//
		// write listings file - *.lst
		//
		void WriteListFile(Module module)
		{
			string filename = module.FileName;
			string listname = Path.ChangeExtension(filename, LIST);
			string basename = Path.GetFileNameWithoutExtension(listname);

			string version = CompilerVersion;
			string platform = TargetName;

			Hint("  " + listname);
			using (StreamWriter writer = new StreamWriter(listname))
			{
				string timestamp = DateTime.Now.ToString("dd.MM.yyyy HH:mm:ss");
				string lastFileName = string.Empty;
				List<Variable> variables = Scopes.Global.Variables;
				List<Function> functions = Scopes.Functions;

				int functionNum = functions.Count;
				int variableNum = variables.Count;

				int dataSize = 0;
				int codeSize = 0;
				int codePos = 0;

				writer.WriteLine("Listfile produced by Embedded BASIC Compiler (c)2024 TORDAVIO embedded software");
				writer.WriteLine();
				writer.WriteLine("  Build: " + timestamp);
				writer.WriteLine("  Version: " + version);
				writer.WriteLine("  Project: " + basename);
				writer.WriteLine("  Platform: " + platform);
				writer.WriteLine();

				writer.WriteLine("  Line   Label   Address   Code");
				writer.WriteLine("  -----------------------------");

				// emit debug information for all source code lines
				foreach (Line line in module)
				{
					Bytecode code = line.Code;
					string mnem = string.Empty;

					// GetMnemonic returns the byte length of the instruction at the given offset
					// and zero when no more remain, which ends the loop below.
					int codeLen = code.GetMnemonic(ref mnem, 0);
					// A bracketed file header is printed whenever the source file changes between
					// lines.
					if (line.Module.FileName != lastFileName)
					{
						string header = string.Format("  [{0}]", line.Module.FileName);
						writer.WriteLine();
						writer.WriteLine(header);
						lastFileName = line.Module.FileName;
					}

					int codeOfs = 0;
					while (codeLen > 0)
					{
						Scope scope = line.Scope;
						string list;

						// first mnemonic add line info
						if (codeOfs == 0)
							list = string.Format("  {0,4:D}:   L{1,-4:D}   ${2,-5:X4}   ", line.Row, code.CodeLabel, codePos);

						// next mnemonic just add nulls
						else list = string.Format("          --      ${0:X4}    ", codePos);

						// add indentation
						switch (scope.Kind)
						{
							// Inside a class method, instructions are indented four spaces and the
							// FUNCTION instruction two; in a plain function only non-FUNCTION
							// instructions are indented by two.
							case ScopeKind.scFUNCTION:
							if (scope.Parent.IsClass)
							{
								if (!mnem.StartsWith("FUNCTION"))
									list += "    ";
								else
									list += "  ";
							}
							else if (!mnem.StartsWith("FUNCTION")) list += "  ";
							break;

							case ScopeKind.scCLASS:
							if (!mnem.StartsWith("CLASS"))
								list += "  ";
							break;
						}

						writer.WriteLine(list + mnem);
						codePos += codeLen;
						codeOfs += codeLen;
						codeLen = code.GetMnemonic(ref mnem, codeOfs);
					}
					codeSize += line.Code.Size;
				}

				// emit debug information entries for all declared symbols
				if (Info.Size > 0)
				{
					string entry = string.Empty;
					int entryLen = Info.GetEntry(ref entry, 0);

					writer.WriteLine();
					writer.WriteLine("  Symbols");
					writer.WriteLine("  -------");
					writer.WriteLine();

					int entryOfs = 0;
					while (entryLen > 0)
					{
						string list = "   ";
						// Trailing '0' characters are trimmed from each symbol entry before
						// printing.
						writer.WriteLine(list + entry.TrimEnd(new char[] { '0' }));

						codeSize += entryLen;
						entryOfs += entryLen;
						entryLen = Info.GetEntry(ref entry, entryOfs);
					}
					// The listing's code size counts one byte after the symbol entries and four
					// more bytes after all line code and symbols.
					codeSize += 1;
				}

				codeSize += 4;

				// count size of variables
				foreach (Variable variable in variables)
					dataSize += variable.Type.MemSize;

				writer.WriteLine();
				writer.WriteLine("  ----");
				// Percentages use integer division, so 3000 bytes of a 32768-byte limit print as
				// 9%.
				writer.WriteLine(string.Format("  Code size: {0} bytes ({1}%)", codeSize, codeSize * 100 / Target.MaxCodeSize));
				writer.WriteLine(string.Format("  Data size: {0} bytes ({1}%)", dataSize, dataSize * 100 / Target.MaxDataSize));
				writer.WriteLine(string.Format("  Variables: {0} ({1}%)", variableNum, variableNum * 100 / Target.MaxVariables));
				writer.WriteLine(string.Format("  Functions: {0} ({1}%)", functionNum, functionNum * 100 / Target.MaxFunctions));
				writer.Close();
			}
		}

		//
		// write include file - *.inc
		//
		void WriteHexFile(Module module)
		{
			string filename = module.FileName;
			string incname = Path.ChangeExtension(filename, INC);
			string basename = Path.GetFileNameWithoutExtension(incname);

			string version = CompilerVersion;
			string platform = TargetName;

			Hint("  " + incname);
			using (StreamWriter writer = new StreamWriter(incname))
			{
				// write file header
				string timestamp = DateTime.Now.ToString("dd.MM.yyyy HH:mm:ss");
				string[] codeImage = Code.ToHexCode(16);

				writer.WriteLine("// Build = " + timestamp);
				writer.WriteLine("// Version = " + version);
				writer.WriteLine("// Project = " + basename);
				writer.WriteLine("// Platform = " + platform);

				writer.WriteLine("\nconst unsigned char Code[] = ");
				writer.WriteLine("{");
				foreach (string line in codeImage)
					writer.WriteLine("\t" + line);

				writer.WriteLine("}");

				if (Info.Size > 0)
				{
					string[] symbolImage = Info.ToHexCode(16);

					writer.WriteLine("\nconst unsigned char Symbols[] = ");
					writer.WriteLine("{");
					foreach (string line in symbolImage)
						writer.WriteLine("\t" + line);

					writer.WriteLine("}");
				}

				// end of include file
				writer.Close();
			}
		}

		//
		// write output files
		//
		void WriteFiles(Module module)
		{
			if (BuildOptions.HasFlag(BuildOptions.EmitCodeFile))
				WriteCodeFile(module);

			if (BuildOptions.HasFlag(BuildOptions.EmitListFile))
				WriteListFile(module);

			if (BuildOptions.HasFlag(BuildOptions.EmitHexFile))
				WriteHexFile(module);
		}
		#endregion

		//
		// build a compilation unit
		//
		public void Build(string filename)
		{
			Module program = new Module(filename);

			Hint("Embedded BASIC Compiler V4.1.0 (c)2024 TORDAVIO embedded software");
			Hint(" ");
			Hint("Compiling...");

			// DEBUGGING, the target name and the date and time are defined in the global scope
			// before the file is opened, so preprocessing can test them.
			if (BuildOptions.HasFlag(BuildOptions.EmitDebugInfo))
				Scopes.Global.Define((Ident)"DEBUGGING", "");

			Scopes.Global.Define((Ident)TargetName, "");
			Scopes.Global.DefineDate();
			Scopes.Global.DefineTime();

			// Set before opening so imports inside the program can search the project directory.
			ProjectPath = program.PathName;

			if (OpenModule(program))
			{
				if (Errors == 0) ExpandLines(program);
				if (Errors == 0) ScanLabels(program);
				if (Errors == 0) ParseLines(program);

				// CanBuild is checked after parsing, so a library module is still checked for
				// errors but generates nothing.
				if (CanBuild(program))
				{
					if (Errors == 0)
					{
						Hint("Generating...");

						// generate global data
						GenerateData(program);

						// generate byte code
						GenerateCode(program);

						// generate symbol info
						GenerateInfo(program);

						// check for memory overflow
						CheckMemory(program);

						// write output files
						if (Errors == 0)
							WriteFiles(program);

						// The summary counts symbol info as code, so these figures match the
						// CheckMemory test.
						if (Errors == 0)
						{
							int data = Data.Size;
							int code = Code.Size + Info.Size;

							string codeSize = string.Format("Code size: {0} bytes ({1}%)", code, code * 100 / Target.MaxCodeSize);
							string dataSize = string.Format("Data size: {0} bytes ({1}%)", data, data * 100 / Target.MaxDataSize);
	
							Hint(" ");
							Hint(codeSize);
							Hint(dataSize);
						}
					}
				}
				else
				{
                    Hint("Generating...");
                    Hint("  ...skipped due to module file!");
                }

				Hint(" ");
				Hint("Build finished - " + Errors.ToString() + " error(s).");
			}
			else Error("Can't open module: '" + filename + "'.");
		}
		#endregion
		#region Private methods

		/// <summary>
		/// Skips blanks and reads an identifier character by character, returning it lowercased, or
		/// null when no identifier starts at the current position.
		/// </summary>
		static string GetIdent(Reader reader)
		{
			reader.SkipBlanks();

			if (reader.IsIdent())
			{
				string ident = string.Empty;
				while (reader.IsIdentifier())
				{
					ident += reader.CurrChar.ToString();
					reader.GetChar();
				}

				return ident.ToLower();
			}
			return null;
		}
 		#endregion
	}
}
