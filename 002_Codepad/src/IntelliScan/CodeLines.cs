/*
 * Turns raw source lines into CodeLine objects and gives each one a character cursor for scanning.
 * CodeLines strips // comments and trailing whitespace, drops lines left empty, and records each
 * kept line's 1-based number and character offset. RemoveMultilines then folds continuation lines
 * into the line before them, joined by '\n'. GetChar and PutChar move the cursor through
 * SourceCode and count each '\n', so GetLine and GetColumn still report positions in the original
 * file.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace IntelliScan
{
    public class CodeLine
    {
        /// <summary>
        /// These characters may precede a trailing word operator for the line to count as
        /// continued; see IsMultiLine.
        /// </summary>
        static readonly char[] Separators = { ' ', '.', '(', ')', '[', ']', '\'', '"', '\t', '\n' };
        public int SourceLine;
        public int SourcePos;
        /// <summary>
        /// ScanPos is the cursor into SourceCode. ScanBase is the index just past the latest '\n'
        /// read, and ScanLine counts the '\n' read so far. Together they keep line and column
        /// relative to the physical line inside a merged CodeLine.
        /// </summary>
        public int ScanBase;
        public int ScanLine;
        public int ScanPos;
        public string SourceCode = string.Empty;

        public CodeLine(string text, int line = 0, int pos = 0)
        {
            var code = StripComment(text);
            SourceCode = code.TrimEnd(new char[] {' ', '\t', '\r', '\n'});
            SourceLine = line;
            SourcePos = pos;
            ScanBase = 0;
            ScanLine = 0;
            ScanPos = 0;
        }

        private bool IsDigit(char ch)
        {
            return char.IsDigit(ch);
        }

        private bool IsLetter(char ch)
        {
            return char.IsLetter(ch) || ch == '_';
        }

        private bool IsSeparator(char ch)
        {
            return Separators.Contains(ch);
        }

        public bool IsEmptyLine()
        {
            return SourceCode.Length == 0;
        }

        /// <summary>
        /// Reads backwards from the last character to decide whether the line continues. It does if
        /// the line ends in + - * / or a comma, in &lt;&lt; or &gt;&gt;, or in or, neg, not, and,
        /// xor or mod in any case, when that word follows a separator or follows digits not
        /// preceded by a letter. Example: "x or" is true, while "a1or" is false because the digits
        /// run back to the letter a.
        /// </summary>
        public bool IsMultiLine()
        {
            var count = SourceCode.Length;
            if (count-- > 0)
            {
                char ch = SourceCode[count];
                if (ch == '+' || ch == '-' || ch == '*' || ch == '/' || ch == ',')
                    return true;
                // The word needs at least one character before it, so a line holding only or, or
                // only not, returns false.
                if (count-- > 0)
                {
                    string s = SourceCode[count] + "" + ch;
                    if (s == "<<" || s == ">>")
                        return true;
                    if (count-- > 0)
                    {
                        ch = SourceCode[count];
                        if (s.ToLower() == "or")
                        {
                            if (IsSeparator(ch))
                                return true;
                            if (IsDigit(ch))
                            {
                                while (IsDigit(ch) && count-- > 0)
                                    ch = SourceCode[count];
                                if (!IsLetter(ch) || count < 0)
                                    return true;
                                return false;
                            }
                        }
                        // A word ending in or that follows a letter falls through to here and is
                        // retested as a three-letter word; this is how "a xor" matches.
                        if (count-- > 0)
                        {
                            s = (ch + "" + s).ToLower();
                            if (s == "neg" || s == "not" || s == "and" || s == "xor" || s == "mod")
                            {
                                ch = SourceCode[count];
                                if (IsSeparator(ch))
                                    return true;
                                if (IsDigit(ch))
                                {
                                    while (IsDigit(ch) && count-- > 0)
                                        ch = SourceCode[count];
                                    if (!IsLetter(ch) || count < 0)
                                        return true;
                                }
                            }
                        }
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// At the end of the text it returns '\0' once, and the next call throws
        /// IndexOutOfRangeException, which CodeScanner.GetSymbol turns into EndOfLine. Reading a
        /// '\n' starts a new physical line for GetLine and GetColumn.
        /// </summary>
        public char GetChar()
        {
            if (ScanPos < SourceCode.Length)
            {
                char ch = SourceCode[ScanPos++];
                if (ch == '\n')
                {
                    ScanBase = ScanPos;
                    ScanLine++;
                }
                return ch;
            }
            else if (ScanPos++ == SourceCode.Length)
                return '\0';

            throw new IndexOutOfRangeException();
        }

        public int GetLine()
        {
            return SourceLine + ScanLine;
        }

        /// <summary>
        /// Example: for "ab\ncd", once 'c' has been read, ScanBase is 3 and ScanPos is 4, so the
        /// column is 1.
        /// </summary>
        public int GetColumn()
        {
            return ScanPos - ScanBase;
        }

        public int GetPosition()
        {
            return SourcePos + ScanPos;
        }

        /// <summary>
        /// Steps back one character so it can be read again, and stepping back over a '\n'
        /// decrements ScanLine. At position 0 it does nothing. After the end-of-line '\0' has been
        /// read, stepping back makes '\0' readable once more.
        /// </summary>
        public void PutChar()
        {
            if (ScanPos > 0)
            {
                ScanPos--;
                if (ScanPos < SourceCode.Length && SourceCode[ScanPos] == '\n')
                {
                    ScanBase = ScanPos;
                    ScanLine--;
                }
            }
        }

        public void Append(CodeLine other)
        {
            // The '\n' lets the scanner count the physical line break. The merged line keeps this
            // line's SourceLine and SourcePos.
            SourceCode += "\n" + other.SourceCode;
        }

        public string StripComment(string line)
        {
            var pos = IndexOfComment(line);
            return (pos >= 0) ? line.Substring(0, pos) : line;
        }

        /// <summary>
        /// Returns the index of the first '/' of the first // outside double quotes, or -1 if there
        /// is none. pos starts at -2 so that the test pos == i - 1 cannot match at i = 0. Example:
        /// in a = "x//y" // z, the slashes inside the quotes are ignored and 11 is returned.
        /// </summary>
        public static int IndexOfComment(string line)
        {
            bool string_active = false;
            int pos = -2, i = 0;
            foreach (char ch in line)
            {
                if (ch == '"')
                    string_active = !string_active;
                else if (ch == '/')
                {
                    if (!string_active)
                    {
                        if (pos == i - 1)
                            return pos;
                        pos = i;
                    }
                }
                i++;
            }
            return -1;
        }

        /// <summary>
        /// Searches for function case-insensitively, but returns the index of private or public
        /// instead when one of them occurs earlier on the line. Example: "Public Function Run"
        /// returns 0.
        /// </summary>
        public static int IndexOfFunction(string line)
        {
            var cmp = StringComparison.OrdinalIgnoreCase;
            var pos = line.IndexOf("function", cmp);
            if (pos >= 0)
            {
                var next = line.IndexOf("private", cmp);
                if (next >= 0 && next < pos)
                    return next;
                next = line.IndexOf("public", cmp);
                if (next >= 0 && next < pos)
                    return next;
                return pos;
            }
            return -1;
        }

        public static int IndexOfEndFunction(string line)
        {
            var cmp = StringComparison.OrdinalIgnoreCase;
            return line.IndexOf("endfunction", cmp);
        }

        public static int IndexOfClass(string line)
        {
            var cmp = StringComparison.OrdinalIgnoreCase;
            var pos = line.IndexOf("class", cmp);
            if (pos >= 0)
            {
                var next = line.IndexOf("private", cmp);
                if (next >= 0 && next < pos)
                    return next;
                next = line.IndexOf("public", cmp);
                if (next >= 0 && next < pos)
                    return next;
                return pos;
            }
            return -1;
        }

        public static int IndexOfEndClass(string line)
        {
            var cmp = StringComparison.OrdinalIgnoreCase;
            return line.IndexOf("endclass", cmp);
        }
    }

    public class CodeLines : List<CodeLine>
    {
        public CodeLines(string[] lines)
        {
            // pos is the offset of each line's start, counting one character per line break. Both
            // counters also advance for dropped blank or comment-only lines, so kept lines keep
            // their file positions.
            int line = 1, pos = 0;
            foreach (string text in lines)
            {
                var code = new CodeLine(text, line, pos);
                if (!code.IsEmptyLine())
                    Add(code);
                pos += text.Length + 1;
                line++;
            }
        }

        public void RemoveMultilines()
        {
            int i = 0;
            while (i < Count)
            {
                var code = this[i++];
                while (code.IsMultiLine() && i < Count)
                {
                    var other = this[i];
                    code.Append(other);
                    // RemoveAt shifts the next line into index i, so i stays put while merging.
                    RemoveAt(i);
                }
            }
        }
    }
}
