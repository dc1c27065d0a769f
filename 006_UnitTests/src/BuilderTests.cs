using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Emulator;
using Microsoft.VisualStudio.TestTools.UnitTesting;

namespace UnitTests
{
    [TestClass]
    public class BuilderTests
    {
        public TestContext TestContext { get; set; }

        // The listing and the symbol table are written too, as with -list=1 -symbols=1.
        private readonly Builder Builder = new(ScriptBuilder.BuildOptions.EmitListFile | ScriptBuilder.BuildOptions.EmitSymbolInfo);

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

        [TestMethod]
        [DataRow(612, 20, 0xFFF0, DisplayName = "the symbol table crosses 64 KB")]
        [DataRow(620, 100, 0x103A0, DisplayName = "the symbol table starts above 64 KB")]
        public void Test_SymbolsLoadAfterTheCode(int lines, int last, int start)
        {
            // Each print line of a string of n characters is n+7 bytes of code and the end record
            // 4, so the two symbols (22 bytes) follow at the next 16-byte boundary.
            string program = "symbol LED = port1.3\nsymbol SETPOINT = regs[100]\n"
                + string.Concat(Enumerable.Repeat("print \"" + new string('x', 100) + "\"\n", lines))
                + "print \"" + new string('x', last) + "\"";
            Assert.IsNotNull(Builder.Build(program));

            // Loaded as an Intel HEX reader does: a type 02 record sets the segment base, and an
            // offset wraps within its segment.
            List<int> addresses = new();
            int segment = 0;
            foreach (string record in File.ReadAllLines("Sample.cod").SkipWhile(x => x != "[Symbols]").Where(x => x.StartsWith(":")))
            {
                int count = Convert.ToInt32(record.Substring(1, 2), 16), offset = Convert.ToInt32(record.Substring(3, 4), 16);
                if (record.Substring(7, 2) == "02")
                    segment = Convert.ToInt32(record.Substring(9, 4), 16) << 4;
                else
                    addresses.AddRange(Enumerable.Range(0, count).Select(i => segment + ((offset + i) & 0xFFFF)));
            }
            CollectionAssert.AreEqual(Enumerable.Range(start, 22).ToArray(), addresses);
        }

        [TestMethod]
        [Timeout(10000)]
        public void Test_MacroArgumentHoldingItsMarker()
        {
            // The body "print #0" takes the argument once, even when the argument holds "#0".
            Assert.IsNotNull(Builder.Build("#define SHOW(a) print a\nSHOW(\"item #0\")"));
        }

        [TestMethod]
        public void Test_ListingOfOnGoto()
        {
            // Every label after ON ... GOTO is listed with its L, not only the first.
            Assert.IsNotNull(Builder.Build("int x=2\non x goto l1,l2,l3\nl1: print 1\nl2: print 2\nl3: print 3"));
            StringAssert.Contains(File.ReadAllText("Sample.lst"), "GOTO L3,L4,L5");
        }
    }
}
