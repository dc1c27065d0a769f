/*
 * Checks the chart editor of the IDE by calling its handlers by name. Each test builds or writes a
 * .vis page in Folder, opens it in the IDE, and checks what the editor holds after saving and
 * reopening, copying and pasting, or building. The build tests read the collected build output
 * lines.
 */
using System.IO;
using System.Linq;
using System.Windows.Forms;
using Codepad;
using Microsoft.VisualStudio.TestTools.UnitTesting;

namespace UnitTests
{
    /// <summary>
    /// The IDE's visu page editor, run through the handlers of its menus and chart context menu;
    /// the build starts cvisu.exe beside the program. Needs a display (run under Xvfb).
    /// </summary>
    [TestClass]
    public class ChartEditorTests : IdeTests
    {
        /// <summary>
        /// Read anew on each use, so after closing and reopening a file it gives the editor current
        /// at that moment.
        /// </summary>
        private ChartEditor Chart => Get("CurrentEditor") as ChartEditor;

        [TestMethod]
        public void Test_NewPageWithEveryItemSavedReopenedAndBuilt()
        {
            Call("OnNewVisuFileClick");
            Assert.AreEqual(0, Chart.ChartItems.Count);
            foreach (string add in new[] { "AddNewTextClick", "OnAddValueClick", "OnAddShapeClick", "OnAddImageClick", "OnAddButtonClick" })
                Call(add);
            // One item per add handler, five in all, as counted in the item list beside the chart.
            Assert.AreEqual(5, ((PageItemsView)Get("ChartItemsBox")).Items.Count);

            // The Save As dialog's answer.
            string file = Path.Combine(Folder, "page.vis");
            Assert.IsTrue(Chart.SaveAs(file));
            Call("OnCloseAllFilesClick");
            OpenRecent(file);
            // Only the type name before the first comma of each item's text is compared, in the
            // order they were added, so the reopened page must keep item order.
            CollectionAssert.AreEqual(new[] { "Label", "Value", "Shape", "Image", "Button" },
                Chart.ChartItems.Select(x => x.ToString().Split(',')[0]).ToArray());

            Call("OnCompileClick");
            // The build lines are joined into the failure message, so a failed build shows its
            // output.
            Assert.IsTrue(BuildLines.Any(x => x.Contains("finished - 0 error(s)")), string.Join("\n", BuildLines));
            // A successful build leaves page.vpg beside page.vis.
            Assert.IsTrue(File.Exists(Path.Combine(Folder, "page.vpg")));
        }

        /// <summary>
        /// A shape low on the page, with a comment that starts with "Radius", opens as it was saved.
        /// </summary>
        [TestMethod]
        public void Test_SavedShapeOpensWithItsTopAndRadius()
        {
            string file = Path.Combine(Folder, "low.vis");
            // The Comment text begins with the word Radius while the real Radius field follows it;
            // both Top 1480 and Radius 5 must come back as written.
            File.WriteAllText(file, "FrontendVisuPage{\r\nObjects[\r\nShape{\r\nTop:\"1480\";\r\nHeight:\"10\";\r\n" +
                "Comment:\"Radius rounds the corners\";\r\nRadius:\"5\";\r\n}]\r\n}\r\n");
            OpenRecent(file);
            ShapeItemProperties shape = ((ChartShapeItem)Chart.ChartItems[0]).ShapeProperties;
            Assert.AreEqual(1480, shape.Top);
            Assert.AreEqual(5, shape.Radius);
        }

        [TestMethod]
        public void Test_QuoteInTextIsSavedAndReopened()
        {
            Call("OnNewVisuFileClick");
            Call("AddNewTextClick");
            ((ChartLabelItem)Chart.ChartItems[0]).LabelProperties.Text = "say \"hi\" now";
            string file = Path.Combine(Folder, "quote.vis");
            Assert.IsTrue(Chart.SaveAs(file));
            Call("OnCloseAllFilesClick");
            OpenRecent(file);
            Assert.AreEqual("say \"hi\" now", ((ChartLabelItem)Chart.ChartItems[0]).LabelProperties.Text);
        }

        [TestMethod]
        public void Test_PastedCopyIsSaved()
        {
            string file = Path.Combine(Folder, "copy.vis");
            File.WriteAllText(file, "FrontendVisuPage{\r\nObjects[\r\nLabel{\r\nText:\"a\";\r\n}]\r\n}\r\n");
            OpenRecent(file);
            // Selecting the item first gives Copy something to copy; the paste must mark the page
            // modified so Save writes it.
            Chart.SelectedItem = Chart.ChartItems[0];
            Call("OnCopyClick");
            Call("OnPasteClick");
            Assert.IsTrue(Chart.IsModified);
            Call("OnSaveFileClick");
            // Counts "Label{" by splitting: two labels give three parts, so Length - 1 is 2.
            Assert.AreEqual(2, File.ReadAllText(file).Split(new[] { "Label{" }, System.StringSplitOptions.None).Length - 1);
        }

        [TestMethod]
        public void Test_ClickOnBuildErrorSelectsTheItem()
        {
            string file = Path.Combine(Folder, "links.vis");
            File.WriteAllText(file, "FrontendVisuPage{\r\nSchema:\"V1.0\";\r\nObjects[\r\nLabel{\r\nText:\"a\";\r\n},\r\nButton{\r\nShow:\"missing\";\r\n}]\r\n}\r\n");
            OpenRecent(file);
            Call("OnCompileClick");
            Assert.IsTrue(BuildLines.Any(x => x.Contains("links.vis(1): Page")), string.Join("\n", BuildLines));

            // The label is selected by hand, then the error line, which the build selected, is clicked.
            Chart.SelectedItem = Chart.ChartItems[0];
            // Raises the build output's item selection, as a click on the error line the build
            // selected would.
            Invoke(Get("BuildOutput"), "ItemSelected");
            // The error line moves the selection from the label to the button: in the chart, on
            // the items themselves and in the item list.
            Assert.AreSame(Chart.ChartItems[1], Chart.SelectedItem);
            Assert.IsFalse(Chart.ChartItems[0].Selected);
            Assert.AreSame(Chart.ChartItems[1], ((PageItemsView)Get("ChartItemsBox")).SelectedObject);
        }
    }
}
