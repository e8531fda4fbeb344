/*
 * Stores the JintRuntime given to its constructor and exposes it unchanged through Runtime.
 */
namespace ECMCommander.Scripting.JavaClient.Emulation
{
    public class IndexDialogAdapter
    {
        public IndexDialogAdapter(JintRuntime runtime)
        {
            Runtime = runtime;
        }

        public JintRuntime Runtime { get; }
    }
}
