using System;
using System.Collections.Generic;
using Jint.Native;

namespace ECMCommander.Scripting.JavaClient
{
    /// <summary>
    /// Wraps a JavaScript function value taken from a JintEngine, so CLR code can call it with
    /// ordinary arguments and get ordinary results back.
    /// </summary>
    public class JintFunction
    {
        private readonly JsValue m_function;

        public JintFunction(string functionName, JsValue jsValue, JintEngine engine)
        {
            FunctionName = functionName;
            m_function = jsValue;
            Engine = engine;
        }

        public JintEngine Engine { get; }
        public string FunctionName { get; }

        public object Invoke(params object[] parameters)
        {
            var jsParameters = new List<JsValue>();
            if (parameters != null)
            {
                foreach (object parameter in parameters)
                {
                    jsParameters.Add(ToJsValue(parameter));
                }
            }

            JsValue result = m_function.Invoke(jsParameters.ToArray());
            // An undefined or null result becomes a CLR null. Any other value is converted with
            // ToObject.
            return result == null || result.Equals(JsValue.Undefined) ? null : result.ToObject();
        }

        public string InvokeAsString(params object[] parameters)
        {
            object result = Invoke(parameters);
            // Convert.ToString formats the result using the current culture.
            return result == null ? null : Convert.ToString(result);
        }

        /// <summary>
        /// Known primitive types map directly onto JsValue, and null becomes JS null. A decimal is
        /// converted to double and can lose precision. Any other object is wrapped through the
        /// owning engine.
        /// </summary>
        private JsValue ToJsValue(object value)
        {
            if (value == null)
                return JsValue.Null;

            var jsValue = value as JsValue;
            if (jsValue != null)
                return jsValue;

            var stringValue = value as string;
            if (stringValue != null)
                return new JsValue(stringValue);

            if (value is bool)
                return new JsValue((bool)value);

            if (value is int)
                return new JsValue((int)value);

            if (value is long)
                return new JsValue((long)value);

            if (value is float)
                return new JsValue((float)value);

            if (value is double)
                return new JsValue((double)value);

            if (value is decimal)
                return new JsValue((double)(decimal)value);

            return JsValue.FromObject(Engine.Engine, value);
        }

        public override string ToString()
        {
            return FunctionName;
        }
    }
}
