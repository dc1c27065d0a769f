/*
 * Finds the word at a line and column of the host code editor and classifies it through the
 * IntelliScan scanner as a user-declared symbol or a predefined name. GetIdentAtPos does the
 * lookup for all three public queries. It fills unset coordinates from the editor cursor, rejects
 * positions inside a quoted string, and returns an empty string once a // word appears at or
 * before the cursor. The public methods differ only in which scanner check they apply and in
 * returning a bool or the word.
 */
using System;
using System.Linq;


namespace Codepad
{
    public class CodeInformation
    {
        readonly CodeEditor CodeEditor;

        public CodeInformation(CodeEditor parent = null)
        {
            CodeEditor = parent;
        }

        // get text from cursor position 
        private String GetIdentAtPos(int line = 0, int column = 0)
        {
            // Line and column are 1-based, with 0 meaning the editor's cursor, and are shifted
            // down by one for GetLineSegment and GetWord. Null means no editor, no line, no word,
            // or a position inside quotes; String.Empty marks a comment.
            if (CodeEditor != null)
            {
                // get cursor position from host editor  

                if (line == 0) line = CodeEditor.Line;
                if (column == 0) column = CodeEditor.Column;
                if (line > 0 && column > 0)
                {
                    // find text at line and column

                    var lineSegment = CodeEditor.Document.GetLineSegment(line - 1);
                    if (lineSegment != null)
                    {
                        var text = lineSegment.GetWord(column - 1);
                        if (text != null)
                        {
                            // check if cursor is not inside a text string
                            bool insideText = false;

                            // Visits every column up to the cursor and flips insideText at each
                            // quote word. An odd count means the cursor is in a string: in x = "a
                            // b with the cursor on b, one quote is seen.
                            for (var i = 0; i < column; i++)
                            {
                                if (lineSegment.GetWord(i).Word == "\"") insideText = !insideText;

                                if (lineSegment.GetWord(i).Word == "//")
                                {
                                    return String.Empty;
                                }
                            }

                            if (!insideText)
                            {
                                // get the text under the cursor

                                return text.Word;
                            }
                        }
                    }
                }
            }

            return null;
        }

        public bool IsSymbol(int line = 0, int column = 0)
        {
            var ident = GetIdentAtPos(line, column);

            // Only null is filtered out, so the empty string returned for a comment still goes to
            // IsUserDeclared.
            if (ident != null)
            {
                return IntelliScan.CodeScanner.IsUserDeclared(ident);
            }

            return false;
        }

        public String GetSymbol(int line = 0, int column = 0)
        {
            var ident = GetIdentAtPos(line, column);

            if (ident != null)
            {
                if (IntelliScan.CodeScanner.IsUserDeclared(ident))
                {
                    return ident;
                }
            }

            return null;
        }

        public String GetPredefined(int line = 0, int column = 0)
        {
            var ident = GetIdentAtPos(line, column);

            if (ident != null)
            {
                if (IntelliScan.CodeScanner.IsPredefined(ident))
                {
                    return ident;
                }
            }

            return null;
        }
    }
}
