/*
 * Builds a set of display pages and their images into one package. Build loads the root page, then
 * LoadResources walks its items depth first: each button's Show target is loaded as a further
 * page, each image item's file is loaded as an image, and both references are rewritten to the
 * names used inside the package. The Pages and Images lists hold each file once and are what
 * Packaging later writes, so Build must run before Packaging. Progress and problems go out through
 * BuildEvent, and each reported problem raises Errors.
 */
using System;
using System.IO;
using System.Drawing;
using System.Collections.Generic;

namespace VisuBuilder
{
    /// <summary>
    /// Carries one ready-formatted message line. Filename and Index are set only for errors tied to
    /// an item, and stay empty and 0 otherwise.
    /// </summary>
    public class BuildEventArgs : EventArgs
    {
        public readonly string MessageLine;
        public readonly string Filename;
        public readonly int Index;

        public BuildEventArgs(string message, string filename = "", int index = 0)
        {
            MessageLine = message;
            Filename = filename;
            Index = index;
        }
    }

    public class Builder
    {
        private readonly List<ImageFile>
            Images = new List<ImageFile>();

        private readonly List<PageFile>
            Pages = new List<PageFile>();

        /// <summary>
        /// Counts calls to BuildError. Nothing in this class resets it, so a second Build on the
        /// same object still sees earlier errors.
        /// </summary>
        public int Errors = 0;
        public event BuildEventHandler BuildEvent;

        public Builder() {}

        /// <summary>
        /// Indents the message by two spaces and raises BuildEvent. Informational lines leave
        /// Errors unchanged.
        /// </summary>
        void BuildInfo(string message)
        {
            string information = "  " + message;

            if (this.BuildEvent != null)
            {
                this.BuildEvent(this, new BuildEventArgs(information));
            }
        }

        /// <summary>
        /// With a filename the line reads like "  main.vis(3): Image 'x.png' not found.", where 3
        /// is the item's position in that page. The count rises even when nobody listens to
        /// BuildEvent.
        /// </summary>
        void BuildError(string message, string filename = "", int index = 0)
        {
            string information = "  ";
           if (filename != "")
            {
                information += filename + "(" + index.ToString() + "): " + message;
            }
            else
            {
                information += message;
            }

            if (this.BuildEvent != null)
            {
                this.BuildEvent(this, new BuildEventArgs(information, filename, index));
            }

            Errors++;
        }

        /// <summary>
        /// Linear search that ignores case, so a request for "C:\A\Menu.vis" matches a stored
        /// "c:\a\menu.vis". Returns null when the page was never loaded.
        /// </summary>
        PageFile FindPage(string filename)
        {
            foreach (PageFile page in Pages)
            {
                if (String.Equals(page.FileName, filename,
                                  StringComparison.CurrentCultureIgnoreCase))
                {
                    return page;
                }
            }
            return null;
        }

        /// <summary>
        /// A missing file returns null with no message, since LoadResources reports that case
        /// itself. Only a file that exists but fails to parse counts as an error here.
        /// </summary>
        PageFile LoadPage(string filename)
        {
            if (File.Exists(filename))
            {
                PageFile page = new PageFile();
                if (page.LoadFromFile(filename))
                {
                    this.BuildInfo(page.FileName);
                    Pages.Add(page);

                    return page;
                }
                else
                {
                    this.BuildError("Failed to read page from file", filename);
                }
            }
            return null;
        }

        ImageFile FindImage(string filename)
        {
             foreach (ImageFile image in Images)
            {
                if (String.Equals(image.FileName, filename,
                                  StringComparison.CurrentCultureIgnoreCase))
                {
                    return image;
                }
            }
            return null;
        }

        /// <summary>
        /// Follows LoadPage for images, but a file that exists and still fails to load also returns
        /// null with no message.
        /// </summary>
        ImageFile LoadImage(string filename)
        {
            if (File.Exists(filename))
            {
                ImageFile image = new ImageFile();
                if (image.LoadFromFile(filename))
                {
                    this.BuildInfo(image.FileName);
                    Images.Add(image);

                    return image;
                }
            }
            return null;
        }

        /// <summary>
        /// LoadPage adds a page to Pages before this recursion follows that page's buttons. A page
        /// reached again, even through a loop of links, is therefore found by FindPage and not
        /// loaded twice. The index counts every item, not just buttons and images, so error
        /// positions match the item order in the page.
        /// </summary>
        void LoadResources(PageFile page)
        {
            if (page != null)
            {
                PageItems items = page.PageItems;
                string path = page.PathName;
                string file = page.FileName;
                int index = 0;

                //
                // Load resource files
                //
                foreach (PageItem item in items)
                {
                    if (item is PageButtonItem)
                    {
                        PageButtonItem button = item as PageButtonItem;

                        if (button.ButtonProperties.Show != "")
                        {
                            string filename = button.ButtonProperties.Show;
                            string pathname = Path.Combine(path, filename);
                            string resource = null;

                            // A Show value without an extension gets ".vis", e.g. "settings"
                            // becomes "settings.vis" in the page's folder.
                            if (!Path.HasExtension(pathname))
                            {
                                pathname += ".vis";     // default file extension
                            }

                            // The lookup still continues after this error; LoadPage then returns
                            // null and the button keeps its original Show text.
                            if (!File.Exists(pathname))
                            {
                                BuildError("Page '" + pathname + "' not found.",
                                           file, index);
                            }

                            PageFile existingpage = FindPage(pathname);

                            if (existingpage == null)
                            {
                                PageFile newpage = LoadPage(pathname);
                                if (newpage != null)
                                {
                                    resource = newpage.ResourceName;
                                    // The button now names the package entry, e.g. "page2.vis",
                                    // instead of the source file.
                                    button.ButtonProperties.Show = resource;

                                    LoadResources(newpage);
                                }
                            }
                            else
                            {
                                resource = existingpage.ResourceName;
                                button.ButtonProperties.Show = resource;
                            }

                        }
                    }
                    else if (item is PageImageItem)
                    {
                        PageImageItem image = item as PageImageItem;

                        if (image.ImageProperties.Image != "")
                        {
                            string filename = image.ImageProperties.Image;
                            string pathname = Path.Combine(path, filename);
                            string resource = null;

                            if (!File.Exists(pathname))
                            {
                                BuildError("Image '" + pathname + "' not found.", file, index);
                            }

                            // An image used by several items is loaded once, and all of those
                            // items get the same "imageN.png" name.
                            ImageFile existingimage = FindImage(pathname);
                            
                            if (existingimage == null)
                            {
                                ImageFile newimage = LoadImage(pathname);
                                if (newimage != null)
                                {
                                    resource = newimage.ResourceName;
                                    image.ImageProperties.Image = resource;
                                }
                            }
                            else
                            {
                                resource = existingimage.ResourceName;
                                image.ImageProperties.Image = resource;
                            }
                        }
                    }
                    index++;
                }
            }
        }

        /// <summary>
        /// True only when no error was recorded while loading.
        /// </summary>
        public bool Build(string filename)
        {
            PageFile page = LoadPage(filename);

            if (page != null)
            {
                LoadResources(page);
            }

            return (Errors == 0);
        }

        /// <summary>
        /// Writes every collected page, then every collected image, and returns ClosePackage's
        /// result. If the package file cannot be opened, an error is counted and the method returns
        /// false.
        /// </summary>
        public bool Packaging(string filename)
        {
            ZipPackage package = new ZipPackage("");        // new package

            if (package.OpenPackage(filename))
            {
                this.BuildInfo(filename);

                //
                // Pack pages and resources
                //
                foreach (PageFile page in Pages)
                {
                    package.AddVisuPage(page);
                }

                foreach (ImageFile image in Images)
                {
                    package.AddResource(image);
                }

                return package.ClosePackage();
            }
            else this.BuildError("Can't create package file '" + filename + "'");

            return false;
        }
    }
}
