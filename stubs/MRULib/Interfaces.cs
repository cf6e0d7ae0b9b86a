// Stand-in for the MRULib package (used by RalsaLio's MainWindowViewModel and main window).
using System.Collections.ObjectModel;
using System.ComponentModel;
using MRULib.MRU.Enums;

namespace MRULib.MRU.Interfaces;

/// <summary>One recent file.</summary>
public interface IMRUEntryViewModel : INotifyPropertyChanged
{
    string PathFileName { get; }

    /// <summary>0 when not pinned; pinned entries are numbered 1, 2, ... in their order at the top of the list.</summary>
    int IsPinned { get; }

    DateTime LastUpdate { get; }
}

/// <summary>The recent-files list: pinned entries first in pin order, then the others, newest first.</summary>
public interface IMRUListViewModel
{
    /// <summary>The entries keyed by path, in display order; the UI binds to this collection.</summary>
    ReadOnlyObservableCollection<KeyValuePair<string, IMRUEntryViewModel>> Entries { get; }

    /// <summary>Most unpinned entries kept; older ones drop off.</summary>
    int MaxMruEntryCount { get; set; }

    /// <summary>Adds the file, or marks an existing entry as just used.</summary>
    void UpdateEntry(string pathFileName);

    void RemoveEntry(IMRUEntryViewModel? entry);

    /// <summary>true pins the entry (last among the pinned), false unpins it.</summary>
    void PinUnpinEntry(bool pin, IMRUEntryViewModel? entry);

    /// <summary>Moves a pinned entry one place up or down among the pinned entries.</summary>
    void MovePinnedEntry(MoveMRUItem direction, IMRUEntryViewModel? entry);
}
