/*
 * Sets out what the rest of the program needs from any editor: its text and lines, the file name
 * with saving, reloading and load time, clipboard and undo actions with matching Can queries,
 * cursor position and selection, outlining, completion and information helpers, and display
 * options. Callers hold an Editor rather than a concrete control, so each implementation must
 * supply every member listed here.
 */
using System;
using System.Drawing;

namespace Codepad {
  public interface Editor {

    // Editacni nastroje ===========================================================
    string Text { get; }
    string[] Lines { get; }

    string FileName { get; set; }
    string ShortFileName { get; }
    /// <summary>
    /// Optional defaults such as force = false and an empty filename are fixed into each caller
    /// when it is compiled.
    /// </summary>
    bool Save(bool force = false);
    bool SaveAs(String filename="");
    void ReloadFile();
    void UpdateFileTime();
    DateTime LoadTime { get; set; }
    void Print();

    EditMode Mode { get; }

    bool CanCut { get; }
    bool CanCopy { get; }
    bool CanUndo { get; }
    bool CanRedo { get; }
    bool CanPaste { get; }
    bool CanDelete { get; }

    bool IsModified { get; }
    bool HasSelection { get; }
    bool HasOutlining { get; }
    bool HasCompletion { get; }
    bool HasInformation { get; }

    void Cut();
    void Copy();
    void Undo();
    void Redo();
    void Paste();
    void Delete();
    void SelectAll();
    void SetModified();

    /// <summary>
    /// pos defaults to zero when a caller gives only the line.
    /// </summary>
    void GotoLine(int line, int pos = 0);
    void SelectLine(int line, int pos, int length);

    int Line { get; }
    int Column { get; }

    String Selection { get; set; }
    Object SelectedItem { get; set; }

    void CollapsOutlining();
    void ToggleAllOutlining();

    CodeCompletion CodeCompletion { get; }
    CodeInformation CodeInformation { get; }

    Font Font { get; set; }
    Color BackColor { get; set; }
    Color ForeColor { get; set; }
    int TabIndent { get; set; }
    bool ShowTabs { get; set; }
    bool ShowSpaces { get; set; }
    bool ShowCursorLine { get; set; }
    bool ShowEOLMarkers { get; set; }

    void BringToFront();
    void Invalidate();
    void Refresh();
    void Dispose();
    bool Focus();
  }
}
