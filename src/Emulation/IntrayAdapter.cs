/*
 * Exposes one IPostboxControl to scripts through lower-case methods that report counts, names and
 * entries, insert files and change the selection. Every member copes with a null postbox: counts
 * become 0, names become empty strings, lists become empty arrays and actions do nothing. Entries
 * reach scripts as IntrayDocument wrappers built fresh on each call, so two calls give different
 * objects for the same entry. For that reason selectDocument matches a wrapper back to its row by
 * the underlying entry, not by the wrapper.
 */
using ECMCommander.Interfaces;
using System.IO;
using System.Linq;

namespace ECMCommander.Scripting.JavaClient.Emulation
{
    public class IntrayAdapter
    {
        private readonly IPostboxControl m_postbox;

        public IntrayAdapter(IPostboxControl postbox)
        {
            m_postbox = postbox;
        }

        public IPostboxControl UnderlyingPostbox => m_postbox;

        public int getDocumentCount() => m_postbox?.LineCount ?? 0;

        public int getSelectionCount() => m_postbox?.SelectedCount ?? 0;

        /// <summary>
        /// A SelectedCount of 1 or more gives true; 0 or a missing postbox gives false.
        /// </summary>
        public bool hasSelection() => getSelectionCount() > 0;

        public string getName() => m_postbox?.FileName ?? string.Empty;

        public string getDirectory() => m_postbox?.Path ?? string.Empty;

        /// <summary>
        /// getOriginalName and getViewName both give the same file name as getName.
        /// </summary>
        public string getOriginalName() => getName();

        public string getViewName() => getName();

        public bool isShown() => m_postbox != null;

        public bool hasOcr() => false;

        public IntrayDocument getOcrDocument() => null;

        public string getScanProfileName() => string.Empty;

        public IntrayDocument[] getDocuments()
        {
            return (m_postbox?.Entries ?? new IPostboxEntry[0])
                .Select(e => new IntrayDocument(e))
                .ToArray();
        }

        public IntrayDocument[] getAllSelected()
        {
            return (m_postbox?.SelectedEntries ?? new IPostboxEntry[0])
                .Select(e => new IntrayDocument(e))
                .ToArray();
        }

        public IntrayDocument getFirstSelected()
        {
            IPostboxEntry entry = m_postbox?.SelectedEntries?.FirstOrDefault();
            return entry == null ? null : new IntrayDocument(entry);
        }

        public IntrayDocument insertFile(string fileName)
        {
            // Returns null for a missing postbox or an empty name without touching the control.
            if (m_postbox == null || string.IsNullOrEmpty(fileName))
                return null;

            m_postbox.InsertFile(fileName);
            // The returned document is built from the path alone and has no UnderlyingEntry, so
            // delete on it does nothing and selectDocument skips it; for example "scans\a.pdf"
            // gives the name "a.pdf" and the title "a".
            return new IntrayDocument
            {
                fileName = fileName,
                name = Path.GetFileName(fileName),
                title = Path.GetFileNameWithoutExtension(fileName)
            };
        }

        public void refresh()
        {
            m_postbox?.UpdatePostbox();
        }

        /// <summary>
        /// Same as refresh: both end in UpdatePostbox.
        /// </summary>
        public void refreshArchive()
        {
            refresh();
        }

        public void selectAll()
        {
            m_postbox?.SelectAll();
        }

        /// <summary>
        /// Clears each entry's Selected flag directly on the entry; with no entries the loop runs
        /// zero times.
        /// </summary>
        public void clearSelection()
        {
            if (m_postbox == null)
                return;

            foreach (IPostboxEntry entry in m_postbox.Entries ?? new IPostboxEntry[0])
                entry.Selected = false;
        }

        public void selectRow(int rowNo)
        {
            m_postbox?.SelectLine(rowNo, true);
        }

        /// <summary>
        /// Finds the row by reference identity and selects only the first match, so only a wrapper
        /// made from one of this postbox's own entries can select anything.
        /// </summary>
        public void selectDocument(IntrayDocument doc)
        {
            if (m_postbox == null || doc?.UnderlyingEntry == null)
                return;

            IPostboxEntry[] entries = m_postbox.Entries;
            for (int i = 0; i < entries.Length; i++)
            {
                if (ReferenceEquals(entries[i], doc.UnderlyingEntry))
                {
                    m_postbox.SelectLine(i, true);
                    return;
                }
            }
        }

        /// <summary>
        /// Calls selectDocument for each element; a null array, or null elements in it, are passed
        /// over without error.
        /// </summary>
        public void selectDocuments(IntrayDocument[] docs)
        {
            if (docs == null)
                return;

            foreach (IntrayDocument doc in docs)
                selectDocument(doc);
        }

        public string[] getColumnNames()
        {
            return new[] { "Name", "Extension", "FileName" };
        }

        /// <summary>
        /// These two give the same results as getAllSelected and getFirstSelected under other
        /// names.
        /// </summary>
        public System.Collections.Generic.IEnumerable<IntrayDocument> getAllSelectedArchiveElements()
        {
            return getAllSelected();
        }

        public IntrayDocument getFirstSelectedArchiveElement()
        {
            return getFirstSelected();
        }

        public void setSortColumn(string columnName, bool ascending)
        {
        }

        public void show()
        {
        }

        public void updateDefaultIndexing()
        {
        }
    }
}
