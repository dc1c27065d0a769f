/*
 * Finds where an identifier appears in a set of code lines. GetSymbolInformation first merges
 * continuation lines in the shared Lines list, changing that list in place. It then runs a new
 * CodeScanner over each CodeLine in order and returns a CodeSymbol for the first Ident token equal
 * to the name. It returns null when Lines is null or nothing matches.
 */
using System;

namespace IntelliScan
{
    public class CodeSymbol
    {
        public Kind Kind;
        public string Ident = string.Empty;
        public int Line;
        public int Column;
        public string Filename = string.Empty;

        public CodeSymbol(string ident)
        {
            Ident = ident;
        }
    }

    public class CodeParser
    {
        public CodeLines Lines { get; set; }
        public string Filename { get; set; } = string.Empty;

        public CodeParser(CodeLines lines = null)
        {
            Lines = lines;
        }

        public CodeParser(string filename, CodeLines lines = null)
        {
            Filename = filename;
            Lines = lines;
        }

        private CodeSymbol ParseToSymbol(CodeLine code, string ident)
        {
            var scanner = new CodeScanner(code);
            do
            {
                scanner.GetSymbol();
                // Only tokens classified as Ident are compared, so words from the scanner's
                // predefined tables never match.
                if (scanner.Symbol == Symbol.Ident)
                {
                    // The comparison is case-sensitive, so foo does not match Foo.
                    if (scanner.Ident == ident)
                    {
                        // After GetIdent puts back the delimiter, Column points just past the
                        // name, so subtracting its length and adding 1 gives the 1-based column of
                        // its first letter. Example: in "x = foo", Column is 7 and the result is
                        // 5.
                        return new CodeSymbol(ident) { Line = scanner.Line, Column = scanner.Column - ident.Length + 1, Filename = Filename };
                    }
                }
            } while (scanner.Symbol != Symbol.EndOfLine);
            return null;
        }

        private Statement ParseStatement(CodeLine code)
        {
            var scanner = new CodeScanner(code);
            do
            {
                scanner.GetSymbol();
                if (scanner.Symbol == Symbol.Keyword)
                {
                    switch (scanner.Ident.ToLower())
                    {
                        case "for":
                            break;
                        case "loop":
                            break;
                    }
                }
            } while (scanner.Symbol != Symbol.EndOfLine);
            return null;
        }

        public CodeSymbol GetSymbolInformation(string ident)
        {
            CodeSymbol symbol = null;
            if (Lines != null)
            {
                Lines.RemoveMultilines();
                foreach (var line in Lines)
                {
                    symbol = ParseToSymbol(line, ident);
                    if (symbol != null)
                        break;
                }
            }
            return symbol;
        }

        public CodeOutline GetCodeOutline()
        {
            var outline = new CodeOutline();
            if (Lines != null)
            {
                Lines.RemoveMultilines();
                foreach (var line in Lines)
                {
                    ParseStatement(line);
                }
            }
            return outline;
        }
    }
}
