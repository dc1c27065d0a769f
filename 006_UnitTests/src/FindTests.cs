using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using Codepad;
using Microsoft.VisualStudio.TestTools.UnitTesting;

namespace UnitTests
{
    /// <summary>
    /// Drives the IDE's Find, Find All and Replace handlers on two files of three lines, the first
    /// holding "count" twice. The dialogs are answered as a user would, by a timer that runs in
    /// their modal loops. The window needs a display (run under Xvfb).
    /// </summary>
    [TestClass]
    public class FindTests : IdeTests
    {
        private string FileA, FileB;

        [TestInitialize]
        public void WriteFiles()
        {
            FileA = Path.Combine(Folder, "a.bas");
            FileB = Path.Combine(Folder, "b.bas");
            File.WriteAllText(FileA, "dim count\r\nprint 1\r\ncount = 2");
            File.WriteAllText(FileB, "print 2\r\nx = count\r\nend");
        }

        private void Handle(string handler, params Action<Form>[] answers) =>
            Answering(() => Call(handler, this, EventArgs.Empty), answers);

        private static Action<Form> Search(string text, Action<Form> options = null) => f =>
        {
            ((FindDialog)f).SearchText = text;
            options?.Invoke(f);
            f.AcceptButton.PerformClick();
        };

        private static Action<Form> Answer(DialogResult result) => f => f.DialogResult = result;

        /// <summary>
        /// The selection must be exactly "count", not just placed at that line and column.
        /// </summary>
        private void AssertHit(int line, int column)
        {
            Assert.AreEqual(line, CurrentEditor.Line);
            Assert.AreEqual(column, CurrentEditor.Column);
            Assert.AreEqual("count", CurrentEditor.Selection);
        }

        [TestMethod]
        public void Test_FindFromTopThenNextAndPrevious()
        {
            Invoke(Form, "OpenFile", FileA);
            CurrentEditor.GotoLine(3);
            Handle("OnFindClick", Search("count", f => f.Controls.OfType<CheckBox>().First(c => c.Text == "From cursor").Checked = false));
            AssertHit(1, 5);
            Handle("OnFindNextClick");
            AssertHit(3, 1);
            // No further hit: a message says so and the selection stays.
            Handle("OnFindNextClick", Answer(DialogResult.OK));
            AssertHit(3, 1);
            Handle("OnFindPrevClick");
            AssertHit(1, 5);
        }

        [TestMethod]
        public void Test_FindAllInOpenFilesAndOpenResult()
        {
            Invoke(Form, "OpenFile", FileA);
            Invoke(Form, "OpenFile", FileB);
            // Choosing "All open files" searches both editors. The expected list is a header, one
            // "path(line): text" entry per matching line in file order, and a count of 3.
            Handle("OnFindAllClick", Search("count", f => f.Controls.OfType<RadioButton>().First(c => c.Text == "All open files").Checked = true));
            CollectionAssert.AreEqual(new[] {
                "Find all \"count\" in all open files...",
                "  " + FileA + "(1): dim count",
                "  " + FileA + "(3): count = 2",
                "  " + FileB + "(2): x = count",
                "matching lines: 3" }, ((ListBox)Get("FindResults")).Items.Cast<string>().ToArray());

            Call("OnFindResultClick", this, new FilePosEventArgs(FileA, 3, 1));
            Assert.AreEqual(FileA, CurrentEditor.FileName);
            AssertHit(3, 1);
        }

        [TestMethod]
        public void Test_ReplaceSkipsThenReplacesAll()
        {
            Invoke(Form, "OpenFile", FileA);
            Handle("OnReplaceClick",
                Search("count", f => f.Controls.OfType<ComboBox>().ElementAt(1).Text = "n"),
                Answer(DialogResult.No), Answer(DialogResult.Ignore), Answer(DialogResult.OK));
            CollectionAssert.AreEqual(new[] { "dim count", "print 1", "n = 2" }, CurrentEditor.Lines);
            Assert.IsTrue(CurrentEditor.IsModified);
        }
    }
}
