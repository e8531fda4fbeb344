/*
 * Represents one ribbon tab to scripts by id and title, writes title changes through to the
 * IRibbonTab, and answers visibility from an optional script callback.
 */
using ECMCommander.Interfaces;
using Jint.Native;
using Jint.Runtime;

namespace ECMCommander.Scripting.JavaClient.Ribbon
{
    public class RibbonScriptTab
    {
        /// <summary>
        /// Used by addBand, which forwards to the adapter with this tab's id.
        /// </summary>
        private readonly RibbonAdapter m_adapter;
        private object m_visibleCallback;
        private object m_scope;

        public RibbonScriptTab(string id, RibbonAdapter adapter, IRibbonTab underlyingTab = null)
        {
            m_adapter = adapter;
            UnderlyingTab = underlyingTab;
            Id = id;
            Title = underlyingTab?.Caption ?? id;
        }

        public IRibbonTab UnderlyingTab { get; }

        public string Id { get; }

        /// <summary>
        /// Stands before Title: Jint 2.10.4 takes the first property whose name matches but for
        /// the case of its first letter, so a script's "title" reaches setTitle.
        /// </summary>
        public string title
        {
            get => getTitle();
            set => setTitle(value);
        }

        public string Title { get; private set; }

        public string getId() { return Id; }

        public string getTitle() { return Title; }

        /// <summary>
        /// Only the caption changes; the tab's Name stays equal to the id, so lookups by id still
        /// find it.
        /// </summary>
        public void setTitle(string title)
        {
            Title = title;
            if (UnderlyingTab != null)
                UnderlyingTab.Caption = title;
        }

        public void setVisibleCallback(JsValue callback, JsValue thisObj)
        {
            m_visibleCallback = callback;
            m_scope = thisObj;
        }

        /// <summary>
        /// Runs the callback on every call, with the stored thisObj as this; no callback, or a
        /// result that is not a boolean, gives true.
        /// </summary>
        public bool isVisible()
        {
            if (m_visibleCallback is JsValue js)
            {
                JsValue result = m_scope is JsValue scope
                    ? js.Invoke(scope, Arguments.Empty)
                    : js.Invoke();
                return result.IsBoolean() ? result.AsBoolean() : true;
            }

            return true;
        }

        /// <summary>
        /// The adapter first creates this tab if the ribbon lacks it, and it registers the band.
        /// </summary>
        public RibbonScriptBand addBand(int pos, string newBandId)
        {
            return m_adapter.addBand(Id, pos, newBandId);
        }

        public string id => getId();
    }
}
