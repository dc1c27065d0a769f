// Stands in for the outside text-editor library that the IDE's code editor (Codepad.CodeEditor) was
// built on: the view, a WinForms RichTextBox with the document, the folds of an IFoldingStrategy
// and the text markers. Only what the IDE's files use is here: no gutter, no syntax colouring.
// Folded blocks and markers are shown by formats (a 1-point font, a back colour) over the text.
// Undo and Redo work on a history of their own: Mono's RichTextBox takes back the wrong change.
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
        // The number of folded blocks shown shrunk.
        int shrunk;

        /// <summary>
        /// One change of the text: at Start, Removed gave way to Inserted.
        /// </summary>
        class Change
        {
            public int Start;
            public string Removed, Inserted;
        }

        readonly Stack<Change> undoList = new Stack<Change>(), redoList = new Stack<Change>();
        // The text as the history last saw it; typing on at joinAt adds to the latest change;
        // applying: Undo or Redo is changing the text.
        string lastText = "";
        int joinAt = -1;
        bool applying;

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
            int folded = folds.FindAll(f => f.IsFolded).Count;
            bool needed = markers.Count > 0 || folded > 0;
            if (!needed && !formatted && !force) return;
            formatting = true;
            int start = SelectionStart, length = SelectionLength;
            // Mono keeps the 1-point height of lines whose font is restored: once fewer blocks are
            // folded, the text is set anew, which drops all formats.
            if (folded < shrunk)
            {
                string text = Text;
                Clear();
                Text = text;
            }
            shrunk = folded;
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

        public new bool CanUndo => undoList.Count > 0;

        public new bool CanRedo => redoList.Count > 0;

        public new void Undo()
        {
            if (CanUndo) Apply(undoList.Pop(), true);
        }

        public new void Redo()
        {
            if (CanRedo) Apply(redoList.Pop(), false);
        }

        public new void ClearUndo()
        {
            undoList.Clear();
            redoList.Clear();
            lastText = Text;
            joinAt = -1;
        }

        // Mono's SelectAll selects nothing when the text ends with a line end.
        public new void SelectAll()
        {
            Select(0, TextLength);
        }

        /// <summary>
        /// Takes a change back (undo) or makes it again, and hands it to the other list. The caret
        /// goes behind the text put in.
        /// </summary>
        void Apply(Change change, bool undo)
        {
            string put = undo ? change.Removed : change.Inserted;
            applying = true;
            Select(change.Start, (undo ? change.Inserted : change.Removed).Length);
            SelectedText = put;
            applying = false;
            lastText = Text;
            Select(change.Start + put.Length, 0);
            (undo ? redoList : undoList).Push(change);
            joinAt = -1;
        }

        protected override bool ProcessCmdKey(ref Message msg, Keys keyData)
        {
            switch (keyData)
            {
                case Keys.Control | Keys.Z: Undo(); return true;
                case Keys.Control | Keys.Y: Redo(); return true;
                case Keys.Control | Keys.A: SelectAll(); return true;
            }
            return base.ProcessCmdKey(ref msg, keyData);
        }

        /// <summary>
        /// Puts what changed since the history last saw the text on the undo list, and clears the
        /// redo list.
        /// </summary>
        void Record()
        {
            string text = Text;
            int start = 0, end = 0;
            while (start < text.Length && start < lastText.Length && text[start] == lastText[start]) start++;
            while (end < text.Length - start && end < lastText.Length - start
                && text[text.Length - 1 - end] == lastText[lastText.Length - 1 - end]) end++;
            var change = new Change
            {
                Start = start,
                Removed = lastText.Substring(start, lastText.Length - start - end),
                Inserted = text.Substring(start, text.Length - start - end)
            };
            lastText = text;
            Change latest = undoList.Count > 0 ? undoList.Peek() : null;
            if (latest != null && change.Removed == "" && latest.Removed == "" && start == joinAt)
                latest.Inserted += change.Inserted;
            else
                undoList.Push(change);
            redoList.Clear();
            joinAt = change.Removed == "" ? start + change.Inserted.Length : -1;
        }

        protected override void OnTextChanged(EventArgs e)
        {
            if (formatting) return;
            if (!applying && Text != lastText) Record();
            // Offsets of old markers no longer hold.
            if (markers.Count > 0) SetMarkers(new List<Marker>());
            base.OnTextChanged(e);
        }

        protected override void OnSelectionChanged(EventArgs e)
        {
            if (formatting) return;
            // A caret moved elsewhere ends the typing that adds to the latest change.
            if (SelectionStart != joinAt && Text == lastText) joinAt = -1;
            base.OnSelectionChanged(e);
        }
    }
}
