/*
 * Builds highlight markers for the word picked in the code editor. GenerateSymbolMarkers is the
 * entry point. A word in the Outlines keyword list takes the outline path. Any other word is
 * searched across every editor line, case-insensitively and as a whole word, and each hit becomes
 * a light-blue Find marker whose tooltip carries the total hit count.
 */
using Editor.Document;
using Editor.Markers;
using Editor.View;
using IntelliScan;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;

namespace Codepad
{
    class CodeMarkupProvider
    {
        /// <summary>
        /// Keywords are lower case, and the lookup lowercases the symbol first, so "EndIf" and
        /// "endif" both match.
        /// </summary>
        static readonly string[] Outlines = new string[] {
            "if", "then", "else", "elseif", "endif", "case", "select", "endselect", "loop",
            "endloop", "while", "endwhile", "for", "to", "step", "endfor", "exit", "function",
            "endfunction", "return", "class", "endclass", "public", "private", "const", "symbol",
            "import"
        };

        readonly CodeEditor CodeEditor;

        public CodeMarkupProvider(CodeEditor parent = null)
        {
            CodeEditor = parent;
        }

        private bool IsDigit(char ch)
        {
            return Char.IsDigit(ch);
        }

        private bool IsChar(char ch)
        {
            return Char.IsLetter(ch) || (ch == '_');
        }

        private bool IsCharOrDigit(char ch)
        {
            return IsChar(ch) || IsDigit(ch);
        }

        private List<Marker> GenerateIdentifierMarkers(IDocument document, string ident)
        {
            List<Marker> markers = new List<Marker>();

            // An empty ident must be skipped: IndexOf of an empty string returns the start index,
            // so the search would never move forward.
            if (ident != "")
            {
                foreach (CodeLine ln in new CodeLines(CodeEditor.Lines))
                {
                    var lnCode = ln.SourceCode;

                    int widx = lnCode.IndexOf(ident, StringComparison.OrdinalIgnoreCase);
                    // A hit counts only when no letter, digit or underscore touches it on either
                    // side. "cnt" is found in "cnt = 1", but not inside "cnt2", where the digit
                    // follows it.
                    while (widx >= 0) { 

                        // only whole words count
                        bool valid = (widx <= 0 || !IsCharOrDigit(lnCode[widx-1]));
                        valid = valid && ((widx+ident.Length >= lnCode.Length) || !IsCharOrDigit(lnCode[widx+ident.Length]) );

                        if (valid)
                        {
                            markers.Add(new Marker(ln.SourcePos + widx, ident.Length, MarkerType.Find, Color.LightSkyBlue));
                        }

                        // The next search starts after the current hit, so overlapping hits are
                        // not counted.
                        widx = lnCode.IndexOf(ident, widx + ident.Length, StringComparison.OrdinalIgnoreCase);
                    }
                }

                if (markers.Count > 0)
                {
                    // Tooltips are set after the scan because they show the total for the whole
                    // document; three markers each get "3x found".
                    string hints = markers.Count.ToString() + "x found";
                    foreach (Marker marker in markers)
                    {
                        marker.ToolTip = hints;
                    }
                }
            }

            return markers;
        }

        private List<Marker> GenerateOutlineMarkers(IDocument document, string keyword)
        {
            List<Marker> markers = new List<Marker>();

            if (keyword != "")
            {
                // Keywords come here: a CodeParser is built over the current editor lines, and its
                // GetCodeOutline pass is run.
                CodeParser parser = new CodeParser(new CodeLines(CodeEditor.Lines));
                parser.GetCodeOutline();

            }

            return markers;
        }

        public List<Marker> GenerateSymbolMarkers(IDocument document, string symbol)
        {
            if (Outlines.Contains(symbol.ToLower()))
            {
                return GenerateOutlineMarkers(document, symbol);
            }

            return GenerateIdentifierMarkers(document, symbol);
        }
    }
}
