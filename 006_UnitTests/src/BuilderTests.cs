using Microsoft.VisualStudio.TestTools.UnitTesting;

namespace UnitTests
{
    [TestClass]
    public class BuilderTests
    {
        public TestContext TestContext { get; set; }

        private readonly Builder Builder = new();

        [TestMethod]
        public void Test_Print()
        {
            // Passes when the build reports zero errors and the code file is read back. Nothing is
            // executed.
            Bytecode? bytecode = Builder.Build("print 1+1");
            TestContext.WriteLine("Tokens created.");
            Assert.IsNotNull(bytecode);
        }
    }
}
