/*
 * Builds the editor's folding regions by scanning the document text line by line in five separate
 * passes: #region blocks, classes, functions, while blocks and loop blocks. Each pass tracks a
 * single open start line and closes it at the next matching end line, so blocks of the same kind
 * never nest, and a second opener before the close replaces the first. The start column and fold
 * label variables are shared by all passes and overwritten by each opener. Only region folds
 * receive the initial collapsed flag, and that flag is cleared once folds have been generated.
 */
using Editor;
using Editor.Folding;
using IntelliScan;
using System;
using System.Collections.Generic;
namespace Codepad
{
    internal class CodeFoldingProvider : IFoldingStrategy
    {
        #region Constructor
        private readonly CodeEditor CodeEditor;
        /// <summary>
        /// Cleared at the end of GenerateFolds, so regions start collapsed only on the first fold
        /// generation after construction.
        /// </summary>
        private bool CollapsInitially;
        public CodeFoldingProvider(CodeEditor parent = null, bool collaps = false)
        {
            this.CodeEditor = parent;
            CollapsInitially = collaps;
        }
        #endregion
        //generate the folds
        public List<Fold> GenerateFolds(global::Editor.Document.IDocument document, string fileName, object parseInformation)
        {
            StringComparison comparison = StringComparison.OrdinalIgnoreCase;
            List<Fold> list = new List<Fold>();
            // Splitting on '\n' alone leaves a trailing '\r' on lines of CRLF text, and that
            // character is counted in the line.Length used as each fold's end column.
            string[] textContent = document.TextContent.Split('\n');
            string text = string.Empty;
            int column = 0;
            int regionStart = -1;
            for (int i = 0; i < textContent.Length; i++)
            {
                string line = textContent[i];
                if (regionStart >= 0 && line.IndexOf("#endregion", comparison) >= 0)
                {
                    // The region fold runs from the '#' of #region to the end of the #endregion
                    // line, labelled with the trimmed region name.
                    list.Add(new Fold(document, regionStart, column, i, line.Length, text.Trim(), CollapsInitially));
                    regionStart = -1;
                }
                else
                {
                    int regionIndex = line.IndexOf("#region", comparison);
                    if (regionIndex >= 0)
                    {
                        int comment = CodeLine.IndexOfComment(line);
                        // Adding 8 skips "#region" plus one separator character; Math.Min keeps a
                        // bare "#region" line of length 7 from giving an out-of-range start, which
                        // yields an empty name.
                        int nameStart = Math.Min(regionIndex + 8, line.Length);
                        // A trailing comment is cut off the name; for "#region Setup // x" at
                        // column 0, nameStart is 8 and a comment found at 14 gives "Setup ",
                        // trimmed later.
                        text = ((comment > nameStart) ? line.Substring(nameStart, comment - nameStart) : line.Substring(nameStart));
                        regionStart = i;
                        column = regionIndex;
                    }
                }
            }
            int classStart = -1;
            for (int j = 0; j < textContent.Length; j++)
            {
                string line = textContent[j];
                if (classStart >= 0 && CodeLine.IndexOfEndClass(line) >= 0)
                {
                    list.Add(new Fold(document, classStart, column, j, line.Length, text.TrimEnd()));
                    classStart = -1;
                }
                else if (CodeLine.IndexOfClass(line) >= 0)
                {
                    int comment = CodeLine.IndexOfComment(line);
                    // A comment at index 0 is left in place because of the > 0 test; otherwise the
                    // fold begins just past the last non-blank code character of the header.
                    line = ((comment > 0) ? line.Substring(0, comment) : line);
                    text = "...";
                    classStart = j;
                    column = line.TrimEnd().Length;
                }
            }
            int functionStart = -1;
            for (int k = 0; k < textContent.Length; k++)
            {
                string line = textContent[k];
                if (functionStart >= 0 && CodeLine.IndexOfEndFunction(line) >= 0)
                {
                    list.Add(new Fold(document, functionStart, column, k, line.Length, text.TrimEnd()));
                    functionStart = -1;
                }
                else if (CodeLine.IndexOfFunction(line) >= 0)
                {
                    int comment = CodeLine.IndexOfComment(line);
                    line = ((comment > 0) ? line.Substring(0, comment) : line);
                    text = "...";
                    functionStart = k;
                    column = line.TrimEnd().Length;
                }
            }
            int whileStart = -1;
            for (int l = 0; l < textContent.Length; l++)
            {
                string line = textContent[l];
                // The keywords count only at the very start of the line, so indented while or
                // endwhile lines produce no fold.
                if (whileStart >= 0 && line.IndexOf("endwhile", comparison) == 0)
                {
                    list.Add(new Fold(document, whileStart, column, l, line.Length, text.TrimEnd()));
                    whileStart = -1;
                }
                else if (line.IndexOf("while", comparison) == 0)
                {
                    int comment = CodeLine.IndexOfComment(line);
                    line = ((comment > 0) ? line.Substring(0, comment) : line);
                    text = "...";
                    whileStart = l;
                    column = line.TrimEnd().Length;
                }
            }
            int loopStart = -1;
            for (int m = 0; m < textContent.Length; m++)
            {
                string line = textContent[m];
                if (loopStart >= 0 && line.IndexOf("endloop", comparison) == 0)
                {
                    list.Add(new Fold(document, loopStart, column, m, line.Length, text.TrimEnd()));
                    loopStart = -1;
                }
                else if (line.IndexOf("loop", comparison) == 0)
                {
                    text = "...";
                    loopStart = m;
                    // The opener sits at index 0, so column 4 falls just past the four letters of
                    // "loop"; unlike the other passes, a trailing comment is not stripped here.
                    column = 4;
                }
            }
            CollapsInitially = false;
            return list;
        }
    }
}
