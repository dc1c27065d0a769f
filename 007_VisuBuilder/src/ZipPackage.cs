/*
 * Writes a zip package to disk. OpenPackage creates or truncates the file and wraps it in an
 * updatable archive. AddVisuPage and AddResource then append entries, and ClosePackage must run
 * last so the archive is written out. Until a package is open, each add returns false.
 */
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.IO.Compression;

namespace VisuBuilder
{
    class ZipPackage
    {
        private ZipArchive PackageArchive { get; set; }
        private FileStream PackageFile { get; set; }

        /// <summary>
        /// An empty name leaves the package unopened, so OpenPackage must be called before any
        /// entries are added.
        /// </summary>
        public ZipPackage(string filename = "")
        {
            if (filename != "") {
                OpenPackage(filename);
            }
        }

        public bool OpenPackage(string filename)
        {
            // FileMode.Create overwrites any existing file with this name, so its earlier contents
            // are lost.
            PackageFile = new FileStream(filename, FileMode.Create);
            if (PackageFile != null)
            {
                PackageArchive = new ZipArchive(PackageFile, ZipArchiveMode.Update);
                return true;
            }
            return false;
        }

        public bool AddVisuPage(PageFile page)
        {
            if (PackageArchive != null)
            {
                // Stores the page's text as an entry named by its ResourceName. Disposing the
                // writer closes the entry stream.
                using (var entry = new StreamWriter(PackageArchive.CreateEntry(page.ResourceName, CompressionLevel.Optimal).Open())) {
                    entry.Write(page.WriteToString());
                    entry.Flush();
                }
                return true;
            }
            return false;
        }

        public bool AddResource(ImageFile resource)
        {
            if (PackageArchive != null)
            {
                // The entry is always stored as PNG, whatever the source extension; for example,
                // logo.bmp becomes logo.png.
                string name = Path.ChangeExtension(resource.ResourceName, ".png");
                using (var entry = new BinaryWriter(PackageArchive.CreateEntry(name, CompressionLevel.Optimal).Open()))
                {
                    using Bitmap bitmap = new Bitmap(resource.ImageData);
                    using (var image = new MemoryStream())
                    {
                        // Re-encodes the image to PNG in memory so the entry receives the finished
                        // byte array in one write.
                        bitmap.Save(image, ImageFormat.Png);
                        entry.Write(image.ToArray());
                        entry.Flush();
                    }
                }
                return true;
            }
            return false;
        }

        public bool ClosePackage()
        {
            if (PackageArchive != null) {
                // Disposing the archive writes its pending entries to the file, so this must
                // happen before the file is closed.
                PackageArchive.Dispose();
            }
            if (PackageFile != null) {
                PackageFile.Close();
                PackageFile.Dispose();
            }
            return true;
        }
    }
}
