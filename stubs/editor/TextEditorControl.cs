// Stands in for the outside text-editor library that the IDE's code editor (Codepad.CodeEditor) was
// built on: the view, a WinForms RichTextBox with the document, the folds of an IFoldingStrategy
// and the text markers. Only what the IDE's files use is here: no gutter, no syntax colouring.
// Folded blocks and markers are shown by formats (a 1-point font, a back colour) over the text.
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using Editor.Document;
using Editor.Folding;
using Editor.Markers;

namespace Editor.View
{
    public class TextEditorControl : RichTextBox
    {
        readonly ToolTip markerTip = new ToolTip();
        List<Fold> folds = new List<Fold>();
        List<Marker> markers = new List<Marker>();
        // formatting: formats are being set, so the selection and text events are kept back;
        // formatted: the text holds formats other than the control's font and back colour.
        bool formatting, formatted;

        public TextEditorControl()
        {
            Document = new TextDocument(this);
            WordWrap = false;
            AcceptsTab = true;
            DetectUrls = false;
            HideSelection = false;
            ScrollBars = RichTextBoxScrollBars.Both;
        }

        public IDocument Document { get; }

        public IFoldingStrategy FoldingStrategy { get; set; }

        public List<Fold> Folds => folds;

        /// <summary>
        /// Builds the folds anew; a fold starting on the line of a folded one stays folded.
        /// </summary>
        public void UpdateFolds(string fileName)
        {
            if (FoldingStrategy == null) return;
            List<Fold> old = folds;
            folds = FoldingStrategy.GenerateFolds(Document, fileName, null);
            foreach (Fold fold in folds)
                if (old.Exists(f => f.IsFolded && f.StartLine == fold.StartLine)) fold.IsFolded = true;
            Reformat();
        }

        public void FoldAll(bool folded)
        {
            foreach (Fold fold in folds) fold.IsFolded = folded;
            Reformat();
        }

        /// <summary>
        /// Unfolds all when any fold is folded, else folds all.
        /// </summary>
        public void ToggleAllFolds()
        {
            FoldAll(!folds.Exists(f => f.IsFolded));
        }

        public void SetMarkers(List<Marker> list)
        {
            markers = list;
            markerTip.SetToolTip(this, list.Count > 0 ? list[0].ToolTip : null);
            Reformat();
        }

        void Reformat(bool force = false)
        {
            bool needed = markers.Count > 0 || folds.Exists(f => f.IsFolded);
            if (!needed && !formatted && !force) return;
            formatting = true;
            int start = SelectionStart, length = SelectionLength;
            SelectAll();
            SelectionFont = Font;
            SelectionBackColor = BackColor;
            foreach (Marker marker in markers)
            {
                Select(marker.Offset, marker.Length);
                SelectionBackColor = marker.Color;
                // Mono draws no back colour; the underline shows the marker there too.
                SelectionFont = new Font(Font, FontStyle.Underline);
            }
            // The start line stays readable; the lines after it up to the end line shrink.
            foreach (Fold fold in folds)
            {
                if (fold.IsFolded && fold.EndLine > fold.StartLine)
                {
                    int from = GetFirstCharIndexFromLine(fold.StartLine + 1);
                    int to = GetFirstCharIndexFromLine(fold.EndLine + 1);
                    if (to < 0) to = TextLength + 1;
                    Select(from, to - 1 - from);
                    SelectionFont = new Font(Font.FontFamily, 1f);
                }
            }
            Select(start, length);
            formatting = false;
            formatted = needed;
        }

        // Formats set before the window exists are lost with it.
        protected override void OnHandleCreated(EventArgs e)
        {
            base.OnHandleCreated(e);
            if (formatted) Reformat(true);
        }

        protected override void OnFontChanged(EventArgs e)
        {
            base.OnFontChanged(e);
            if (formatted) Reformat(true);
        }

        protected override void OnTextChanged(EventArgs e)
        {
            if (formatting) return;
            // Offsets of old markers no longer hold.
            if (markers.Count > 0) SetMarkers(new List<Marker>());
            base.OnTextChanged(e);
        }

        protected override void OnSelectionChanged(EventArgs e)
        {
            if (!formatting) base.OnSelectionChanged(e);
        }
    }
}
