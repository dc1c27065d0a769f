/*
 * Connects the main form to its editors, project tree, help view, menus and output panes. Events
 * from the editors, tabs and project tree update the tab captions, the property grid, the chart
 * item box and the status bar. Menu handlers act on CurrentEditor and do nothing when it is null.
 * Files open through OpenFile, which either reuses an open tab or builds a new editor, tab and
 * EditorList entry and records the file as recent. Compile and download save all files first.
 * Compile runs one BuildProcess at a time, and download compiles .bas and .vis sources before it
 * shows the download dialog.
 */
using System;
using System.Drawing;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows.Forms;
using System.IO;
using FolderSelect;
using IntelliScan;

namespace Codepad
{
    /// <summary>
    /// Summary description for MainForm.
    /// </summary>
    public partial class MainForm : System.Windows.Forms.Form
    {
        //============================================================================
        // Event handling
        //============================================================================

        /// <summary>
        /// Event when a file has changed
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void OnEditorModifyChange(object sender, EventArgs e)
        {
            // The sender is the editor whose modified flag changed. The tab caption is rebuilt
            // from its short name and gets a trailing asterisk while there are unsaved changes, so
            // "main.bas" becomes "main.bas*".
            Editor editor = sender as Editor;
            // An editor that has no tab leaves the captions unchanged.
            Tab tab = EditorTabs.FindTab(editor);
            if (tab != null)
            {
                string s = editor.ShortFileName;
                if (editor.IsModified) s += "*";

                tab.Text = s;
            }
        }

        /// <summary>
        /// Selection changed
        /// </summary>
        private void OnEditorSelectionChanged(object sender, EventArgs e)
        {
            // Only a chart editor feeds the property grid. Any other sender, including the null
            // editor case, clears both the single and the multiple grid selection.
            if (sender is ChartEditor)
            {
                ChartEditor chartEditor = sender as ChartEditor;
                // A multiple selection is checked before the single item, so when SelectedItems is
                // set it wins over SelectedItem. Each element is cast to ChartPageItem and only
                // its ItemProperties goes to the grid, so the grid edits the shared properties of
                // all selected items.
                if (chartEditor.SelectedItems != null)
                {
                    object[] properties = new object[chartEditor.SelectedItems.Length];
                    int i = 0;
                    foreach (object item in chartEditor.SelectedItems)
                    {
                        ChartPageItem controlItem = item as ChartPageItem;
                        properties[i] = controlItem.ItemProperties;
                        i++;
                    }
                    PropertyView.SelectedObjects = properties;
                    // Item box is deactivated to avoid visual stylisation effects
                    ChartItemsBox.SelectedObject = null;
                    ChartItemsBox.Active = false;
                }
                else if (chartEditor.SelectedItem != null)
                {
                    // The page itself has no chart item to show, so the item box is emptied but
                    // stays active.
                    if (chartEditor.SelectedItem is ChartPageInfo)
                    {
                        ChartPageInfo page = chartEditor.SelectedItem as ChartPageInfo;
                        PropertyView.SelectedObject  = page.Properties;
                        // Keep active state to change styles
                        ChartItemsBox.SelectedObject = null;
                        ChartItemsBox.Active = true;
                    }
                    else if (chartEditor.SelectedItem is ChartPageItem)
                    {
                        // One chart item: the grid edits its properties and the item box shows the
                        // item itself.
                        ChartPageItem item = chartEditor.SelectedItem as ChartPageItem;
                        PropertyView.SelectedObject = item.ItemProperties;
                        // Keep active state to change styles
                        ChartItemsBox.SelectedObject = item;
                        ChartItemsBox.Active = true;
                    }
                }
                else 
                {
                    // Nothing is selected in the chart, so both grid selection properties are
                    // reset.
                    PropertyView.SelectedObjects = null;
                    PropertyView.SelectedObject  = null;
                }
            }
            else 
            { 
                PropertyView.SelectedObjects = null; 
                PropertyView.SelectedObject  = null; 
            }
            // The caret position is refreshed on every selection change, whatever the editor type.
            UpdateStatusbar(Status.Caret);
        }

        /// <summary>
        /// change the mode of the editor
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void OnEditorModeChange(object sender, EventArgs e)
        {
            UpdateStatusbar(Status.Mode);
        }

        /// <summary>
        /// change the position
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void OnEditorPosition(object sender, EventArgs e)
        {
            UpdateStatusbar(Status.Caret);
        }

        /// <summary>
        /// Editor tab changed
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void OnEditorTabChange(object sender, EventArgs e)
        {
            // The sender is the newly selected tab. Its editor becomes the one that every menu
            // handler works on through CurrentEditor.
            Editor editor = (sender as Tab).Editor;

            ChartEditor chartEditor = editor as ChartEditor;
            // The cast with as yields null for a code editor, which leaves the chart item box with
            // no active editor.
            ChartItemsBox.ActiveEditor = chartEditor;
           
            EditorList.ActiveEditor = editor;
            CurrentEditor = editor;
            CurrentEditor.Focus();

            // The selection handler is replayed for the new editor so that the property grid and
            // item box show that editor's selection instead of the previous tab's.
            OnEditorSelectionChanged(editor, null);
            UpdateStatusbar(Status.Editor);
        }

        /// <summary>
        /// Accept dragging files into editor tab
        /// </summary>
        /// <param name="sender">the sender editor tab</param>
        /// <param name="e">Drag and drop event argumrnts</param>
        private void OnEditorTabDragEnter(object sender, DragEventArgs e)
        {
            // Only file lists offer the Copy effect. Other dragged data keeps the default effect
            // and is refused.
            if (e.Data.GetDataPresent(DataFormats.FileDrop)) 
            { 
                e.Effect = DragDropEffects.Copy; 
            }
        }

        /// <summary>
        /// Accept dragging files into editor tab
        /// </summary>
        /// <param name="sender">the sender editor tab</param>
        /// <param name="e">Drag and drop event argumrnts</param>
        private void OnEditorTabDragDrop(object sender, DragEventArgs e)
        {
            // Dropped files are filtered by extension, compared case-insensitively after ToLower.
            // A dropped "Main.BAS" opens, while "notes.md" is skipped without a message.
            string[] extensions = { ".vis", ".bas", ".lst", ".cod", ".inc", ".os", ".txt" };
            string[] files = (string[])e.Data.GetData(DataFormats.FileDrop);
            foreach (string filename in files)
            {
                string ext = Path.GetExtension(filename).ToLower();
                if (extensions.Contains(ext)) OpenFile(filename);
            }
        }


        #region EditorCloseHandling
        //------------------------------------------------------------------------
        // Editor close handling

        // Before closing: save changes?
        private void OnEditorTabClosing(object sender, CancelEventArgs e)
        {
            Editor editor = (sender as Tab).Editor;

            // Unmodified editors close without asking. Yes saves and keeps the tab open if the
            // save fails. No closes and discards the changes. Cancel keeps the tab open.
            if (editor.IsModified)
            {
                string text = "File \"" + editor.ShortFileName + "\" has been changed. Do You want to save the changes bevor closing?";
                DialogResult result = MessageDlg.Show("Save before closing?", text, MessageDlgButtons.YesNoCancel, MessageDlgIcon.Question);
                if (result != DialogResult.Cancel)
                {
                    if (result == DialogResult.Yes)
                    {
                        e.Cancel = !editor.Save(false);
                    }
                }
                else e.Cancel = true;
            }
        }

        // Remove the edit tab
        private void OnEditorTabClosed(object sender, EventArgs e)
        {
            Editor editor = (sender as Tab).Editor;
            // CurrentEditor is cleared before the editor leaves the list so that the list's active
            // editor is not left pointing at a closed editor.
            if (CurrentEditor == editor) CurrentEditor = null;
            EditorList.Remove(editor);
            EditorList.ActiveEditor = CurrentEditor;
            UpdateStatusbar(Status.Editor);
        }

        private void OnProjectFolderBtnClick(object sender, EventArgs e)
        {
             // The folder dialog is placed 2 pixels inside the project panel's top-left corner.
             // When the panel is shorter than the dialog, the dialog is shrunk to the panel height
             // minus 4, so it fits inside the 2-pixel margin at top and bottom.
             FolderSelectDialog dlg = new FolderSelectDialog();
            Point pos = new Point(2, 2);

            dlg.Location = ProjectPanel.PointToScreen(pos);
            if (ProjectPanel.Height < dlg.Height) dlg.Height = ProjectPanel.Height - 4;
            if (dlg.ShowDialog(this) == DialogResult.OK)
            {
                // The project is unselected before the root path changes, so a project file from
                // the old folder does not stay selected.
                ProjectView.UnselectProject();
                ProjectView.PathName = dlg.FullPath;
            }
        }

        private void OnProjectRefreshBtnClick(object sender, EventArgs e)
        {
            ProjectView.RefreshFolders();
        }

        private void OnProjectSelectionChanged(object sender, TreeViewEventArgs e)
        {
            // File nodes (code, project or protected file) show file properties and enable the
            // select button. All other nodes show folder properties.
            if (ProjectView.SelectedNode.ImageIndex == ProjectView.CodeFileIndex || 
                ProjectView.SelectedNode.ImageIndex == ProjectView.ProjectFileIndex || 
                ProjectView.SelectedNode.ImageIndex == ProjectView.ProtectedFileIndex)
            {
                PropertyView.SelectedObject = ProjectView.FileProperties;
                ProjectSelectBtn.Enabled = true;
            }
            else
            {
                PropertyView.SelectedObject = ProjectView.FolderProperties;
                ProjectSelectBtn.Enabled = false;
            }
        }

        private void OnSelectProjectBtnClick(object sender, EventArgs e)
        {
            if (ProjectView.SelectedNode != null)
            {
                // The project file's node unselects the project, and any other node selects it, so
                // the button toggles.
                if (ProjectView.SelectedNode.ImageIndex == ProjectView.ProjectFileIndex) ProjectView.UnselectProject();
                else ProjectView.SelectProject();
                // Focus goes back to the tree, so keyboard navigation continues after the button
                // click.
                ProjectView.Focus();
            }
        }

        private void OnSelectedProjectChanged(object sender, EventArgs e)
        {
            // An empty ProjectFileName means no project is selected. The status label then says
            // so, and the select button drops its highlight colour.
            if (ProjectView.ProjectFileName != "")
            {
                ActionStatusLabel.Text = ProjectView.ShortProjectName + " (" + ProjectView.ProjectFileName + ")";
                ProjectSelectBtn.BackColor = SystemColors.ControlLight;
            }
            else 
            {
                ActionStatusLabel.Text = "No project selected";
                ProjectSelectBtn.BackColor = SystemColors.Control ;
            }
            UpdateStatusbar(Status.Editor);
        }

        private void OnProjectFileRenamed(object sender, RenameEventArgs e)
        {
            // An open editor for the renamed file takes the new path. The filename-change handler
            // is then called as if the editor had raised it, so the tab and its related UI follow
            // the new name.
            Editor editor = EditorList.Find(e.OldFilePath);
            if (editor != null)
            {
                editor.FileName = e.NewFilePath;
                OnEditorFilenameChanged(editor, null);
            }
        }

        private void OnProjectFileDeleted(object sender, DeleteEventArgs e)
        {
            Editor editor = EditorList.Find(e.FilePath);
            if (editor != null)
            {
                // CloseTab takes no tab argument, so the tab of the deleted file is selected
                // first. Closing goes through OnEditorTabClosing, which can still offer to save
                // modified content.
                Tab tab = EditorTabs.FindTab(editor);
                if (tab != null)
                {
                    EditorTabs.SelectTab(tab);
                    EditorTabs.CloseTab();
                }
            }
        }

        private void OnPropertyChanged(object sender, EventArgs e)
        {
            // Edits in the property grid change chart items directly. The chart editor is
            // therefore marked modified and repainted here. Code editors ignore the event.
            if (CurrentEditor != null && CurrentEditor is ChartEditor)
            {
                ChartEditor chartEdit = CurrentEditor as ChartEditor;
                chartEdit.SetModified();
                chartEdit.Invalidate();
            }
        }

        private void OnChartItemSelected(object sender, EventArgs e)
        {

        }

        private void OnCanNavigateChange(object sender, EventArgs e)
        {
            // The help view's back and forward state decides whether the matching toolbar buttons
            // can be used.
            NavigateBackwardButton.Enabled = HelpView.CanGoBack;
            NavigateForwardButton.Enabled = HelpView.CanGoForward;
        }

        private void OnHelpNavigateHomeClick(object sender, EventArgs e)
        {
            HelpView.NavigateHome();
        }

        private void OnHelpNavigateForwardClick(object sender, EventArgs e)
        {
            HelpView.GoForward();
            HelpView.Focus();
        }

        private void OnHelpNavigateBackClick(object sender, EventArgs e)
        {
            HelpView.GoBack();
            HelpView.Focus();
        }

        #endregion


        #region FileMenuHandling

        private void OnFileMenuOpening(object sender, EventArgs e)
        {
            // Every editor-dependent entry is enabled only while an editor is open. The recent
            // files submenu is enabled only when the list has entries.
            bool editor = CurrentEditor != null;
            bool files = RecentFiles.Count > 0;

            SaveMenuItem.Enabled = editor;
            SaveAsMenuItem.Enabled = editor;
            SaveAllMenuItem.Enabled = editor;

            RecentFilesMenuItem.Enabled = files;

            PrintMenuItem.Enabled = editor;
            CloseMenuItem.Enabled = editor;
            CloseAllMenuItem.Enabled = editor;

            if (RecentFilesMenuItem.Enabled)
            {
                // Drop-down items are filled in list order, with the text "&" + index + two spaces
                // + path, for example "&2  C:\proj\main.bas" for index 2. The & makes the digit a
                // keyboard accelerator. Items beyond RecentFiles.Count are hidden.
                // OnRecentFileOpenClick depends on this exact text layout.
                int i = 0;
                foreach (ToolStripMenuItem item in RecentFilesMenuItem.DropDownItems)
                {
                    if (i < RecentFiles.Count) 
                    { 
                        item.Text = "&" + i.ToString() + "  " + RecentFiles[i];
                        item.Visible = true;
                    }
                    else item.Visible = false;
                    i++;
                }
                RecentFilesMenuItem.Invalidate();
            }
        }

        private void OnNewVisuFileClick(object sender, EventArgs e)
        {
            CreateNewFile(".vis");
        }

        private void OnNewCodeFileClick(object sender, EventArgs e)
        {
            CreateNewFile(".bas");
        }
        
        private void OnNewTextFileClick(object sender, EventArgs e)
        {
            CreateNewFile(".txt");
        }

        private void CreateNewFile(string ext)
        {
            Editor editor;

            // Untitled names are numbered from 1 upward until no tab carries that name. If
            // NewFileName + "1.bas" is already open, the loop tries "2.bas", and so on. Names with
            // other extensions do not block each other, because the extension is part of the
            // compared name.
            int n = 1;
            string filename;
            do 
            {
                filename = NewFileName + n.ToString() + ext;
                n++;
            } while (EditorTabs.FindTab(filename) != null);

            // Only .vis creates a chart editor. Every other extension gets a code editor.
            if (ext.ToLower() == ".vis") editor = NewChartEditor(filename);
            else editor = NewCodeEditor(filename);

            EditorTabs.AddTab(filename, editor); 
            EditorList.Add(editor);
        }

        private string OpenFilename(string filter, bool exists = true)
        {
            OpenFileDialog dlg = new OpenFileDialog();
            // An invisible, borderless form owns the dialog and is placed one sixth of the main
            // form's width and height in from its top-left corner. For a main form at (100,100)
            // sized 1200x900 the owner sits at (300,250). The owner is closed and disposed after
            // the dialog returns.
            Form form = new Form();
            string filename = "";

            // Create a dummy invisible parent window for the file box
            // to avoid the main form disappearing if the file dialog is closed
            
            form.StartPosition = FormStartPosition.Manual;
            form.FormBorderStyle = FormBorderStyle.None;
            form.Left = this.Left + this.Width / 6;
            form.Top = this.Top + this.Height / 6;
            form.Hide();

            dlg.Title = "Open File";
            dlg.Filter = filter;
            dlg.FilterIndex = 0;
            // With exists set to false, a name that is not yet on disk can be returned.
            dlg.CheckFileExists = exists;
            dlg.InitialDirectory = ProjectView.PathName;
            if (dlg.ShowDialog(form) == DialogResult.OK)
                filename = dlg.FileName;

            form.Close();
            form.Dispose();
            dlg.Dispose();
            // An empty string means the dialog was cancelled. Callers test the result with
            // File.Exists, so cancelling opens nothing.
            return filename;
        }

        private void OpenFile(string filename)
        {
            // An already open file is not opened a second time. Its tab is selected instead, and
            // the file still moves into the recent list.
            Editor editor = EditorList.Find(filename);
            Tab tab = EditorTabs.FindTab(editor);
            if (tab == null)
            {
                editor = NewEditor(filename);

                Tab newtab = EditorTabs.AddTab(editor.ShortFileName, editor); 
                // The tab shows the short name, and the tooltip shows the full path.
                ToolTip.SetToolTip(newtab, filename);

                RecentFiles.Add(filename);

                // The new editor is made active in the list before it is added to it.
                EditorList.ActiveEditor = editor;
                EditorList.Add(editor);
            }
            else
            {
                RecentFiles.Add(editor.FileName);
                EditorTabs.SelectTab(tab);
            }
        }

        // Open file from the reopen file callbacko
        private void OnReopenFile(object sender, OpenEventArgs e)
        {
            // Reopen requests for files that are gone from disk are dropped without a message.
            if (File.Exists(e.Filename))OpenFile(e.Filename);
        }

        private void OnFileOpenClick(object sender, EventArgs e)
        {
            string filename;
            // Opening from the project tree uses the tree's selected file. Any other sender asks
            // the user through the open dialog.
            if (sender == ProjectView) filename = ProjectView.FileName;
            else filename = OpenFilename(OpenAnyFilters);

            if (File.Exists(filename)) OpenFile(filename);
        }

        private void OnRecentFileOpenClick(object sender, EventArgs e)
        {
            // The menu text has the form "&N  path", where N is the item index written by
            // OnFileMenuOpening. For a single-digit index such as "&3  C:\a.bas", skipping 4
            // characters leaves "C:\a.bas".
            string filename = (sender as ToolStripDropDownItem).Text.Substring(4);
            if (File.Exists(filename)) OpenFile(filename);
            else MessageDlg.Show("Recent file not found!", "Could not find recent file " + filename + ".", MessageDlgButtons.OK, MessageDlgIcon.Error);
        }

        private string SaveAsFilename(string oldname, string filters)
        {
            SaveFileDialog saveDlg = new SaveFileDialog();
            Form form = new Form();
            string filename = "";

            // Filter index 2 is preselected for chart files and index 1 for all others, so the
            // offered type follows the file being saved.
            int filter = 1;
            if (Path.GetExtension(oldname).ToLower() == ".vis") filter = 2;
   
            // Create a dummy invisible parent window for the file box
            // to avoid the main form disappearing if the file dialog is closed
            
            form.StartPosition = FormStartPosition.Manual;
            form.FormBorderStyle = FormBorderStyle.None;
            form.Left = this.Left + this.Width / 6;
            form.Top = this.Top + this.Height / 6;
            form.Hide();
            
            saveDlg.Title = "Save " + oldname + " As";
            saveDlg.Filter = filters;
            saveDlg.FilterIndex = filter;
            // The dialog's own overwrite prompt is switched off and replaced by MessageDlg.
            // Answering anything but Yes returns an empty name, which every caller treats as a
            // cancelled save.
            saveDlg.OverwritePrompt = false;
            saveDlg.InitialDirectory = ProjectView.PathName;
            if (saveDlg.ShowDialog(form) == DialogResult.OK)
            {
                filename = saveDlg.FileName;
                if (File.Exists(filename))
                {
                    string text = "\"" + filename + "\" exists. Do You want to overwride it?";
                    if (MessageDlg.Show("File already exists!", text, MessageDlgButtons.YesNo, MessageDlgIcon.Warning) != DialogResult.Yes) filename = "";
                        
                }
            }
            form.Close();
            form.Dispose();
            saveDlg.Dispose();
            return filename;
        }

        // Save new and rename files with saving...
        private void OnEditorFileSaving(object sender, CancelEventArgs e)
        {
            Editor editor = sender as Editor;
            string filename = editor.FileName;
            // A name that starts with NewFileName marks an untitled file from CreateNewFile. Such
            // a file has no real path yet, so the user chooses one before the save goes on.
            if (filename.StartsWith(NewFileName))
            {
                string oldname = editor.ShortFileName;
                filename = SaveAsFilename(oldname, SaveAsFilters);

                // An empty name from the dialog cancels the save. Otherwise the editor takes the
                // new path and the save result decides the Cancel flag.
                if (filename != "")
                { 
                    editor.FileName = filename;
                    e.Cancel = !editor.Save(false);
                    // The first save names the file, as Save As does, so it joins the recent files.
                    if (!e.Cancel) RecentFiles.Add(filename);
                }
                else e.Cancel = true;
            }
        }

        private void OnSaveFileClick(object sender, EventArgs e)
        {
            if (CurrentEditor != null) CurrentEditor.Save(true);
        }

         private void OnSaveAsFileClick(object sender, EventArgs e)
        {
            if (CurrentEditor != null)
            {
                string oldname = CurrentEditor.ShortFileName;
                string newname = SaveAsFilename(oldname, SaveAsFilters);

                // The new name joins the recent files only when SaveAs reports success.
                if (newname != "") if (CurrentEditor.SaveAs(newname)) RecentFiles.Add(newname);
            }
        }

        /// <summary>
        /// SaveAllFiles is called with true here. Compile and download pass false and go on only
        /// when it returns true.
        /// </summary>
        private void OnSaveAllFilesClick(object sender, EventArgs e)
        {
            EditorList.SaveAllFiles(true);
        }

        private void OnCloseFileClick(object sender, EventArgs e)
        {
            EditorTabs.CloseTab();
        }

        private void OnCloseAllFilesClick(object sender, EventArgs e)
        {
            EditorTabs.CloseAllTabs();
        }

        private void OnPrintClick(object sender, EventArgs e)
        {
            if (CurrentEditor != null) CurrentEditor.Print();
        }

        #endregion

        #region EditMenuHandling
        //------------------------------
        // Edit menu handling

        private void OnEditMenuOpening(object sender, EventArgs e)
        {
            if (CurrentEditor != null)
            {
                FindMenuItem.Enabled = true;
                ReplaceMenuItem.Enabled = true;

                FindNextMenuItem.Enabled = true;
                FindPreviousMenuItem.Enabled = true;

                // Each clipboard and undo entry follows the editor's own capability flags.
                CutMenuItem.Enabled  = CurrentEditor.CanCut;
                CopyMenuItem.Enabled = CurrentEditor.CanCopy;
                UndoMenuItem.Enabled = CurrentEditor.CanUndo;
                RedoMenuItem.Enabled = CurrentEditor.CanRedo;
                PasteMenuItem.Enabled = CurrentEditor.CanPaste;
                DeleteMenuItem.Enabled = CurrentEditor.CanDelete;

                // Select All is offered only while nothing is selected.
                SelectAllMenuItem.Enabled = !CurrentEditor.HasSelection;
            }
            else
            {
                FindMenuItem.Enabled = false;
                ReplaceMenuItem.Enabled = false;

                FindNextMenuItem.Enabled = false;
                FindPreviousMenuItem.Enabled = false;
                
                CutMenuItem.Enabled = false;
                CopyMenuItem.Enabled = false;
                UndoMenuItem.Enabled = false;
                RedoMenuItem.Enabled = false;
                PasteMenuItem.Enabled = false;
                DeleteMenuItem.Enabled = false;

                SelectAllMenuItem.Enabled = false;
            }
        }

        private void OnContextMenuOpening(object sender, CancelEventArgs e)
        {
            if (CurrentEditor != null)
            {
                // Chart and source editors use separate context item sets, and only the set for
                // the current editor type is updated. With no editor open, every item keeps its
                // previous state.
                if (CurrentEditor is ChartEditor) 
                {
                    ChartCutContextItem.Enabled = CurrentEditor.CanCut;
                    ChartCopyContextItem.Enabled = CurrentEditor.CanCopy;
                    ChartUndoContextItem.Enabled = CurrentEditor.CanUndo;
                    ChartRedoContextItem.Enabled = CurrentEditor.CanRedo;
                    ChartPasteContextItem.Enabled = CurrentEditor.CanPaste;
                    ChartDeleteContextItem.Enabled = CurrentEditor.CanDelete;
                    ChartSelectAllContextItem.Enabled = !CurrentEditor.HasSelection;
                    // Z-order commands need a selection to act on.
                    ChartSendBackContextItem.Enabled = CurrentEditor.HasSelection;
                    ChartBringToFrontContextItem.Enabled = CurrentEditor.HasSelection;
                }
                else 
                {
                    SourceCutContextItem.Enabled = CurrentEditor.CanCut;
                    SourceCopyContextItem.Enabled = CurrentEditor.CanCopy;
                    SourceUndoContextItem.Enabled = CurrentEditor.CanUndo;
                    SourceRedoContextItem.Enabled = CurrentEditor.CanRedo;
                    SourcePasteContextItem.Enabled = CurrentEditor.CanPaste;
                    SourceDeleteContextItem.Enabled = CurrentEditor.CanDelete;
                    SourceSelectAllContextItem.Enabled = !CurrentEditor.HasSelection;
                    // The three outlining entries share one condition, HasOutlining. Go to
                    // Definition depends on HasInformation.
                    SourceToggleContextItem.Enabled = CurrentEditor.HasOutlining;
                    SourceCollapsContextItem.Enabled = CurrentEditor.HasOutlining;
                    SourceOutliningContextItem.Enabled = CurrentEditor.HasOutlining;
                    SourceGotoDefinitionContextItem.Enabled = CurrentEditor.HasInformation;
                }
            }
        }

        private void OnGotoDefinitionClick(object sender, EventArgs e)
        {
            if (CurrentEditor != null)
            {
                CodeInformation information = CurrentEditor.CodeInformation;
                if (information != null)
                {
                    string symbol = information.GetSymbol(0, 0);
                    if (symbol != null)
                    {
                        // The current editor's lines are parsed afresh on each request. The
                        // symbol's file, line, column and identifier come from the parser.
                        CodeLines codeLines = new CodeLines(CurrentEditor.Lines);
                        CodeParser parser = new CodeParser(CurrentEditor.FileName, codeLines);
                        CodeSymbol info = parser.GetSymbolInformation(symbol);
                        if (info != null)
                        {
                            if (File.Exists(info.Filename))
                            {
                                // After the declaring file is opened, the caret jumps to the
                                // declaration and the identifier's full length is selected.
                                OpenFile(info.Filename);
                                CurrentEditor.GotoLine(info.Line, info.Column);
                                CurrentEditor.SelectLine(info.Line, info.Column, info.Ident.Length);
                            }
                        }
                        else 
                        {
                            // A symbol that the parser cannot resolve produces a warning. A symbol
                            // that resolves to a file that no longer exists is ignored silently.
                            string text = "Can't find declaration of symbol " + symbol + ". Please check if an import directive is missing.";
                            MessageDlg.Show("No symbol information!", text, MessageDlgButtons.OK, MessageDlgIcon.Warning);
                        }
                    }
                }
            }
        }

        private void AddNewTextClick(object sender, EventArgs e)
        {
            // This handler and the insert and z-order handlers below act only on a chart editor.
            // With a code editor or no editor they do nothing.
            if (CurrentEditor != null && CurrentEditor is ChartEditor) (CurrentEditor as ChartEditor).AddNewLabel();
        }

        private void OnAddValueClick(object sender, EventArgs e)
        {
            if (CurrentEditor != null && CurrentEditor is ChartEditor) (CurrentEditor as ChartEditor).AddNewValue();
        }

        private void OnAddShapeClick(object sender, EventArgs e)
        {
            if (CurrentEditor != null && CurrentEditor is ChartEditor) (CurrentEditor as ChartEditor).AddNewShape();
        }

        private void OnAddImageClick(object sender, EventArgs e)
        {
            if (CurrentEditor != null && CurrentEditor is ChartEditor) (CurrentEditor as ChartEditor).AddNewImage();
        }

        private void OnAddButtonClick(object sender, EventArgs e)
        {
            if (CurrentEditor != null && CurrentEditor is ChartEditor) (CurrentEditor as ChartEditor).AddNewButton();
        }

        private void OnBringToFrontClick(object sender, EventArgs e)
        {
            if (CurrentEditor != null && CurrentEditor is ChartEditor) (CurrentEditor as ChartEditor).BringItemsToFront();
        }

        private void OnSendToBackClick(object sender, EventArgs e)
        {
            if (CurrentEditor != null && CurrentEditor is ChartEditor) (CurrentEditor as ChartEditor).SendItemsToBack();
        }

        private void OnUndoClick(object sender, EventArgs e)
        {
            if (CurrentEditor != null) CurrentEditor.Undo();
        }

        private void OnRedoClick(object sender, EventArgs e)
        {
            if (CurrentEditor != null) CurrentEditor.Redo();
        }

        // Clipboard & delete handling
        private void OnCutClick(object sender, EventArgs e)
        {
            if (CurrentEditor != null) CurrentEditor.Cut();
        }

        private void OnCopyClick(object sender, EventArgs e)
        {
            if (CurrentEditor != null) CurrentEditor.Copy();
        }

        private void OnPasteClick(object sender, EventArgs e)
        {
            if (CurrentEditor != null) CurrentEditor.Paste();
        }

        private void OnDeleteClick(object sender, EventArgs e)
        {
            if (CurrentEditor != null) CurrentEditor.Delete();
        }

        private void OnSelectAllClick(object sender, EventArgs e)
        {
            if (CurrentEditor != null) CurrentEditor.SelectAll();
        }
        #endregion

        #region FindMenuHandling
        //------------------------------
        // Find menu handling
        
        private void OnFindClick(object sender, EventArgs e)
        {
            // Position Findmess at the top right corner of the current editor
            Point pos = EditorPanel.PointToScreen(new Point(EditorPanel.Left + EditorPanel.Width, EditorPanel.Top));
            using FindDialog findDlg = new FindDialog(FindDialog.Mode.Find, Find, false);
            if (CurrentEditor != null)
            {
                // The current selection prefills the search text. The dialog's right edge sits 30
                // pixels left of the editor panel's top-right screen point and 20 pixels above it.
                // For that point at (1200,100) and a 400-pixel dialog, the dialog goes to
                // (770,80).
                findDlg.SearchText = CurrentEditor.Selection;
                findDlg.Location = new Point(pos.X - findDlg.Width - 30, pos.Y - 20);
                if (findDlg.ShowDialog(this) == DialogResult.OK)
                {
                    // Searching from the cursor continues forward from the caret. Otherwise the
                    // search restarts at the beginning of the document.
                    Search options = findDlg.SearchFromCursor ? Search.Forward : Search.Begin;
                    Find.TextInEditor (CurrentEditor, options);
                }
            }
        }

        private void OnFindNextClick(object sender, EventArgs e)
        {
            if (CurrentEditor != null) Find.TextInEditor(CurrentEditor, Search.Forward);
        }

        private void OnFindPrevClick(object sender, EventArgs e)
        {
            if (CurrentEditor != null) Find.TextInEditor(CurrentEditor, Search.Backwards);
        }

        private void OnFindAllClick(object sender, EventArgs e)
        {
            // Position Findmess at the top right corner of the current editor
            Point pos = EditorPanel.PointToScreen(new Point(EditorPanel.Left + EditorPanel.Width, EditorPanel.Top));
            using FindDialog findDlg = new FindDialog(FindDialog.Mode.FindAll, Find, ProjectView.ProjectFolder != "");
            int lines = 0;
            findDlg.SearchText = CurrentEditor != null ? CurrentEditor.Selection : "";
            findDlg.Location = new Point(pos.X - findDlg.Width - 30, pos.Y - 20);
            if (findDlg.ShowDialog(this) == DialogResult.OK)
            {
                // The output pane is shown before any results are added. The first result line is
                // the dialog's option summary.
                ShowOutputWindow(true);
                SetOutputTab(FindTab);
                FindResults.Items.Clear();
                FindResults.Items.Add(findDlg.FindOptions);

                if (findDlg.SearchOpenFiles)
                {
                    // Matching lines are counted across every open editor, or only the current
                    // editor when open files are not included. Each TextInLines call adds its
                    // matches to the list and returns how many there were.
                    foreach (Editor editor in EditorList)
                    {
                        lines += Find.TextInLines(FindResults.Items, editor.Lines, editor.FileName);
                    }
                }
                else if (CurrentEditor != null) lines += Find.TextInLines(FindResults.Items, CurrentEditor.Lines, CurrentEditor.FileName);

                // Project folder matches come after the editor matches, headed by a line that says
                // whether subfolders were included. The total count closes the list.
                if (findDlg.SearchProjectDirectory)
                {
                    if (!findDlg.IncludeSubFolders) FindResults.Items.Add("in project directory...");
                    else FindResults.Items.Add("in project directory and subfolders...");

                    lines += Find.TextInFiles(FindResults.Items, ProjectView.ProjectFolder);
                }
                FindResults.Items.Add("matching lines: " + lines.ToString());
            }
        }

        private void OnFindResultClick(object sender, FilePosEventArgs e)
        {
            if (File.Exists(e.Filename))
            {
                OpenFile(e.Filename);
                // The caret goes to column 0 of the result's line, and a forward search from there
                // selects the match on that line.
                CurrentEditor.GotoLine (e.Line, 0);
                Find.TextInEditor(CurrentEditor, Search.Forward);
                UpdateStatusbar(Status.Editor);
            }
        }



        private void OnReplaceClick(object sender, EventArgs e)
        {
            // Position Findmess at the top right corner of the current editor
            Point pos = EditorPanel.PointToScreen(new Point(EditorPanel.Left + EditorPanel.Width, EditorPanel.Top));
            Editor editor = CurrentEditor;
            if (editor != null)
            {
                using FindDialog findDlg = new FindDialog(FindDialog.Mode.Replace, Find, false);
                findDlg.Location = new Point(pos.X - findDlg.Width - 30, pos.Y - 20);
                findDlg.SearchText = editor.Selection;
                if (findDlg.ShowDialog(this) == DialogResult.OK)
                {
                    // The mode carries the user's answer across loop passes. Yes replaces this
                    // match. No skips it and searches on. Cancel stops. Ignore replaces every
                    // remaining match without asking again.
                    DialogResult mode = DialogResult.None;
                    Search options = findDlg.SearchFromCursor ? Search.Forward : Search.Begin;

                    // Ask before each replacement - create yes/no dialog box.
                    using MessageDlg ask = new MessageDlg("Replace this occurence?",
                          "Select Ignore to replace and skip this question for all subsequent occurences.", MessageDlgButtons.IgnoreYesNoCancel , MessageDlgIcon.Question);
                        // The confirmation dialog is created once before the loop and placed with
                        // the same offset as the find dialog, so it does not cover the editor
                        // text.
                        ask.Location = new Point( pos.X - ask.Width - 30, pos.Y - 20);
                        ask.StartPosition = FormStartPosition.Manual;
                   
                   // After the first hit the search always continues forward from the caret, so
                   // the replacement text is not searched again. Example: three matches answered
                   // Yes, No, Ignore. The first is replaced, the second is kept, the third and all
                   // later ones are replaced, and the loop ends when no further match is found.
                   while (Find.TextInEditor (editor, options))
                    {
                        if (mode != DialogResult.Ignore)
                        {
                            mode = ask.ShowDialog(this);
                            if (mode == DialogResult.Cancel) break;
                            else if (mode == DialogResult.No) { options = Search.Forward; continue; }
                        }
                        editor.Selection = findDlg.ReplaceText;
                        options = Search.Forward;
                    }
                }
            }
        }

        #endregion

        #region SourceMenuHandling
        // Source menu handling

        private void OnCollapsOutliningClick(object sender, EventArgs e)
        {
            if (CurrentEditor != null) CurrentEditor.CollapsOutlining();
        }

        private void OnToggleOutliningClick(object sender, EventArgs e)
        {
            if (CurrentEditor != null) CurrentEditor.ToggleAllOutlining();
        }

        #endregion

        #region ProjectMenuHandling
        //-------------------------
        // Project menu handling

        private void OnProjectMenuOpening(object sender, EventArgs e)
        {
            // Compiling needs an open editor or a selected project.
            bool canCompile = (CurrentEditor != null) || ProjectView.ProjectFileName != "";

            CompileMenuItem.Enabled = canCompile;
        }

        private void Compile(string filename)
        {
            // A non-null BuildProcess means a build is still running, so a second request is
            // ignored.
            if (BuildProcess == null)
            {
                string ext = Path.GetExtension(filename);
                // The editor list's auto-reload setting is stored, switched off for the build and
                // restored to its stored value afterwards.
                bool reload = EditorList.AutoReload;

                BuildProcess = new BuildProcess(BuildOutput);
                EditorList.AutoReload = false;
                BuildOutput.ClearAll();

                // Compiler options come from the environment settings and the target device and
                // are added only for .bas sources. Other file types compile with the default
                // BuildOptions.
                if (ext.ToLower() == ".bas")
                {
                    if (EnvironmentOptions.ModulesFolder != "") BuildProcess.BuildOptions += " -modules=\"" + EnvironmentOptions.ModulesFolder + "\"";
                    if (Controller.DeviceName != "") BuildProcess.BuildOptions += " -target=" + Controller.DeviceName;
                    if (EnvironmentOptions.WriteListfile) BuildProcess.BuildOptions += " -list=1";
                    if (EnvironmentOptions.WriteHexfile) BuildProcess.BuildOptions += " -hex=1";
                    if (EnvironmentOptions.EnableDebug)  BuildProcess.BuildOptions += " -debug=1";
                    if (EnvironmentOptions.SymbolInfo)   BuildProcess.BuildOptions += " -symbols=1";

                }

                BuildProcess.Compile(filename);
                EditorList.AutoReload = reload;
                BuildProcess = null;
            }
        }

        private void OnCompileClick(object sender, EventArgs e)
        {
            // Compilation starts only when SaveAllFiles reports success. The selected project
            // takes precedence over the current editor's file. SelectError then points the build
            // output at the first error.
            if (EditorList.SaveAllFiles(false))
            {
                SetOutputTab(BuildTab);
                ShowOutputWindow(true);

                if (ProjectView.ProjectFileName != "") Compile(ProjectView.ProjectFileName);
                else if (CurrentEditor != null) Compile(CurrentEditor.FileName);

                BuildOutput.SelectError();
            }
        }

        private void OnDownloadClick(object sender, EventArgs e)
        {
            // Open dialog box and ask for port and download file.
            using DownloadDialog dlDlg = new DownloadDialog(Controller, ProjectView.PathName);
            if (EditorList.SaveAllFiles(false))
            {
                string filename = null;
                if (ProjectView.ProjectFileName != "") filename = ProjectView.ProjectFileName;
                else if (CurrentEditor != null) filename = CurrentEditor.FileName;

                if (filename != null)
                {
                    string ext = Path.GetExtension(filename);
                    // Sources are compiled before download. If SelectError finds an error, the
                    // build output is shown and the download is abandoned.
                    if (ext.ToLower() == ".bas" || ext.ToLower() == ".vis")
                    {
                        Compile(filename);
                        if (BuildOutput.SelectError())
                        {
                            SetOutputTab(this.BuildTab);
                            ShowOutputWindow(true);

                            // Invalidate and show Errors
                            return;
                        }
                    }

                    dlDlg.Caption = "Download " + Path.GetFileNameWithoutExtension(filename);
                    // The file offered for download is the compiled output next to the source. A
                    // chart "panel.vis" offers "panel.vpg", and a code file "main.bas" offers
                    // "main.cod". Any other extension is offered unchanged.
                    if (ext.ToLower() == ".vis") dlDlg.Filename = Path.ChangeExtension(filename, ".vpg");
                    else if (ext.ToLower() == ".bas") dlDlg.Filename = Path.ChangeExtension(filename, ".cod");
                    else dlDlg.Filename = filename;
                }
            }
            else return;

            // The setup output is inactive while the modal download dialog is open and is
            // reactivated after it closes, whatever the result.
            SetupOutput.Active = false;

            if (dlDlg.ShowDialog(this) == DialogResult.OK)
            {
                // Edit mode - activate the trace window
                if (Controller.IsConnected)
                {
                    ShowOutputWindow(true);
                    // After a download with the controller connected, the output pane switches to
                    // the trace tab, unless the setup, debug or scope tab is already showing.
                    if (CurrentOutputTab != SetupTab && CurrentOutputTab != DebugTab && CurrentOutputTab != ScopeTab ) SetOutputTab(TraceTab);
                }
                DebugOutput.Clear();
            }

            SetupOutput.Active = true;
        }

        private void OnOutputMessageClick(object sender, FilePosEventArgs e)
        {
            if (File.Exists(e.Filename))
            {
                OpenFile(e.Filename);
                // Unlike a find result, an output message carries a column, so the caret goes
                // straight to that line and position.
                CurrentEditor.GotoLine(e.Line, e.Pos);
            }
        }
        #endregion
    }
}
