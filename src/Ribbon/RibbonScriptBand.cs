using ECMCommander.Interfaces;

namespace ECMCommander.Scripting.JavaClient.Ribbon
{
    /// <summary>
    /// Script wrapper for a ribbon group; the lowercase members give scripts property syntax.
    /// </summary>
    public class RibbonScriptBand
    {
        public RibbonScriptBand(string id, string tabId, IRibbonGroup underlyingGroup = null)
        {
            Id = id;
            TabId = tabId;
            UnderlyingGroup = underlyingGroup;
            // Title starts from the group caption, or from the id when there is no group.
            Title = underlyingGroup?.Caption ?? id;
        }

        public IRibbonGroup UnderlyingGroup { get; }

        public string Id { get; }

        public string TabId { get; }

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

        public string getTabId() { return TabId; }

        public string getTitle() { return Title; }

        /// <summary>
        /// Writes through to the group so the visible caption follows.
        /// </summary>
        public void setTitle(string title)
        {
            Title = title;
            if (UnderlyingGroup != null)
                UnderlyingGroup.Caption = title;
        }

        public string id => getId();

        public string tabId => getTabId();
    }
}
