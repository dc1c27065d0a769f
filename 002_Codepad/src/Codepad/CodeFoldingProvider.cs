using Editor;
using Editor.Folding;
using IntelliScan;
using System;
using System.Collections.Generic;
namespace Codepad
{
    /// <summary>
    /// Builds folds in five passes over the same lines: regions, classes, functions, while and loop
    /// blocks.
    /// </summary>
    internal class CodeFoldingProvider : IFoldingStrategy
    {
        #region Constructor
        private readonly CodeEditor CodeEditor;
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
            // Splitting on '\n' leaves a '\r' on CRLF lines; TrimEnd drops it when a start column
            // is worked out.
            string[] textContent = document.TextContent.Split('\n');
            string text = string.Empty;
            int column = 0;
            int startLine = -1;
            // Each pass keeps one open start, so a second start before its end replaces it, and
            // nested blocks of one kind yield only the innermost fold.
            for (int i = 0; i < textContent.Length; i++)
            {
                string text2 = textContent[i];
                if (startLine >= 0 && text2.IndexOf("#endregion", comparison) >= 0)
                {
                    // Only region folds take CollapsInitially; the other kinds use the Fold
                    // default.
                    Fold item = new Fold(document, startLine, column, i, text2.Length, text.Trim(), CollapsInitially);
                    list.Add(item);
                    startLine = -1;
                }
                else
                {
                    int num = text2.IndexOf("#region", comparison);
                    if (num >= 0)
                    {
                        int num2 = CodeLine.IndexOfComment(text2);
                        // Skips "#region" and one separator character; Math.Min keeps Substring in
                        // range on a bare "#region". For "#region Setup" at column 0, the name
                        // starts at 8 and reads "Setup".
                        int nameStart = Math.Min(num + 8, text2.Length);
                        text = ((num2 > nameStart) ? text2.Substring(nameStart, num2 - nameStart) : text2.Substring(nameStart));
                        startLine = i;
                        column = num;
                    }
                }
            }
            int startLine2 = -1;
            for (int j = 0; j < textContent.Length; j++)
            {
                string text3 = textContent[j];
                if (startLine2 >= 0 && CodeLine.IndexOfEndClass(text3) >= 0)
                {
                    Fold item2 = new Fold(document, startLine2, column, j, text3.Length, text.TrimEnd());
                    list.Add(item2);
                    startLine2 = -1;
                }
                else if (CodeLine.IndexOfClass(text3) >= 0)
                {
                    int num3 = CodeLine.IndexOfComment(text3);
                    // Only a positive index cuts the line, so a comment at column 0 stays in it.
                    text3 = ((num3 > 0) ? text3.Substring(0, num3) : text3);
                    text = "...";
                    startLine2 = j;
                    column = text3.TrimEnd().Length;
                }
            }
            int startLine3 = -1;
            for (int k = 0; k < textContent.Length; k++)
            {
                string text4 = textContent[k];
                if (startLine3 >= 0 && CodeLine.IndexOfEndFunction(text4) >= 0)
                {
                    Fold item3 = new Fold(document, startLine3, column, k, text4.Length, text.TrimEnd());
                    list.Add(item3);
                    startLine3 = -1;
                }
                else if (CodeLine.IndexOfFunction(text4) >= 0)
                {
                    int num4 = CodeLine.IndexOfComment(text4);
                    text4 = ((num4 > 0) ? text4.Substring(0, num4) : text4);
                    text = "...";
                    startLine3 = k;
                    column = text4.TrimEnd().Length;
                }
            }
            int startLine4 = -1;
            for (int l = 0; l < textContent.Length; l++)
            {
                string text5 = textContent[l];
                // The keyword must start at column 0; an indented while or loop is not folded.
                if (startLine4 >= 0 && text5.IndexOf("endwhile", comparison) == 0)
                {
                    Fold item4 = new Fold(document, startLine4, column, l, text5.Length, text.TrimEnd());
                    list.Add(item4);
                    startLine4 = -1;
                }
                else if (text5.IndexOf("while", comparison) == 0)
                {
                    int num5 = CodeLine.IndexOfComment(text5);
                    text5 = ((num5 > 0) ? text5.Substring(0, num5) : text5);
                    text = "...";
                    startLine4 = l;
                    column = text5.TrimEnd().Length;
                }
            }
            int startLine5 = -1;
            for (int m = 0; m < textContent.Length; m++)
            {
                string text6 = textContent[m];
                if (startLine5 >= 0 && text6.IndexOf("endloop", comparison) == 0)
                {
                    Fold item5 = new Fold(document, startLine5, column, m, text6.Length, text.TrimEnd());
                    list.Add(item5);
                    startLine5 = -1;
                }
                else if (text6.IndexOf("loop", comparison) == 0)
                {
                    text = "...";
                    startLine5 = m;
                    // The fold starts right after the four letters of "loop", not at the end of
                    // the line.
                    column = 4;
                }
            }
            // Cleared after the first call, so folds rebuilt later open regions expanded; only the
            // first call can start regions collapsed.
            CollapsInitially = false;
            return list;
        }
    }
}
