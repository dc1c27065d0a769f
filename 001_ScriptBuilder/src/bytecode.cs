/*
 * Encodes and decodes a compiled script's program image and its symbol table. Bytecode writes
 * tokens into numbered lines. Each line has a two-byte label, a length byte that FixupLine fills
 * in, and a closing newline. A continuation line opens whenever a line would pass 250 bytes, and
 * GetMnemonic walks the same layout back into readable text, one line per call. Runtime builds
 * kind/length/value/name entries closed by 0xFF, and GetEntry turns each one back into a SYM, VAR
 * or REG line. Memory sums variable sizes, and Target holds limits that SetProperty can override
 * by name.
 */
using System.Collections.Generic;

namespace ScriptBuilder
{
#region Bytecode
	public class Bytecode : Binary
	{
	#region Members

		private const int FIRST_CODE_LINE = 1;

		private const int FINAL_CODE_LINE = 65534;

		/// <summary>
		/// Limit checked by CheckLine, counted from the first label byte of the current line.
		/// </summary>
		private const int MAX_LINE_LENGTH = 250;

		/// <summary>
		/// Offset of the current line's first label byte; LengthPos is the offset of its length
		/// byte, and BeginLine sets both.
		/// </summary>
		private int LineStart { get; set; } = 0;

		private int LengthPos { get; set; } = 0;

		/// <summary>
		/// Written into every line header; with label 0 the constructor opens no line, so LineStart
		/// and LengthPos stay 0 until BeginLine runs.
		/// </summary>
		public int CodeLabel { get; set; } = 0;

		/// <summary>
		/// Shared table that GetMnemonic indexes with an opcode byte minus 128 to get the opcode's
		/// text.
		/// </summary>
		private static readonly Mnemonic
			Mnemonic = new Mnemonic();

	#endregion

	#region Constructors

		public Bytecode(int label = 0)
		{
			CodeLabel = label;
			LineStart = 0;
			LengthPos = 0;

			if (CodeLabel > 0)
				BeginLine();
			}
			
	#endregion

		public void BeginLine()
		{
			// Label high byte, low byte, then a zero placeholder for the length; e.g. if Size is
			// 10 after the append, LineStart becomes 7 and LengthPos 9.
			byte[] header = new byte[]
				{ (byte)(CodeLabel >> 8), (byte)(CodeLabel), 0 };				
  			Append(header);

			LineStart = Size - 3;
			LengthPos = Size - 1;
			}

		public void ExtendLine()
		{
			// Ends the current line with a backslash and carries the statement onto a new line
			// that reuses the same CodeLabel.
			Append('\\');
			FixupLine();
			BeginLine();
			}

		public void FixupLine()
		{
			Append('\n');
			// The length byte counts itself, the body and the newline: a header at 0..2 with five
			// body bytes puts the newline at 8, Size becomes 9 and 9 - 2 = 7 is stored.
			SetAt(LengthPos, (byte)(Size - LengthPos));
			}

		private void CheckLine(int length)
		{
			// Bytes already on the line include the three header bytes; if adding length would
			// pass MAX_LINE_LENGTH, the next token starts a continuation line.
			if (Size - LineStart + length > MAX_LINE_LENGTH)
				ExtendLine();
			}

		/// <summary>
		/// Swaps the German umlauts and ß for the single-byte codes stored in the bytecode;
		/// AsciiToAnsi reverses the same seven pairs when a line is read back.
		/// </summary>
		private string AnsiToAscii(string value)
		{
			return value
				.Replace('ä', (char)0x84)
				.Replace('ö', (char)0x94)
				.Replace('ü', (char)0x81)
				.Replace('Ä', (char)0x8E)
				.Replace('Ö', (char)0x99)
				.Replace('Ü', (char)0x9A)
				.Replace('ß', (char)0xE1);
			}

		private string AsciiToAnsi(string value)
		{
			return value
				.Replace((char)0x84, 'ä')
				.Replace((char)0x94, 'ö')
				.Replace((char)0x81, 'ü')
				.Replace((char)0x8E, 'Ä')
				.Replace((char)0x99, 'Ö')
				.Replace((char)0x9A, 'Ü')
				.Replace((char)0xE1, 'ß');
			}

		public void Emit(Opcode opcode)
		{
			CheckLine(1);
			Append((byte)opcode);
			}

		public void Emit(Opcode opcode, int param)
		{
			CheckLine(3);
			Append((byte)opcode);
			Append(param.ToString());
			}

		public void Emit(Opcode opcode, Intern intern)
		{
			CheckLine(2);
			Append((byte)opcode);
			// The value goes out as one ASCII digit, '0' plus the value, so itWATCHDOG (2) becomes
			// '2'.
			Append((char)(48 + (int)intern));
			}

		public void Emit(Opcode opcode, Grafix grafix)
		{
			CheckLine(2);
			Append((byte)opcode);
			Append((char)(48 + (int)grafix));
			}

		public void Emit(char value)
		{
			CheckLine(1);
			Append(value);
			}

		public void Emit(int value)
		{
			string text;

			// Values outside -32768..32767 are written as '$' plus uppercase hex, e.g. 40000 gives
			// "$9C40"; all others stay decimal.
			if (value >= 0x8000 || value < -0x8000)
				text = string.Format("${0:X}", value);
			else text = string.Format("{0}", value);

			CheckLine(text.Length);
			Append(text);
			}

		public void Emit(double value)
		{
			// Seven fixed decimals, with a culture's decimal comma turned into a dot and trailing
			// zeros trimmed: 2.5 gives "2.5", and 3 gives "3.", which the next step completes to
			// "3.0".
			string text = string.Format("{0:F7}", value);
			text = text.Replace(',', '.');
			text = text.TrimEnd(new char[] { '0' });

			if (text[text.Length - 1] == '.')
				text = text + "0";

			CheckLine(text.Length);
			Append(text);
			}

		public void Emit(string value)
		{
			// A string is an opening quote, the converted text and a zero byte instead of a
			// closing quote; GetMnemonic turns that zero back into a quote, and the extra 1 in
			// CheckLine covers it.
			string text = string.Format("\"{0}",
				value);
			text = AnsiToAscii(text);

			CheckLine(text.Length + 1);
			Append(text);
			Append((byte)0);
			}

		public void EmitDot(char dot)
		{
			// If the last two bytes are "a0", the bytes EmitField writes for id 0, they are
			// removed and no dot is written; otherwise the dot is emitted.
			if (GetAt(Size-2) == (byte)'a'
				&& GetAt(Size-1) == (byte)'0')
				 Remove(2);
			else Emit(dot);
			}

		public void EmitType(Type type)
		{
		// Only the listed kinds write anything; INT32 and OBJECT share opINT32, and a class writes
		// its class code instead of an opcode.
		switch (type.Kind)
		{
			case TypeKind.tkBOOL:
				Emit(Opcode.opBOOL);
				break;

			case TypeKind.tkCHAR:
				Emit(Opcode.opCHAR);
				break;

			case TypeKind.tkBYTE:
				Emit(Opcode.opBYTE);
				break;

			case TypeKind.tkWORD:
				Emit(Opcode.opWORD);
				break;

			case TypeKind.tkSHORT:
				Emit(Opcode.opINT16);
				break;

			case TypeKind.tkINT32:
			case TypeKind.tkOBJECT:
				Emit(Opcode.opINT32);
				break;

			case TypeKind.tkFLOAT:
				Emit(Opcode.opFLOAT);
				break;

			case TypeKind.tkCLASS:
				EmitClass(type.Id);
				break;
		}
		}

		public void EmitLabel(int index)
		{
			// Labels are written one-based in decimal, so index 0 becomes "1".
			int value = 1 + index;
			string text = string.Format("{0}", value);

			CheckLine(text.Length);
			Append(text);
			}

		public void EmitClass(int id)
		{
			// Uppercase letter for the tens and a digit for the units: id 23 gives "C3".
			byte[] text = new byte[] {
				(byte)(65 + (id / 10)),
				(byte)(48 + (id % 10))			
				};

			CheckLine(2);
			Append(text);
			}

		public void EmitField(int id)
		{
			// Lowercase letter for the tens and a digit for the units: id 23 gives "c3".
			byte[] text = new byte[] {
				(byte)(97 + (id / 10)),
				(byte)(48 + (id % 10))
				};

			CheckLine(2);
			Append(text);
			}

		public void EmitVariable(int id)
		{
			if (id >= 0)
			{
				// Non-negative ids become two lowercase letters in base 26, so id 27 gives "bb";
				// Runtime.GetEntry decodes variable entries the same way.
				byte[] text = new byte[] {
					(byte)(97 + (id / 26)),
					(byte)(97 + (id % 26))
					};

				CheckLine(2);
				Append(text);
				}
			else
			{
				// Negative ids become one letter counted from 'a': -1 gives 'a', -3 gives 'c'.
				byte[] text = new byte[]
					{ (byte)(97 - id - 1) };

				CheckLine(1);
				Append(text);
				}
			}

		public void EmitFunction(int id)
		{
			// Two uppercase letters in base 26: id 28 gives "BC".
			byte[] text = new byte[] {
				(byte)(65 + (id / 26)),
				(byte)(65 + (id % 26))
				};

			CheckLine(2);
			Append(text);
			}

		public void Finalize(int label)
		{
			// Shaped like a line header with length 2 followed by one body byte, 0xFF, which
			// equals Opcode.opPROGEND; no newline follows.
			byte[] footer = new byte[]
				{ (byte)(label >> 8), (byte)(label), 0x02, 0xFF };
			Append(footer);
			}

		/// <summary>
		/// Decodes the line at index into line and returns the length byte plus 2, the bytes the
		/// whole line occupies, so adding the result to index reaches the next line; returns 0 at
		/// or past Size. The label is not put into the text.
		/// </summary>
		public int GetMnemonic(ref string line, int index = 0)
		{
			if (index < Size)
			{
				byte type = GetAt(index+2);
				bool instr = false;
				bool ingoto = false;
				line = string.Empty;
				index += 3;

				while (index < Size)
				{
					char ch = (char)GetAt(index++);
					int x = line.Length;

					if (ch == '\n')
					{
						// Ende der codezeile
						break;
					}
					// Inside a string every byte is copied as is until the zero terminator, which
					// is shown as a closing quote.
					if (instr)
					{
						// instring
						if (ch == '\0')
						{
							ch = '\"';
							instr = false;
						}

						line += ch;
					}
					else if (ch < 128)
					{
						// inline
						if (ch == '\"')
							instr = true;
						if (ch == ':')
							ingoto = false;

						// A lowercase letter right after a digit gets a space so adjacent codes
						// stay apart; after GOTO, each comma becomes ",L" for the next label, and
						// a colon ends the list.
						if (x > 0 && !(ch == ',' && ingoto))
						{
							if ((char.IsLower(ch)
								&& char.IsDigit(line[line.Length-1])))
								line += " ";
							line += ch;
							}
						else if (ch == ',' && ingoto)
							// next label of the GOTO list
							line += ",L";
						else line += ch;
						}
					else
					{
						// Bytes 128 and up are opcodes: a space separates one from a preceding
						// letter, digit, ')' or ']', and ingoto stays set only while the last
						// opcode was GOTO.
						if (x > 0)
						{
							// trennzeichen
							char last = line[x-1];
							if (char.IsLetterOrDigit(last)
								|| last == ')' || last == ']')
								line += " ";
							}
						// mnemomic
						line += Mnemonic[ch - 128];
						ingoto = (ch == (char)Opcode.opGOTO);
						}
					}

				line = AsciiToAnsi(line);
				return type + 2;
				}
			else return 0;
			}
		}

#endregion Bytecode

#region Memory

	/// <summary>
	/// Keeps the added variables and a running total of their MemSize values in Size.
	/// </summary>
	public class Memory
	{
	#region Members
		private List<Variable> Variables { get; set; } = new List<Variable>();

		public int Size { get; private set; } = 0;

	#endregion

	#region Constructors

		public Memory()
		{
			}
			

	#endregion

		public void Add(Variable variable)
		{
			Type type = variable.Type;
			Size += type.MemSize;
			Variables.Add(variable);
			}
		}

#endregion


#region Runtime
	public class Runtime : Binary
	{
	#region Member

		/// <summary>
		/// Ends the symbol table; GetEntry returns 0 when it reads this byte.
		/// </summary>
		private const byte EndOfSymbols
			= 0xFF;

	#endregion

	#region Constructors

		public Runtime()
		{
			}
			

	#endregion

		/// <summary>
		/// Callers pass size as word plus name plus terminator, so the stored byte is the whole
		/// entry length minus one.
		/// </summary>
		private void BeginEntry(InfoKind info, int size)
		{
			Append((byte)info);
			Append((byte)(size + 1));			
			}

		private void AppendByte(int value)
		{
			Append((byte)(value));			
			}
		
		private void AppendWord(int value)
		{
			// High byte first, the order GetEntry reads value in.
			AppendByte(value >> 8);
			AppendByte(value & 0xFF);			
			}

		private void AppendName(string name)
		{
			Append(name);
			Append('\0');			
			}

		public void EmitProperty(InfoKind kind, Ident ident, string define)
		{
			int size = ident.Length+3;
			int value = 0;

			// For a pin define the port digit at index 4 goes to the high nibble and the last one
			// or two digits to the low part: "port2.12" gives 16*2 + 2 + 10 = 44, which GetEntry
			// prints back as port2.12.
			if (kind == InfoKind.infPIN)
			{
				int length = define.Length;
				if (length > 4)
				{
					value = 16 * (define[4] - 48);
					value += define[length - 1] - 48;
					if (define[length - 2] != '.')
						value += 10 * (define[length - 2] - 48);
					}
				}
			else value = define[define.Length-1] - 48;

			BeginEntry(kind, size);
			AppendWord(value);
			AppendName((string)ident);
			}

		public void EmitRegister(Ident ident, string define)
		{
			int size = ident.Length + 3;

			int r1 = define.IndexOf('[');
			int r2 = define.LastIndexOf('.');

			if (r1++ > 0)
			{
				int index = 0;
				while (r1 < define.Length && char.IsDigit(define[r1]))
					index = index * 10 + define[r1++] - 48;

				if (r2++ > 0)
				{
					// flag variable
					int line = 0;
					while (r2 < define.Length && char.IsDigit(define[r2]))
						line = line * 10 + define[r2++] - 48;

					// emit flag entry
					BeginEntry(InfoKind.infFLAG, size + 1);
					AppendWord(index);
					AppendByte(line);
					AppendName((string)ident);
					}
				else
				{
					// emit register
					BeginEntry(InfoKind.infREG, size);
					AppendWord(index);
					AppendName((string)ident);
					}
				}
			}

		public void EmitVariable(Ident ident, Type type, int varid)
		{
			int size = ident.Length+3;

			// The kind byte records class, array or plain variable, and the word carries varid for
			// the two-letter decode in GetEntry.
			if (type.IsClass)
				BeginEntry(InfoKind.infCLASS, size);
			else if (type.IsArray)
				BeginEntry(InfoKind.infARRAY, size);
			else BeginEntry(InfoKind.infVAR, size);

			AppendWord(varid);
			AppendName((string)ident);
			}

		public void EmitEnd()
		{
			Append(EndOfSymbols);			
			}

		public int GetEntry(ref string line, int index = 0)
		{
			// Reads one entry at index into line and returns its total byte count so the caller
			// can step to the next; returns 0 at the end of the data or at EndOfSymbols.
			if (index < Size && GetAt(index) != EndOfSymbols)
			{
				InfoKind info = (InfoKind)GetAt(index++);
				int size = GetAt(index++);
				int value = GetAt(index++) * 256 + GetAt(index++);
				// Bytes consumed so far: kind, size and the two value bytes.
				int x = 4;

				if (size > 0)
				{
					switch (info)
					{
					case InfoKind.infADC:
						line = string.Format("SYM adc{0},", value);
						break;
					case InfoKind.infDRIVE:
						line = string.Format("SYM drive{0},", value);
						break;

					case InfoKind.infPWM:
						line = string.Format("SYM pwm{0},", value);
						break;

					case InfoKind.infPIN:
						line = string.Format("SYM port{0}.{1},", value / 16, value % 16);
						break;

					case InfoKind.infPORT:
						line = string.Format("SYM port{0},", value);
						break;
					
					case InfoKind.infTIMER:
						line = string.Format("SYM timer{0},", value);
						break;

					case InfoKind.infCOUNTER:
						line = string.Format("SYM counter{0},", value);
						break;

					case InfoKind.infTRIGGER:
						line = string.Format("SYM ticks{0},", value);
						break;

					case InfoKind.infCLASS:
					case InfoKind.infARRAY:
					case InfoKind.infVAR:
						string symbol = string.Empty;
						symbol += (char)(97 + (value / 26));
						symbol += (char)(97 + (value % 26));

						if (info == InfoKind.infARRAY)
							line = string.Format("VAR {0}[],", symbol);
						else line = string.Format("VAR {0},", symbol);
						break;

					case InfoKind.infFLAG:
						int line_index = GetAt(index++);
						line = string.Format("REG regs[{0}].{1},", value, line_index);
						x++; // one additional byte for line index
						break;

					case InfoKind.infREG:
						line = string.Format("REG regs[{0}],", value);
						break;
					}

					// The name is read until x reaches the stored size plus one, with zero bytes
					// skipped; for a name of length L this reads L+1 bytes and returns L+5, or L+6
					// for a flag.
					line += '"';
					while (x < size+1)
					{
						byte ch = GetAt(index++);
						if (ch != 0)
							line += (char)ch;
						x++;
						}

					line += '\"';
					}

				return x;
				}
			else return 0;
			}
		}

#endregion Runtime

#region Target

	public class Target
	{
	#region Members
		/// <summary>
		/// Defaults until SetProperty replaces one by name.
		/// </summary>
		public int MaxCodeSize { get; private set; } = 0x020000;
		public int MaxDataSize { get; private set; } = 0x010000;
		public int MaxVariables { get; private set; } = 675;
		public int MaxFunctions { get; private set; } = 512;
		public int MaxParameters { get; private set; } = 10;
		public int MaxCallstack { get; private set; } = 48;
		public int MaxArrayLength { get; private set; } = 32768;
		public int MaxStringLength { get; private set; } = 128;
		public int MaxMessageLength { get; private set; } = 128;

	#endregion

	#region Constructors

		public Target()
		{
			}
			
	#endregion

		public bool SetProperty(string property, int value)
		{
			// Names match case-insensitively through ToUpper; an unknown name changes nothing and
			// returns false, while a known one stores value as given.
			switch (property.ToUpper())
			{
				case "MAX_CODE_MEMORY":
					MaxCodeSize = value;
					return true;

				case "MAX_DATA_MEMORY":
					MaxDataSize = value;
					return true;

				case "MAX_FUNCTIONS":
					MaxFunctions = value;
					return true;

				case "MAX_PARAMETER":
					MaxParameters = value;
					return true;

				case "MAX_VARIABLES":
					MaxVariables = value;
					return true;

				case "MAX_CALL_STACK":
					MaxCallstack = value;
					return true;

				case "MAX_ARRAY_LENGTH":
					MaxArrayLength = value;
					return true;

				case "MAX_STRING_LENGTH":
					MaxStringLength = value;
					return true;

				case "MAX_MESSAGE_LENGTH":
					MaxMessageLength = value;
					return true;

				default:
					return false;
				}
			}

		}
#endregion
	}
