// Plain stand-in of the host program's postbox, which can't be had here: one postbox over one
// folder, one entry per file, the selection kept on the entries.
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace ECMCommander.Interfaces
{
    public class FolderPostbox : IPostboxControl
    {
        private List<FolderPostboxEntry> m_entries = new List<FolderPostboxEntry>();

        public FolderPostbox(string path)
        {
            Path = path;
            UpdatePostbox();
        }

        public string FileName => System.IO.Path.GetFileName(Path);

        public string Path { get; }

        public int LineCount => m_entries.Count;

        public int SelectedCount => SelectedEntries.Length;

        public IPostboxEntry[] Entries => m_entries.ToArray<IPostboxEntry>();

        public IPostboxEntry[] SelectedEntries => m_entries.Where(e => e.Selected).ToArray<IPostboxEntry>();

        public IPostboxEntry FocusedEntry => SelectedEntries.FirstOrDefault();

        /// <summary>Copies the file into the folder and shows it.</summary>
        public void InsertFile(string fileName)
        {
            File.Copy(fileName, System.IO.Path.Combine(Path, System.IO.Path.GetFileName(fileName)), true);
            UpdatePostbox();
        }

        /// <summary>Re-reads the folder; entries of files still there keep their selection.</summary>
        public void UpdatePostbox()
        {
            string[] files = Directory.Exists(Path) ? Directory.GetFiles(Path).OrderBy(f => f).ToArray() : new string[0];
            m_entries = files
                .Select(f => m_entries.FirstOrDefault(e => e.FileName == f) ?? new FolderPostboxEntry(this, f))
                .ToList();
        }

        public void SelectAll()
        {
            m_entries.ForEach(e => e.Selected = true);
        }

        public void SelectLine(int line, bool selected)
        {
            if (line >= 0 && line < m_entries.Count)
                m_entries[line].Selected = selected;
        }
    }

    public class FolderPostboxEntry : IPostboxEntry
    {
        private readonly FolderPostbox m_postbox;

        public FolderPostboxEntry(FolderPostbox postbox, string fileName)
        {
            m_postbox = postbox;
            FileName = fileName;
        }

        public string FileName { get; }

        public string Name => Path.GetFileName(FileName);

        public string Caption => Path.GetFileNameWithoutExtension(FileName);

        public bool Selected { get; set; }

        /// <summary>Deletes the file and drops the entry from its postbox.</summary>
        public void Delete()
        {
            File.Delete(FileName);
            m_postbox.UpdatePostbox();
        }
    }
}
