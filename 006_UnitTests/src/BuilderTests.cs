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

        [TestMethod]
        public void Test_PrintEmitsCode()
        {
            // Each line's checks must read its first token; otherwise every line reads as empty
            // and the program is only the end record.
            Bytecode? bytecode = Builder.Build("print 1+1");
            Assert.IsTrue(System.Array.IndexOf((byte[]?)bytecode, (byte)ScriptBuilder.Opcode.opPRINT) >= 0);
        }

        [TestMethod]
        public void Test_ClassWithConstructor()
        {
            // The constructor shares the class name; the CLASS line must still find the class.
            Bytecode? bytecode = Builder.Build("class Point\n  int x\n  function Point(int px)\n    x = px\n  endfunction\nendclass\nPoint p = new Point(1)");
            Assert.IsNotNull(bytecode);
        }
    }
}
