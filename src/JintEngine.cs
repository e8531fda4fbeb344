/*
 * Wraps one Jint Engine together with the script file it belongs to. Everything executed on it
 * shares one global scope, which is how compiled libraries become visible to the scripts that need
 * them.
 */
using System;
using Jint;
using Jint.Native;
using Jint.Runtime.Interop;

namespace ECMCommander.Scripting.JavaClient
{
    public class JintEngine
    {
        private readonly Engine m_engine;
        private readonly JintFile m_scriptFile;

        public JintEngine(JintFile scriptFile)
        {
            m_scriptFile = scriptFile;
            m_engine = new Engine();
        }

        public JintFile ScriptFile
        {
            get { return m_scriptFile; }
        }

        public Engine Engine
        {
            get { return m_engine; }
        }

        public void Execute(string scriptCode)
        {
            m_engine.Execute(scriptCode ?? string.Empty);
        }

        public JintFunction GetFunction(string functionName)
        {
            JsValue value = m_engine.GetValue(functionName);
            // A name that is not defined in the engine gives null rather than a wrapper.
            return value.IsUndefined() ? null : new JintFunction(functionName, value, this);
        }

        public void SetValue(string name, object value)
        {
            var type = value as Type;
            // A Type is passed as a Jint type reference, so scripts can construct it and use its
            // static members.
            if (type != null)
                m_engine.SetValue(name, (JsValue)TypeReference.CreateTypeReference(m_engine, type));
            else
                m_engine.SetValue(name, value);
        }
    }
}
