// Stands in for the outside text-editor library that the IDE's code editor was built on: the
// folding part that CodeFoldingProvider.cs implements. TextEditorControl shows a folded block by
// shrinking its inner lines to a 1-point font, so the text itself never changes.
using System.Collections.Generic;
using Editor.Document;

namespace Editor.Folding
{
    public class Fold
    {
        public Fold(IDocument document, int startLine, int startColumn, int endLine, int endColumn, string foldText, bool isFolded = false)
        {
            StartLine = startLine;
            StartColumn = startColumn;
            EndLine = endLine;
            EndColumn = endColumn;
            FoldText = foldText;
            IsFolded = isFolded;
        }

        public int StartLine { get; }
        public int StartColumn { get; }
        public int EndLine { get; }
        public int EndColumn { get; }
        public string FoldText { get; }
        public bool IsFolded { get; set; }
    }

    public interface IFoldingStrategy
    {
        List<Fold> GenerateFolds(IDocument document, string fileName, object parseInformation);
    }
}
