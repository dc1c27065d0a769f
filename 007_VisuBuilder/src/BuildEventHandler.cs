/*
 * Delegate signature for build events, passing a sender and BuildEventArgs.
 */
namespace VisuBuilder
{
    public delegate void BuildEventHandler(object sender, BuildEventArgs e);
}
