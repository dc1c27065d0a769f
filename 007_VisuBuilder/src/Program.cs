/*
 * Command-line entry that builds the page named by the first argument. If the build records no
 * errors, it packages the result into a file beside it with the extension ".vpg". Every message
 * from the builder is printed, and the error count is printed at the end.
 */
namespace VisuBuilder
{
    class Program
    {
        private static void OnBuildInfo(object sender, BuildEventArgs e)
        {
            System.Console.WriteLine(e.MessageLine);
        }

        static void Main(string[] args)
        {
            if (args.Length > 0)
            {
                Builder builder = new Builder();

                // The full path gives the page folder against which relative Show and Image
                // references are resolved.
                string filename = System.IO.Path.GetFullPath(args[0]);

                builder.BuildEvent += new BuildEventHandler(OnBuildInfo);

                System.Console.WriteLine("Frontend VISU Builder V1.1.0 (c)2025 TORDAVIO embedded software");
                System.Console.WriteLine();

                System.Console.WriteLine("Building...");

                if (builder.Build(filename))
                {
                    string pakname = System.IO.Path.ChangeExtension(filename, ".vpg");

                    System.Console.WriteLine("Packaging...");
                    if (builder.Packaging(pakname))
                    {
                        var size = new System.IO.FileInfo(pakname).Length;

                        System.Console.WriteLine();
                        System.Console.WriteLine("Package size: " + size.ToString() + " bytes");
                    }

                }

                System.Console.WriteLine();
                System.Console.WriteLine("Build finished - " + builder.Errors.ToString() + " error(s).");

                return;
            }

            // Reached only when no argument was given.
            System.Console.WriteLine("Usage: cvisu.exe <visu-page-filename>");
        }
    }
}
