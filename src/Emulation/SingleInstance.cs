/*
 * Wraps one object as a single value; ToString forwards to that object and returns null when it is
 * null.
 */
namespace ECMCommander.Scripting.JavaClient.Emulation
{
    public class SingleInstance
    {
        private readonly object m_value;

        public SingleInstance(object value)
        {
            m_value = value;
        }

        public object Value { get { return m_value; } }

        public override string ToString()
        {
            return m_value == null ? null : m_value.ToString();
        }
    }
}
