/*
 * Wraps one PageInfoProperties for a chart editor and hands its text round trip straight to it, so
 * that class alone writes and reads the page settings.
 */
namespace Codepad
{
    public class ChartPageInfo
    {
        ChartEditor Parent { get; set; }

        public PageInfoProperties Properties { get; set; } = new PageInfoProperties();

        public ChartPageInfo(ChartEditor editor = null)
        {
            Parent = editor;
        }

        public string WriteToString()
        {
            return Properties.WriteToString();
        }

        public void ReadFromString(string fields)
        {
            Properties.ReadFromString(fields);
        }
    }
}
