/*
 * Compiles BASIC source for the tests. Build writes the source to Sample.bas, runs the compiler
 * and gathers its messages through the build event. It returns the bytes of Sample.cod only when
 * those messages report zero errors.
 */
using System.IO;
using Emulator;

namespace UnitTests
{
    public class Builder
    {
        private readonly ScriptBuilder.Compiler Compiler = new();

        private readonly string sourcefile = "Sample.bas";

        private string Output = string.Empty;

        public Builder(ScriptBuilder.BuildOptions options = 0)
        {
            Compiler.BuildEvent += OnBuild;
            Compiler.BuildOptions |= ScriptBuilder.BuildOptions.Decompile | options;
            Compiler.TargetName = "AL10";
        }

        private void OnBuild(object sender, ScriptBuilder.BuildEventArgs e)
        {
            Output += e.MessageText;
        }

        public Bytecode? Build(string source)
        {
            File.WriteAllText(sourcefile, source);

            // Cleared first so the check below sees only this build's messages.
            Output = string.Empty;
            Compiler.Build(sourcefile);
            // Any other outcome, including a .cod file that is missing, returns null.
            if (Output.IndexOf("finished - 0 error(s)") > 0)
            {
                string codefile = Path.ChangeExtension(sourcefile, ".cod");
                BytecodeReader reader = new(codefile);
                if (reader.ReadCodeFile())
                    return reader.Bytecode;
            }
            return null;
        }
    }
}
