/*
 * Represents one ribbon button to scripts: its ids, title and tooltip, with title and tooltip
 * written through to the IRibbonButton when there is one. Script functions are kept as JsValue and
 * run on demand. execute runs the click callback that RibbonAdapter.addButton hooks to the button,
 * and isEnabled asks the enabled callback. Both callbacks run with no arguments and with the last
 * scope passed to either setter as this.
 */
using ECMCommander.Interfaces;
using Jint.Native;
using Jint.Runtime;
using System.Drawing;

namespace ECMCommander.Scripting.JavaClient.Ribbon
{
    public class RibbonScriptButton
    {
        /// <summary>
        /// Held as object and checked for JsValue at call time; until setCallback runs, execute
        /// does nothing.
        /// </summary>
        private object m_callbackFunction;
        private object m_enabledCallback;
        private object m_scope;
        /// <summary>
        /// Starts true, so a button counts as enabled until setEnabled(false) is called or its
        /// callback says otherwise.
        /// </summary>
        private bool m_enabled = true;
        /// <summary>
        /// The tile flag, ordinal and priority are only stored and reported; nothing here passes
        /// them to the button.
        /// </summary>
        private bool m_asTile;
        private int m_ordinal;
        private int m_priority;
        private string m_title;
        private string m_tooltip;
        private readonly JintCache m_cache;

        public RibbonScriptButton(string id, string bandId, string tabId, IRibbonButton underlyingButton = null)
            : this(id, bandId, tabId, underlyingButton, null)
        {
        }

        public RibbonScriptButton(
            string id,
            string bandId,
            string tabId,
            IRibbonButton underlyingButton,
            JintCache cache)
        {
            Id = id;
            BandId = bandId;
            TabId = tabId;
            UnderlyingButton = underlyingButton;
            m_cache = cache;
            // The title starts from the button's caption, or from the id when there is no button;
            // without a button the tooltip starts as null.
            m_title = underlyingButton?.Caption ?? id;
            m_tooltip = underlyingButton?.Tooltip;
        }

        public IRibbonButton UnderlyingButton { get; }

        public string Id { get; }

        public string BandId { get; }

        public string TabId { get; }

        public void asTile(bool value)
        {
            m_asTile = value;
        }

        public bool isTile()
        {
            return m_asTile;
        }

        public string getBandId() { return BandId; }

        public string getId() { return Id; }

        public int getOrdinal() { return m_ordinal; }

        public int getPriority() { return m_priority; }

        public string getTabId() { return TabId; }

        public string getTitle() { return m_title; }

        public string getTooltip() { return m_tooltip; }

        /// <summary>
        /// Both parts must agree: setEnabled(true) with a callback returning false gives false, and
        /// a callback returning undefined counts as true.
        /// </summary>
        public bool isEnabled()
        {
            return m_enabled && EvaluateEnabledCallback();
        }

        public void execute()
        {
            if (m_callbackFunction is JsValue js)
            {
                if (m_scope is JsValue scope)
                    js.Invoke(scope, Arguments.Empty);
                else
                    js.Invoke();
            }
        }

        /// <summary>
        /// Tagging the button with this wrapper makes a later addButton for the same button return
        /// this same object.
        /// </summary>
        public void setCallback(JsValue func, JsValue scope)
        {
            m_callbackFunction = func;
            m_scope = scope;
            if (UnderlyingButton != null)
                UnderlyingButton.Tag = this;
        }

        public void setEnabledCallback(JsValue func, JsValue scope)
        {
            m_enabledCallback = func;
            m_scope = scope;
        }

        /// <summary>
        /// Mirrors the flag onto the button's Visible property.
        /// </summary>
        public void setEnabled(bool enabled)
        {
            m_enabled = enabled;
            if (UnderlyingButton != null)
                UnderlyingButton.Visible = enabled;
        }

        /// <summary>
        /// Needs both a button and a cache; a path that does not resolve leaves the current images
        /// in place, and a resolved image is used at both sizes.
        /// </summary>
        public void setIcon(string iconPath)
        {
            if (UnderlyingButton == null || m_cache == null)
                return;

            Image image = m_cache.ResolveImage(iconPath);
            if (image != null)
            {
                UnderlyingButton.SmallImage = image;
                UnderlyingButton.LargeImage = image;
            }
        }

        public void setOrdinal(int ordinal) { m_ordinal = ordinal; }

        public void setPriority(int priority) { m_priority = priority; }

        public void setTitle(string title)
        {
            m_title = title;
            if (UnderlyingButton != null)
                UnderlyingButton.Caption = title;
        }

        public void setTooltip(string tooltip)
        {
            m_tooltip = tooltip;
            if (UnderlyingButton != null)
                UnderlyingButton.Tooltip = tooltip;
        }

        /// <summary>
        /// No callback, or a result that is not a boolean, counts as enabled.
        /// </summary>
        private bool EvaluateEnabledCallback()
        {
            if (m_enabledCallback is JsValue js)
            {
                JsValue result = m_scope is JsValue scope
                    ? js.Invoke(scope, Arguments.Empty)
                    : js.Invoke();
                return result.IsBoolean() ? result.AsBoolean() : true;
            }

            return true;
        }

        /// <summary>
        /// The lower-case properties route through the get and set methods, so assigning title or
        /// tooltip also updates the button.
        /// </summary>
        public string id => getId();

        public int ordinal
        {
            get => getOrdinal();
            set => setOrdinal(value);
        }

        public int priority
        {
            get => getPriority();
            set => setPriority(value);
        }

        public string tabId => getTabId();

        public string title
        {
            get => getTitle();
            set => setTitle(value);
        }

        public string tooltip
        {
            get => getTooltip();
            set => setTooltip(value);
        }
    }
}
