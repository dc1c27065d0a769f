/*
 * Checks that compiled programs run on the native runtime and print the expected text. Each test
 * builds a short program, loads and starts it, then waits for the text written to the device.
 * MSTest makes a new instance for each test method, so each test gets its own Runtime and Builder
 * and starts with empty Output.
 */
using System.Threading;
using Emulator;
using Microsoft.VisualStudio.TestTools.UnitTesting;

namespace UnitTests
{
    [TestClass]
    public class RuntimeTests
    {
        /// <summary>
        /// Constructing it starts the native runtime with this instance's callbacks.
        /// </summary>
        private readonly Runtime Runtime = new();

        private readonly Builder Builder = new();

        public TestContext TestContext { get; set; }

        [TestMethod]
        public void Test_Add()
        {
            Bytecode? bytecode = Builder.Build("print 1+1");
            // The results of Load and Run are not checked; a failed step shows only as missing
            // output after the wait.
            Runtime.Load(bytecode);
            Runtime.Run();
            // The program runs on the runtime's own thread, so its device text is waited for, at
            // most 5 s.
            SpinWait.SpinUntil(() => Runtime.Output == "2", 5000);
            // When the wait times out SpinUntil just returns false, so this assertion is what
            // fails the test.
            Assert.IsTrue(Runtime.Output == "2");
        }

        [TestMethod]
        public void Test_Sub()
        {
            Bytecode? bytecode = Builder.Build("print 1-2");
            Runtime.Load(bytecode);
            Runtime.Run();
            // 1-2 checks that a negative result prints with its sign.
            SpinWait.SpinUntil(() => Runtime.Output == "-1", 5000);
            Assert.IsTrue(Runtime.Output == "-1");
        }

        [TestMethod]
        public void Test_Mul()
        {
            Bytecode? bytecode = Builder.Build("print 2*3");
            Runtime.Load(bytecode);
            Runtime.Run();
            SpinWait.SpinUntil(() => Runtime.Output == "6", 5000);
            Assert.IsTrue(Runtime.Output == "6");
        }

        [TestMethod]
        public void Test_Div()
        {
            Bytecode? bytecode = Builder.Build("print 12 / 3");
            Runtime.Load(bytecode);
            Runtime.Run();
            SpinWait.SpinUntil(() => Runtime.Output == "4", 5000);
            Assert.IsTrue(Runtime.Output == "4");
        }

        [TestMethod]
        public void Test_Print()
        {
            Bytecode? bytecode = Builder.Build("print \"Hello World!\"");
            Runtime.Load(bytecode);
            Runtime.Run();
            SpinWait.SpinUntil(() => Runtime.Output == "Hello World!", 5000);
            Assert.IsTrue(Runtime.Output == "Hello World!");
        }

        [TestMethod]
        public void Test_While()
        {
            // The loop prints 0 to 4. The expected text 01234 means print adds no separator or
            // line end between values.
            Bytecode? bytecode = Builder.Build("int i=0       \nwhile i<5     \n  print i     \n  inc i       \nendwhile");
            Runtime.Load(bytecode);
            Runtime.Run();
            SpinWait.SpinUntil(() => Runtime.Output == "01234", 5000);
            Assert.IsTrue(Runtime.Output == "01234");
        }
    }
}
