/*
 * Backs the script-visible Workspace object. User name and id come from the host, with empty or
 * zero when there is no host, and cookies are read and written through the shared
 * CookieDictionary. on() collects script callbacks per event name, and FireLocalEvent later
 * invokes them in that order. Info and alert boxes use MessageBox, and the command-link dialog
 * builds a modal form in code and maps the chosen list row to a one-based number.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Windows.Forms;
using Jint.Native;

namespace ECMCommander.Scripting.JavaClient.Emulation
{
    /// <summary>
    /// Java 'Workspace' global. User data comes from the host, cookies from the shared cookie dictionary,
    /// and dialogs are shown with Windows Forms.
    /// </summary>
    public class WorkspaceAdapter
    {
        private readonly IJavaScriptHost m_host;
        private readonly CookieDictionary m_cookies;
        /// <summary>
        /// Callbacks per event name in registration order; names match case-insensitively under the
        /// current culture, so "Save" and "save" share one list.
        /// </summary>
        private readonly Dictionary<string, List<JsValue>> m_handlers = new Dictionary<string, List<JsValue>>(StringComparer.CurrentCultureIgnoreCase);

        public WorkspaceAdapter(IJavaScriptHost host, CookieDictionary cookies)
        {
            m_host = host;
            m_cookies = cookies;
        }

        /// <summary>Logged-in user name from the host, empty when not known.</summary>
        public string getUserName() { return m_host == null ? string.Empty : (m_host.ActiveUserName ?? string.Empty); }

        /// <summary>
        /// Zero when there is no host, the same value the host reports for an unknown user.
        /// </summary>
        public int getUserId() { return m_host == null ? 0 : m_host.ActiveUserId; }

        /// <summary>
        /// Two-letter code of the current UI culture, e.g. "de" for a German UI.
        /// </summary>
        public string getLanguage() { return CultureInfo.CurrentUICulture.TwoLetterISOLanguageName; }

        /// <summary>
        /// Version of the assembly that contains this class, as Version.ToString formats it.
        /// </summary>
        public string getClientVersion() { return typeof(WorkspaceAdapter).Assembly.GetName().Version.ToString(); }

        /// <summary>
        /// Unlike the host, the cookie dictionary is not checked for null here.
        /// </summary>
        public string getCookie(string key) { return m_cookies.get(key); }

        public void setCookie(string key, string value) { m_cookies.put(key, value); }

        public void on(string eventName, JsValue callback)
        {
            // Empty event names and null or undefined callbacks are ignored. A callback registered
            // twice is stored twice and runs twice.
            if (string.IsNullOrEmpty(eventName) || callback == null || callback.IsUndefined())
                return;

            List<JsValue> list;
            if (!m_handlers.TryGetValue(eventName, out list))
            {
                list = new List<JsValue>();
                m_handlers[eventName] = list;
            }

            list.Add(callback);
        }

        /// <summary>
        /// Runs local script listeners for an event (Workspace.on) and returns their defined results.
        /// </summary>
        public object[] FireLocalEvent(string eventName, params object[] args)
        {
            List<JsValue> list;
            List<object> results = new List<object>();
            // An event with no listeners yields an empty array, never null.
            if (!m_handlers.TryGetValue(eventName, out list))
                return results.ToArray();

            // Listeners run in registration order; undefined results are dropped, so the array can
            // be shorter than the listener count. A listener added while the event runs waits for
            // the next one.
            foreach (JsValue callback in list.ToArray())
            {
                // Arguments are converted with the engine the callback belongs to. Nothing is
                // caught here, so an exception from one listener stops the ones after it.
                JsValue result = callback.Invoke(JintRuntime.ToJsValues(callback.AsObject().Engine, args));
                if (result != null && !result.IsUndefined())
                    results.Add(result.ToObject());
            }

            return results.ToArray();
        }

        public void setStatusMessage(string message)
        {
        }

        public void setFeedbackMessage(string message)
        {
            setStatusMessage(message);
        }

        public void showInfoBox(object title, object message)
        {
            // MessageBox takes the text before the caption, so the arguments swap order; a null
            // title or message shows as empty.
            MessageBox.Show(ToText(message) ?? string.Empty, ToText(title) ?? string.Empty, MessageBoxButtons.OK, MessageBoxIcon.Information);
        }

        public void showAlertBox(object title, object message)
        {
            MessageBox.Show(ToText(message) ?? string.Empty, ToText(title) ?? string.Empty, MessageBoxButtons.OK, MessageBoxIcon.Warning);
        }

        /// <summary>Java command-link selection returns 1..n, or -1 when the dialog is canceled/closed.</summary>
        public int showCommandLinkDialog(object title, object header, object text, object icon, object optionNames, object optionDescriptions, object defaultOptions)
        {
            // Names decide the rows; descriptions line up by index and may be shorter or missing.
            string[] names = ToStringArray(optionNames);
            string[] descriptions = ToStringArray(optionDescriptions);
            // With no options, -1 is returned without showing anything, the same as a cancel.
            if (names.Length == 0)
                return -1;

            // The using blocks dispose the form and every control once the dialog returns.
            using (Form dialog = new Form())
            using (Label label = new Label())
            using (ListBox list = new ListBox())
            using (Button ok = new Button())
            using (Button cancel = new Button())
            {
                dialog.Text = ToText(title) ?? string.Empty;
                dialog.StartPosition = FormStartPosition.CenterParent;
                dialog.Width = 560;
                dialog.Height = 360;
                dialog.MinimizeBox = false;
                dialog.MaximizeBox = false;
                dialog.FormBorderStyle = FormBorderStyle.FixedDialog;
                dialog.ShowInTaskbar = false;

                string headerText = ToText(header);
                string bodyText = ToText(text);
                // The header goes above the body text on its own line; without a header only the
                // body is shown.
                label.Text = string.IsNullOrEmpty(headerText) ? (bodyText ?? string.Empty) : (headerText + "\r\n" + (bodyText ?? string.Empty));
                label.Left = 12;
                label.Top = 12;
                label.Width = dialog.ClientSize.Width - 24;
                label.Height = 70;
                label.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;

                list.Left = 12;
                list.Top = label.Bottom + 8;
                list.Width = dialog.ClientSize.Width - 24;
                // Leaves 58 px under the list for the button row, which sits 40 px above the
                // client bottom.
                list.Height = dialog.ClientSize.Height - label.Bottom - 58;
                list.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
                for (int i = 0; i < names.Length; i++)
                {
                    string item = (names[i] ?? string.Empty);
                    if (i < descriptions.Length && !string.IsNullOrEmpty(descriptions[i]))
                        item += " - " + descriptions[i];
                    list.Items.Add(item);
                }
                // The default option is one-based like the result; with none in range the first
                // option is preselected, so OK without a choice returns 1.
                int defaultIndex;
                list.SelectedIndex = defaultOptions != null && int.TryParse(defaultOptions.ToString(), out defaultIndex) && defaultIndex >= 1 && defaultIndex <= names.Length ? defaultIndex - 1 : 0;

                ok.Text = "OK";
                ok.Width = 90;
                ok.Height = 28;
                // OK sits 200 px from the right edge and Cancel 102 px, so both 90 px buttons fit
                // with a small gap.
                ok.Left = dialog.ClientSize.Width - 200;
                ok.Top = dialog.ClientSize.Height - 40;
                ok.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
                ok.DialogResult = DialogResult.OK;

                cancel.Text = "Abbrechen";
                cancel.Width = 90;
                cancel.Height = 28;
                cancel.Left = dialog.ClientSize.Width - 102;
                cancel.Top = dialog.ClientSize.Height - 40;
                cancel.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
                cancel.DialogResult = DialogResult.Cancel;

                dialog.Controls.Add(label);
                dialog.Controls.Add(list);
                dialog.Controls.Add(ok);
                dialog.Controls.Add(cancel);
                // Enter triggers OK and Esc triggers Cancel.
                dialog.AcceptButton = ok;
                dialog.CancelButton = cancel;

                // Closing the window also gives a result other than OK, so it returns -1 like
                // Cancel.
                if (dialog.ShowDialog() != DialogResult.OK || list.SelectedIndex < 0)
                    return -1;

                // The zero-based row becomes one-based, e.g. the third row returns 3.
                return list.SelectedIndex + 1;
            }
        }

        /// <summary>
        /// Normalizes an option list. Null gives an empty array, and a string array is returned as
        /// it is. Other string sequences are copied, other arrays have each element ToString'd with
        /// nulls kept, and any other value becomes a one-element array. A plain string is not an
        /// IEnumerable of strings, so "a" gives ["a"].
        /// </summary>
        private static string[] ToStringArray(object value)
        {
            if (value == null)
                return new string[0];

            string[] strings = value as string[];
            if (strings != null)
                return strings;

            IEnumerable<string> enumerable = value as IEnumerable<string>;
            if (enumerable != null)
                return new List<string>(enumerable).ToArray();

            Array array = value as Array;
            if (array != null)
            {
                List<string> list = new List<string>();
                foreach (object item in array)
                    list.Add(item == null ? null : item.ToString());
                return list.ToArray();
            }

            return new[] { value.ToString() };
        }

        private static string ToText(object value)
        {
            return value == null ? null : value.ToString();
        }
    }
}
