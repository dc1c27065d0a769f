/*
 * Builds packages with VisuBuilder.Builder from pages written into a fresh temporary folder, then
 * opens each .vpg as a zip to check what it holds. Folder, Page and Read are shared helpers: one
 * makes the folder, one wraps object text into a whole page, and one reads an entry back as text.
 * The tests check that images are renamed consistently, that text reaches the package as written,
 * and that a link to a file that isn't a page fails the build.
 */
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.IO.Compression;
using System.Linq;
using Microsoft.VisualStudio.TestTools.UnitTesting;

namespace UnitTests
{
    [TestClass]
    public class VisuBuilderTests
    {
        /// <summary>
        /// A random name under the temp path keeps each test's pages and package apart from other
        /// tests.
        /// </summary>
        private static string Folder()
        {
            string folder = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());
            Directory.CreateDirectory(folder);
            return folder;
        }

        /// <summary>
        /// The objects text must end its own line, since the closing "]" is appended directly after
        /// it.
        /// </summary>
        private static string Page(string objects)
        {
            return "FrontendVisuPage{\r\nSchema:\"V1.0\";\r\nObjects[\r\n" + objects + "]\r\n}\r\n";
        }

        /// <summary>
        /// The entry must exist; GetEntry gives null for an unknown name, and Open on it then
        /// throws.
        /// </summary>
        private static string Read(ZipArchive zip, string name)
        {
            using (var reader = new StreamReader(zip.GetEntry(name).Open()))
                return reader.ReadToEnd();
        }

        [TestMethod]
        public void Test_PagesAndImagesArePackedUnderTheirOwnNames()
        {
            string folder = Folder();
            // Each image is used by a different page, and second.vis is reached only through the
            // Show link of main.vis, so building main must bring in both.
            new Bitmap(4, 4).Save(Path.Combine(folder, "a.png"), ImageFormat.Png);
            new Bitmap(8, 8).Save(Path.Combine(folder, "b.bmp"), ImageFormat.Bmp);
            File.WriteAllText(Path.Combine(folder, "main.vis"),
                Page("Image{Image:\"a.png\";},\r\nButton{Show:\"second\";}\r\n"));
            File.WriteAllText(Path.Combine(folder, "second.vis"), Page("Image{Image:\"b.bmp\";}\r\n"));

            var builder = new VisuBuilder.Builder();
            string package = Path.Combine(folder, "main.vpg");
            Assert.IsTrue(builder.Build(Path.Combine(folder, "main.vis")));
            Assert.IsTrue(builder.Packaging(package));

            using (ZipArchive zip = ZipFile.OpenRead(package))
            {
                // Pages are found by their .vis ending and images by the "image" prefix, whatever
                // names the package gives them.
                string[] pages = zip.Entries.Where(e => e.Name.EndsWith(".vis")).Select(e => Read(zip, e.Name)).ToArray();
                string[] images = zip.Entries.Where(e => e.Name.StartsWith("image")).Select(e => e.Name).ToArray();
                Assert.AreEqual(2, pages.Length);
                Assert.AreEqual(2, images.Distinct().Count());
                // Each packed image name must be referenced by exactly one page, so both pages
                // were rewritten to the names the package uses.
                foreach (string image in images)
                    Assert.AreEqual(1, pages.Count(p => p.Contains("Image:\"" + image + "\"")), image);
            }
        }

        /// <summary>
        /// A radius behind a comment that starts with "Radius", and a text with quotes, reach the
        /// package as the page has them.
        /// </summary>
        [TestMethod]
        public void Test_RadiusAndQuotedTextArePackedAsWritten()
        {
            string folder = Folder();
            File.WriteAllText(Path.Combine(folder, "main.vis"), Page("Shape{Comment:\"Radius rounds the corners\";Radius:\"5\";},\r\n" +
                "Label{Text:\"say \"\"hi\"\" now\";}\r\n"));

            var builder = new VisuBuilder.Builder();
            string package = Path.Combine(folder, "main.vpg");
            Assert.IsTrue(builder.Build(Path.Combine(folder, "main.vis")));
            Assert.IsTrue(builder.Packaging(package));

            using (ZipArchive zip = ZipFile.OpenRead(package))
            {
                // Single holds because main.vis links to no other page.
                string page = Read(zip, zip.Entries.Single(e => e.Name.EndsWith(".vis")).Name);
                StringAssert.Contains(page, "Radius:\"5\";");
                StringAssert.Contains(page, "Text:\"say \"\"hi\"\" now\";");
            }
        }

        [TestMethod]
        public void Test_LinkToNonPageIsAnError()
        {
            string folder = Folder();
            // The linked file exists but is not a page.
            File.WriteAllText(Path.Combine(folder, "main.vis"), Page("Button{Show:\"notes.txt\";}\r\n"));
            File.WriteAllText(Path.Combine(folder, "notes.txt"), "just some text");

            var builder = new VisuBuilder.Builder();
            string messages = "";
            // Each build message is collected on its own line.
            builder.BuildEvent += (sender, e) => messages += e.MessageLine + "\n";
            Assert.IsFalse(builder.Build(Path.Combine(folder, "main.vis")));
            Assert.AreEqual(1, builder.Errors);
            StringAssert.Contains(messages, "notes.txt(0): ");
        }
    }
}
