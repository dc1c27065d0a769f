// Stands in for the outside text-editor library that the IDE's code editor (Codepad.CodeEditor) was
// built on: the document part, read by CodeInformation.cs, CodeFoldingProvider.cs and
// CodeMarkupProvider.cs. Lines are those of the RichTextBox in TextEditorControl ('\n' breaks).
using System;

namespace Editor.Document
{
    public interface IDocument
    {
        string TextContent { get; }
        LineSegment GetLineSegment(int line);
    }

    public class TextWord
    {
        public TextWord(string word) { Word = word; }
        public string Word { get; }
    }

    /// <summary>
    /// One line of the document. Its words are runs of letters, digits and '_' (with a '#' that
    /// starts them), the comment start "//", and every other character as a word of its own.
    /// </summary>
    public class LineSegment
    {
        readonly string text;

        public LineSegment(string text) { this.text = text; }

        /// <summary>
        /// The word that holds the 0-based column, or null past the end of the line.
        /// </summary>
        public TextWord GetWord(int column)
        {
            if (column < 0 || column >= text.Length) return null;
            bool IsWordChar(char ch) => Char.IsLetterOrDigit(ch) || ch == '_';
            if (text[column] == '#' && column + 1 < text.Length && IsWordChar(text[column + 1])) column++;
            int start = column, end = column + 1;
            if (IsWordChar(text[column]))
            {
                while (start > 0 && IsWordChar(text[start - 1])) start--;
                while (end < text.Length && IsWordChar(text[end])) end++;
                if (start > 0 && text[start - 1] == '#') start--;
            }
            else if (text[column] == '/')
            {
                if (column + 1 < text.Length && text[column + 1] == '/') end++;
                else if (column > 0 && text[column - 1] == '/') start--;
            }
            return new TextWord(text.Substring(start, end - start));
        }
    }

    internal class TextDocument : IDocument
    {
        readonly System.Windows.Forms.RichTextBox box;

        public TextDocument(System.Windows.Forms.RichTextBox box) { this.box = box; }

        public string TextContent => box.Text;

        public LineSegment GetLineSegment(int line)
        {
            string[] lines = box.Lines;
            return (line >= 0 && line < lines.Length) ? new LineSegment(lines[line]) : null;
        }
    }
}
