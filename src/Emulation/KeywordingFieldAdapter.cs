/*
 * Carries a settable pair of strings, Name and Value, with no logic.
 */
namespace ECMCommander.Scripting.JavaClient.Emulation
{
    public class KeywordingFieldAdapter
    {
        public string Name { get; set; }

        public string Value { get; set; }
    }
}
