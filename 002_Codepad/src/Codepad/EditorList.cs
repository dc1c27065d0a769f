/*
 * Keeps the open editors as a list and applies shared display settings to all of them. Each
 * property setter stores its value and copies it into every editor currently in the list. A
 * Windows Forms timer, off until AutoReload is set, checks each editor's file on disk and reloads
 * changed files, asking first in Ask mode. The session is saved to and restored from a registry
 * section. The file list goes into a Files subsection and the active file into CurrentFile, and
 * restoring raises OpenFile for each path and then for the active one.
 */
using System;
using System.IO;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;

namespace Codepad
	{
    /// <summary>
    /// Carries the path of a file to open when OpenFile is raised.
    /// </summary>
    public class OpenEventArgs: EventArgs
		{
        public String Filename;
        public OpenEventArgs(String filename)
			{
            Filename = filename;
			}
		}

	class EditorList : List<Editor>
		{
        /// <summary>
        /// These defaults reach an editor only when the matching property setter runs.
        /// </summary>
        Font   EditorFont      = new Font("Courier New", 10);
		  Color  Background      = SystemColors.Window;
		  Int32  TabIndents      = 4;
		  Boolean ShowTabsSpaces  = false;
		  Boolean ShowCursorLine  = false;
		  Boolean ShowEndOfLine   = false;

 		 public AutoReloadMode AutoReloadMode = AutoReloadMode.Ask;
		  Timer             AutoReloadTimer = null;
		  public Editor      ActiveEditor    = null;
		  public OpenEventHandler OpenFile  = null;
         
        public EditorList()
			{
				// The timer ticks every 500 ms but starts disabled, so polling begins only when
				// AutoReload is set to true.
				AutoReloadTimer = new Timer();
				AutoReloadTimer.Tick += OnReloadAllFiles;
				AutoReloadTimer.Interval = 500;
				AutoReloadTimer.Enabled = false;
			}

		public Editor Find(String filename) 
			{
			// The comparison ignores case, so "A.cs" and "a.cs" match; the first match is
			// returned, and null means the file is not open.
			String s = filename.ToLower();
				foreach(Editor Ed in this)
				if(Ed.FileName.ToLower() == s) 
					return Ed;
				return null;
			}
		public Boolean SaveAllFiles(Boolean force = false)
			{
				// Stops at the first editor whose Save returns false, so the editors after it are
				// left unsaved.
				foreach(Editor Ed in this)
					if(Ed.Save(force) == false) return false;
				return true;
			}		

		public void OnReloadAllFiles(Object sender, EventArgs e)
			{
				// Pausing the timer keeps further ticks from arriving while the modal question is
				// open; the timer is re-enabled once every editor has been checked.
				AutoReloadTimer.Enabled = false;
				if(AutoReloadMode != AutoReloadMode.None) foreach(Editor Ed in this)
					{
						TimeSpan delta = File.GetLastWriteTime(Ed.FileName) - Ed.LoadTime;
						// Only unmodified editors whose file is at least one second newer than
						// their load time count, so a write 0.5 s after loading is ignored.
						if(Ed.IsModified == false && delta.TotalSeconds >= 1)
						{
							if(AutoReloadMode == AutoReloadMode.Ask)
								{
									String s = "File \"" + Ed.ShortFileName + "\" has been modified outside the editor. Do You want to reload the file?";
									if(MessageDlg.Show("Reload file?", s, MessageDlgButtons.YesNo, MessageDlgIcon.Question) == DialogResult.Yes) 
										Ed.ReloadFile();
									else
										Ed.UpdateFileTime();
								}
							else
							Ed.ReloadFile();
						}
					}
				AutoReloadTimer.Enabled = true;
			}

		public void SaveToRegistry(String name)
			{
			RegSection Sec = new RegSection(name, false);
			String s = "";
				SaveFilesToRegistry(name + "\\Files");
				if(ActiveEditor != null) s = ActiveEditor.FileName;
				Sec.SetString("CurrentFile", s);
				Sec.Close();
			}

		private void SaveFilesToRegistry(String name)
			{
			RegSection Sec = new RegSection(name, true);
			String[] fl = new String[Count];
				
				for(int i = 0; i < Count; i++)
					fl[i] = this[i].FileName;

				Sec.SetStringList("Open", fl);
				Sec.Close();
			}

		public void LoadFromRegistry(String name)
			{
			RegSection Sec = new RegSection(name, false);
			// An empty string is passed on when no active file was saved.
			String activeFile = Sec.GetString("CurrentFile", "");

				// Every saved file is opened before the active file is raised, so the active file
				// is opened last.
				LoadFilesFromRegistry(name + "\\Files");
				OpenFile(this, new OpenEventArgs(activeFile));
				Sec.Close();
			}

		private void LoadFilesFromRegistry(String name)
			{
			RegSection Sec = new RegSection(name, false);
			String[] fl = Sec.GetStringList("Open");

				if(OpenFile != null) foreach(String fn in fl)
						OpenFile(this, new OpenEventArgs(fn));

				Sec.Close();
			}

		public Boolean AutoReload 
			{
				get { return AutoReloadTimer.Enabled; }
				set	{ AutoReloadTimer.Enabled = value; }
			}
 		public Color BackColor 
			{ 
				get { return Background; }
				set 
					{	
            Background = value;
						// Only editors already in the list get the new colour, and the other
						// setters behave the same way.
						foreach(Editor ed in this) 
							ed.BackColor = Background;
					}
			}

 		public Font Font 
			{ 
				get { return EditorFont; }
				 set 
					{	
            EditorFont = value;
						foreach(Editor ed in this) 
							ed.Font = EditorFont;
					}
			}

 		public Int32 TabIndent 
			{ 
				get { return TabIndents; }
				 set 
					{	
            TabIndents = value;
						foreach(Editor ed in this) 
							ed.TabIndent = TabIndents;
					}
			}
 		public Boolean TabsAndSpaces 
			{ 
				get { return ShowTabsSpaces; }
				set
					{	
						ShowTabsSpaces = value;
						// One setting drives both the tab markers and the space markers.
						foreach(Editor ed in this) 
							{
								ed.ShowTabs = ShowTabsSpaces;
								ed.ShowSpaces = ShowTabsSpaces;
							}
					}
			}
 		public Boolean EndOfLineMarkers 
			{ 
				get { return ShowEndOfLine; }
				set
					{	
						ShowEndOfLine = value;
						foreach(Editor ed in this) 
							ed.ShowEOLMarkers = ShowEndOfLine;
					}
			}
 		public Boolean HighlightCursorLine 
			{ 
				get { return ShowCursorLine; }
				set
					{
						ShowCursorLine = value;
						foreach(Editor ed in this) 
							ed.ShowCursorLine = ShowCursorLine;
					}
			}
		}		
	}
