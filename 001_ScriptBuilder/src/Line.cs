/*
 * Wraps one source line in a Scanner, together with its module, its row and any trailing comment.
 * The Is… properties classify the line by its leading tokens: directives, const, symbol and import
 * lines, labels, and class or function starts and ends, with an optional public or private first.
 * Strip moves a // comment outside quotes into Comment. ExpandSymbols then walks the tokens and
 * looks each identifier up in Scope. It splices the text of expanding symbols into the line,
 * followed by an ETX mark. SkipBlanks drops that mark when it is read and pops the static Macros
 * list, which stops a symbol from expanding inside its own text.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;

namespace ScriptBuilder
  {
  [DebuggerDisplay("Line = {Text}")]
  public class Line:Scanner
    {
    public string Comment
      {
      get;
      private set;
      } = string.Empty;

    public Module Module
      {
      get;
      private set;
      } = null;

    public Bytecode Code
      {
      get;
      set;
      } = null;

    public Scope Scope
      {
      get;
      set;
      } = null;

    public int Row
      {
      get;
      set;
      } = 0;

    /// <summary>
    /// Tokens that make IsMultiline true when they are the last token of a line, so a line ending
    /// in an operator or a comma counts as multiline.
    /// </summary>
    private static readonly Token[] Continuations =
      {
      Token.tokAND,
      Token.tokOR,
      Token.tokXOR,
      Token.tokNOT,
      Token.tokNEG,
      Token.tokADD,
      Token.tokSUB,
      Token.tokMUL,
      Token.tokDIV,
      Token.tokMOD,
      Token.tokSHL,
      Token.tokSHR,
      Token.tokDOT,
      Token.tokCOMMA
      };

    /// <summary>
    /// Every directive token; IsDirective is true when the line's first token is one of them.
    /// </summary>
    private static readonly Token[] Directives =
      {
      Token.dirDEFINE,
      Token.dirIFDEF,
      Token.dirIFNDEF,
      Token.dirUNDEF,
      Token.dirELSE,
      Token.dirENDIF,
      Token.dirREGION,
      Token.dirENDREGION,
      Token.dirERROR,
      Token.dirINCLUDE,
      Token.dirTARGET
      };

    /// <summary>
    /// Idents of the macros whose expansion text is still being scanned, innermost last. It is
    /// static, so every Line shares it, and ExpandSymbols clears it each time it starts.
    /// </summary>
    private static readonly List<string> Macros = new List<string>();

    public Line(Module module,string source,int line):base(source)
      {
      Preprocess = true;
      Module = module;
      Row = line;
      }

    /// <summary>
    /// Copies the text, comment, module and row; Scope, Code and Preprocess are left at their
    /// defaults.
    /// </summary>
    public Line(Line line):base(line.Text)
      {
      Comment= line.Comment;
      Module = line.Module;
      Text=line.Text;
      Row=line.Row;
      }

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public bool IsEmpty
      {
      get
        {
        return GetToken(0) == Token.tokEOL;
        }
      }

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public bool IsConst
      {
      get
        {
        return GetToken(0)==Token.keyCONST;
        }
      }

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public bool IsSymbol
      {
      get
        {
        return GetToken(0)==Token.keySYMBOL;
        }
      }

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public bool IsImport
      {
      get
        {
        return GetToken(0)==Token.keyIMPORT;
        }
      }

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public bool IsDefine
      {
      get
        {
        return GetToken(0)==Token.dirDEFINE;
        }
      }

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public bool IsUndef
      {
      get
        {
        return GetToken(0)==Token.dirUNDEF;
        }
      }

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public bool IsIfdef
      {
      get
        {
        return GetToken(0)==Token.dirIFDEF;
        }
      }

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public bool IsIfndef
      {
      get
        {
        return GetToken(0)==Token.dirIFNDEF;
        }
      }

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public bool IsElse
      {
      get
        {
        return GetToken(0)==Token.dirELSE;
        }
      }

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public bool IsEndif
      {
      get
        {
        return GetToken(0)==Token.dirENDIF;
        }
      }

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public bool IsError
      {
      get
        {
        return GetToken(0)==Token.dirERROR;
        }
      }

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public bool IsTarget
      {
      get
        {
        return GetToken(0)==Token.dirTARGET;
        }
      }

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public bool IsInclude
      {
      get
        {
        return GetToken(0)==Token.dirINCLUDE;
        }
      }

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public bool IsRegion
      {
      get
        {
        return GetToken(0)==Token.dirREGION;
        }
      }

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public bool IsEndregion
      {
      get
        {
        return GetToken(0)==Token.dirENDREGION;
        }
      }

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public bool IsDirective
      {
      get
        {
        Token token=GetToken(0);
        return Directives.Contains(token);
        }
      }

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public bool IsMultiline
      {
      get
        {
        // The loop leaves token as the last token read before tokEOL, so "x = a +" yields tokADD
        // and counts as multiline, while a line ending in an identifier does not.
        Token token = GetToken(0);
        while (GetToken(-1) != Token.tokEOL) token = CurrToken;
        return Continuations.Contains(token);
        }
      }

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public bool IsLabeled
      {
      get
        {
        // True when the first two tokens are an identifier and a colon, e.g. "start:".
        return GetToken(0) == Token.tokIDENT && GetToken(-1)==Token.tokCOLON;
        }
      }

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public bool IsClass
      {
      get
        {
        Token token= GetToken(0);
        // A public or private modifier may come before the keyword, so "private class" also
        // counts.
        if(token==Token.keyPUBLIC || token==Token.keyPRIVATE) return GetToken(-1)==Token.keyCLASS;
        return token==Token.keyCLASS;
        }
      }

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public bool IsEndClass
      {
      get
        {
        Token token=GetToken(0);
        return token==Token.keyENDCLASS;
        }
      }

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public bool IsClassDecl
      {
      get
        {
        Token token= GetToken(0);
        if(token==Token.keyPUBLIC || token==Token.keyPRIVATE) return GetToken(-1)==Token.keyCLASS;
        // Unlike IsClass, this is also true for an endclass line.
        return token==Token.keyCLASS || token==Token.keyENDCLASS;
        }
      }

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public bool IsFunction
      {
      get
        {
        Token token= GetToken(0);
        if(token==Token.keyPUBLIC || token==Token.keyPRIVATE) return GetToken(-1)==Token.keyFUNCTION;
        return token==Token.keyFUNCTION;
        }
      }

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public bool IsEndFunction
      {
      get
        {
        Token token=GetToken(0);
        return token==Token.keyENDFUNCTION;
        }
      }

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public bool IsFunctionDecl
      {
      get
        {
        Token token=GetToken(0);
        if(token==Token.keyPUBLIC || token==Token.keyPRIVATE) return GetToken(-1)==Token.keyFUNCTION;
        // Unlike IsFunction, this is also true for an endfunction line.
        return token==Token.keyFUNCTION || token==Token.keyENDFUNCTION;
        }
      }

    /// <summary>
    /// Scans character by character and toggles a quote flag on each double quote, so a "//" inside
    /// a string is kept. The endless loop ends only at a comment or when a scanner call throws. The
    /// exception is swallowed, and Text and Comment are left as they are.
    /// </summary>
    public void Strip()
      {
      try
        {
        bool inquotes=false;
        for(;;)
          {
          GetChar();
          switch(CurrChar)
            {
            case '\"': // toggle quotemarks state
              inquotes=!inquotes;
              break;

            case '/': // comment?
            if(!inquotes && NextChar()=='/')
              {
              Comment=Text.Substring(CurrPos+1).Trim(); // record comment
              Text=Text.Substring(0,CurrPos-1); // shorten text
              return;
              }
            break;
            }
          }
        }
      catch(Exception)
        {
        // ignore
        }
      }

    /// <summary>
    /// Reads one macro argument into CurrString. It stops at a ',' outside quotes, brackets and
    /// parentheses, or at the ')' that closes the argument list. The stopping character is not
    /// added.
    /// </summary>
    private void GetParam()
      {
      try
        {
        bool done=false;
        bool inquotes=false;
        int bracketct=0;
        int parenthct=0;

        CurrString=string.Empty;

        while(!done)
          {
          GetChar(); // next char (string input)

          switch(CurrChar) // check for separators
            {
            case '\"': // quotes?
            inquotes=!inquotes;
            break;

            case '[': // nested brackets?
            if(!inquotes) bracketct++;
            break;

            case ']':
            if(!inquotes && bracketct>0) bracketct--;
            break;

            case '(': // nested parenthesis?
            if(!inquotes) parenthct++;
            break;

            case ')': // end of closure?
            // The post-decrement means only an unmatched ')' ends the argument. For "(b))", the
            // '(' raises the count to 1, the inner ')' drops it to 0 and is kept, and the last ')'
            // finds 0 and stops, giving "(b)".
            if(!inquotes && parenthct--==0)
              {
              done=true;
              continue;
              }
            break;

            case ',': // end of parameter?
            if(!inquotes && bracketct==0 && parenthct==0)
              {
              done=true;
              continue;
              }
            break;
            }

          CurrString+=CurrChar;
          }
        }
      catch(Exception)
        {
        }
      // Also runs after an exception, so a partly read argument is still trimmed.
      CurrString=CurrString.Trim();
      }

    /// <summary>
    /// Reads characters while they are white space. An ETX marks the end of spliced macro text: it
    /// is removed from the text and the innermost entry is popped from Macros, so that macro may
    /// expand again in the text that follows.
    /// </summary>
    override public void SkipBlanks()
      {
      do
        {
        if(GetChar()==ETX) // end macro?
          {
          Remove(CurrPos-1,1); // remove '\u0003'
          if(Macros.Count>0) Macros.RemoveAt(Macros.Count-1); // pop recursion stack
          }
        }
      while(IsWhiteSpace());
      }

    /// <summary>
    /// Called with the scanner just past the macro's name, which is first removed from the text.
    /// For a macro with parameters, the "(arg,...)" list is read with GetParam, each argument is
    /// handed to the macro by index, and the list is removed. A non-empty definition is then
    /// inserted at the current position with an ETX after it.
    /// </summary>
    private bool ExpandMacro(Macro macro)
      {
      try
        {
        // A macro that is already being expanded is left as plain text and still returns true, so
        // a definition that names itself expands only once.
        if(!Macros.Contains(macro.Ident)) // not pushed yet?
          {
          int len=macro.Ident.Length;
          int pos=CurrPos-len;

          Remove(CurrPos-len,len); // remove macro name from text
          if(macro.Parameters>0) // need expansion?
            {
            SkipBlanks();
            if(IsChar('('))
              {
              int prmct=0;
              do
                {
                GetParam();
                // An empty argument, as in "(,x)", fails the whole expansion.
                if(CurrString==string.Empty) return false;
                macro.ExpandParam(prmct++,CurrString);
                }
              while(IsChar(','));

              // The list must end in ')' and hold exactly as many arguments as the macro declares;
              // otherwise the expansion fails.
              if(!IsChar(')')) return false;
              if(!(macro.Parameters==prmct)) return false;
              // pos is where the name started, so this drops everything from there to the current
              // position, including the argument list.
              Remove(pos,CurrPos-pos); // remove parameter data
              }
            else return false;
            }
          if(!macro.IsEmpty)
            {
            Macros.Add(macro.Ident); // push recursion stack
            Insert(CurrPos,macro.Define+ETX); // add macro expansion data
            }
          else Reduce(' ','\t',':'); // remove following whitespace
          }
        return true;
        }
      catch(Exception)
        {
        }
      // Reached only after an exception was thrown.
      return false;
      }

    /// <summary>
    /// Needs Scope to be set. Rewinds and walks the tokens up to tokEOL, expanding each identifier
    /// whose Scope entry Expands; the expansion is inserted where scanning stands. Returns false
    /// only when an expansion fails. An exception stops the walk but still returns true.
    /// </summary>
    public bool ExpandSymbols()
      {
      Macros.Clear();
      try
        {
        Rewind();
        while(GetToken(-1) != Token.tokEOL)
          {
          if(CurrToken == Token.tokIDENT)
            {
            Symbol def=Scope.Lookup(CurrIdent);
            if(def!=null && def.Expands)
              {
              Macro macro=new Macro(def);
              if(!ExpandMacro(macro)) return false;
              }
            }
          }
        }
      catch(Exception)
        {
        }
      return true;
      }
    }
  }
