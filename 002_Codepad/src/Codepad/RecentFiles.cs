/*
 * Keeps a capped, most-recent-first list of strings. Through RegSection it saves the list to, or
 * loads it from, a registry section as numbered values.
 */
using System.Collections.Generic;
using Microsoft.Win32;
using System.Windows.Forms;

namespace Codepad
{
	public class RecentStrings: List<string>
	{
		public RecentStrings( int max = 10)
		{
			RegEntry = "Recent";
			MaxLength = max;
		}

		/// <summary>
		/// This Add hides List.Add, so calls through a List&lt;string&gt; reference skip these
		/// rules. Empty strings are ignored and an existing copy moves to the front. With 10 of 10
		/// stored, a new string drops index 9 and enters at 0.
		/// </summary>
		public void Add( string str)
		{
			if (str != "")
			{
				int index = IndexOf( str);
				if (index >= 0) RemoveAt( index);
				if (Count >= MaxLength) RemoveAt( MaxLength-1);
				Insert( 0, str);
			}
		}

		public void Append( string str)
		{
			// Adds at the end without removing duplicates or applying the cap, so loading keeps
			// the saved order.
			base.Add( str);
		}

		public void LoadFromRegistry( string name)
		{
			var reg = new RegSection( name);
			foreach (var str in reg.GetStringList( RegEntry))
			{
				Append( str);
			}
			reg.Close();
		}

		public void SaveToRegistry( string name)
		{
			var reg = new RegSection( name);
			var stringlist = new string[Count];
			for (int i = 0; i < Count; i++) stringlist[i] = this[i];
			reg.SetStringList( RegEntry, stringlist);
			reg.Close();
		}

		protected int MaxLength;
		protected string RegEntry;
	}

	public class RecentFiles: RecentStrings
	{
		/// <summary>
		/// MaxLength is set again after the base constructor, so max still takes effect. Entries
		/// are stored as RecentFile0, RecentFile1 and so on.
		/// </summary>
		public RecentFiles(int max = 10): base( 10)
		{
			RegEntry = "RecentFile";
			MaxLength = max;
		}
	}
}
