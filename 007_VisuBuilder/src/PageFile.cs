/*
 * Holds one page file. VisuFile keeps a number and an exact file name shared with images, and
 * PageFile parses and writes the page text. LoadFromFile reads the text and ReadFromString strips
 * whitespace outside quotes. ReadProperty then cuts out the page-settings block and the Objects
 * list and hands them to PageInfo and PageItems. Each page takes its number from a static counter
 * at construction, and that number gives its package name "pageN.vis".
 */
using System;
using System.IO;
using System.Text;
using System.Collections.Generic;

namespace VisuBuilder
{
    class VisuFile
    {
        int FileID {get; set;}
        string Filename {get; set;} = "";
        string Pagename {get; set;} = "";

        public VisuFile(int id = 0)
        {
            FileID = id;
        }

        /// <summary>
        /// Rebuilds an existing path with the casing stored on disk by recursing up to the root,
        /// which is upper-cased. For example, "c:\data\menu.vis" may become "C:\Data\Menu.vis". A
        /// path that does not exist comes back unchanged.
        /// </summary>
        string GetExactFilename(string filename)
        {
            if (File.Exists(filename) || Directory.Exists(filename))
            {
                DirectoryInfo directory = new DirectoryInfo(filename);
                DirectoryInfo parent = directory.Parent;

                if (parent != null)
                {
                    FileSystemInfo[] matching = parent.GetFileSystemInfos(directory.Name);
                    return Path.Combine(GetExactFilename(parent.FullName), matching[0].Name);
                }
                else
                {
                    return directory.Name.ToUpper();
                }
            }

            return filename;
        }

        /// <summary>
        /// Drops the folder and extension and upper-cases the first letter, e.g. "main.vis" gives
        /// "Main".
        /// </summary>
        string GetShortFilename(string filename)
        {
            string basename = Path.GetFileNameWithoutExtension(filename);

            if (basename != "")
            {
                basename = Char.ToUpper(basename[0]) + basename.Remove(0, 1);
            }
            return basename;
        }

        public string PageName
        {
            get
            {
                return Pagename;
            }
            set
            {
                Pagename = GetShortFilename(value);
            }
        }

        public string FileName
        {
            get
            {
                return Filename;
            }
            set
            {
                Filename = GetExactFilename(value);
            }
        }

        public string FileNum
        {
            get
            {
                return FileID.ToString();
            }
        }
    }

    class PageFile : VisuFile
    {
        static int ResourceID = 0;
        public PageInfo PageInfo = new PageInfo();
        public PageItems PageItems = new PageItems();

        /// <summary>
        /// The number is taken even when loading fails, so page numbers can skip values.
        /// </summary>
        public PageFile(string filename = null) : base(ResourceID++)
        {
            if (filename != null)
                LoadFromFile(filename);
        }

        public string PathName
        {
            get
            {
                return Path.GetDirectoryName(FileName);
            }
        }

        public string ResourceName
        {
            get
            {
                return "page" + FileNum + ".vis";
            }
        }

        public string WriteToString()
        {
            return "FrontendVisuPage{\r\n" +
                   "Schema:\"V1.0\";\r\n" +
                      PageInfo.WriteToString(PageName) +
                      PageItems.WriteToString() + 
                   "}\r\n";
        }

        /// <summary>
        /// Finds the first occurrence of name and uses the character right after it to pick the
        /// closing delimiter: ':' ends at ';', '{' at '}' and '[' at ']'. Delimiters inside quotes
        /// are skipped. The returned text includes the name and the closing delimiter. Any other
        /// following character gives an empty string, and a missing name gives null.
        /// </summary>
        string ReadProperty(string content, string name)
        {
            int PropertyEnds(char delimit, int strpos)
            {
                bool isquoted = false;
                while (strpos < content.Length)
                {
                    char c = content[strpos++];
                    if (c == '"') isquoted = !isquoted;
                    if (c == delimit && !isquoted) break;
                }
                return strpos;
            }

            int start = content.IndexOf(name);
            if (start >= 0 && (start + name.Length) < content.Length)
            {
                char delimit = content[start + name.Length];
                int end = start;

                switch (delimit)
                {
                    case ':':
                        end = PropertyEnds(';', start);
                        break;
                    case '{':
                        end = PropertyEnds('}', start);
                        break;
                    case '[':
                        end = PropertyEnds(']', start);
                        break;
                }
 
                return content.Substring(start, end - start);
            }
            return null;
        }

        public bool ReadFromString(string page)
        {
            // A quote toggles the quoted state only when it is kept. Spaces in Text:"Hello World";
            // therefore survive while all other whitespace goes, which leaves keys like Objects[
            // contiguous for the searches below.
            string RemoveWhitespaces(string text)
            {
                // Skip whitespaces outside of quotes
                StringBuilder sb = new StringBuilder(text.Length);
                bool isquoted = false;

                foreach (char c in text)
                {
                    if (!Char.IsWhiteSpace(c))
                    {
                        sb.Append(c);
                        if (c == '"') isquoted = !isquoted;
                    }
                    else
                    {
                        if (isquoted) sb.Append(c);
                    }
                }

                return sb.ToString();
            }
            // Remove line feeds
            string frontend = RemoveWhitespaces(page);

            if (frontend.StartsWith("FrontendVisuPage"))
            {
                // "VisuPage" first matches inside the FrontendVisuPage header, which is followed
                // by '{'. Info therefore runs to the first unquoted '}' and holds the page
                // settings written before Objects. PageInfo takes the first match of each key, so
                // it finds those page values before any item's.
                string info = ReadProperty(frontend, "VisuPage");
                string items = ReadProperty(frontend, "Objects");

                if (info != null)
                    PageInfo.ReadFromString(info);

                if (items != null)
                    PageItems.ReadFromString(items);

               return true;
            }

            return false;
        }

        /// <summary>
        /// Any exception while reading or parsing makes the result false. FileName and PageName are
        /// set only after parsing succeeds.
        /// </summary>
        public bool LoadFromFile(string filename)
        {
            if (File.Exists(filename))
            {
                try
                {
                    string basename = System.IO.Path.GetFileName(filename);
                    string content = File.ReadAllText(filename);

                    if (ReadFromString(content))
                    {
                        FileName = filename;
                        PageName = basename;

                        return true;
                    }
                }
                catch (Exception) {}
            }
            return false;
        }
    }
}
