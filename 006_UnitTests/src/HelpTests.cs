using System.IO;
using Microsoft.VisualStudio.TestTools.UnitTesting;

namespace UnitTests
{
    [TestClass]
    public class HelpTests
    {
        [TestMethod]
        public void Test_ContextHelpOpensTheKeywordPageOrHome()
        {
            // HelpView builds its index on the "help" folder beside the program; the test host runs
            // elsewhere, so the folder is named in full.
            var index = new Codepad.HelpIndex(Path.Combine(System.AppDomain.CurrentDomain.BaseDirectory, "help"));

            string page = index.FindTopic("While");
            StringAssert.EndsWith(page, "while.htm");
            Assert.IsTrue(File.Exists(page), page);

            page = index.FindTopic("print");
            StringAssert.EndsWith(page, "print.htm");
            Assert.IsTrue(File.Exists(page), page);

            Assert.AreEqual(index.Home, index.FindTopic("nosuchword"));
            Assert.IsTrue(File.Exists(index.Home), index.Home);
        }
    }
}
