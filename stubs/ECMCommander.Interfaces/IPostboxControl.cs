// Stand-in for the postbox (inbox) interfaces of the host program's interface assembly, which
// can't be had here: only the members this library calls.
namespace ECMCommander.Interfaces
{
    /// <summary>One inbox tab of the host app.</summary>
    public interface IPostboxControl
    {
        string FileName { get; }

        string Path { get; }

        int LineCount { get; }

        int SelectedCount { get; }

        IPostboxEntry[] Entries { get; }

        IPostboxEntry[] SelectedEntries { get; }

        IPostboxEntry FocusedEntry { get; }

        void InsertFile(string fileName);

        void UpdatePostbox();

        void SelectAll();

        void SelectLine(int line, bool selected);
    }

    /// <summary>One document in an inbox.</summary>
    public interface IPostboxEntry
    {
        string FileName { get; }

        string Name { get; }

        string Caption { get; }

        bool Selected { get; set; }

        void Delete();
    }
}
