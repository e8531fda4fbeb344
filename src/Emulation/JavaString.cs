/*
 * Wraps a string that may be null; length reports 0 for null, while ToString returns the stored
 * value as it is, null included.
 */
namespace ECMCommander.Scripting.JavaClient.Emulation
{
    public class JavaString
    {
        private readonly string m_value;

        public JavaString(string value)
        {
            m_value = value;
        }

        public int length()
        {
            return (m_value ?? string.Empty).Length;
        }

        public override string ToString()
        {
            return m_value;
        }
    }
}
