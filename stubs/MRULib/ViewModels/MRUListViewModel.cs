// Stand-in for the MRULib package (used by RalsaLio's MainWindowViewModel and main window).
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using MRULib.MRU.Enums;
using MRULib.MRU.Interfaces;

namespace MRULib.MRU.ViewModels;

public class MRUEntryViewModel(string pathFileName, int isPinned, DateTime lastUpdate) : IMRUEntryViewModel
{
    private int isPinned = isPinned;
    private DateTime lastUpdate = lastUpdate;

    public event PropertyChangedEventHandler? PropertyChanged;

    public string PathFileName { get; } = pathFileName;

    public int IsPinned
    {
        get => isPinned;
        set => Set(ref isPinned, value);
    }

    public DateTime LastUpdate
    {
        get => lastUpdate;
        set => Set(ref lastUpdate, value);
    }

    private void Set<T>(ref T field, T value, [CallerMemberName] string? name = null)
    {
        if (!EqualityComparer<T>.Default.Equals(field, value))
        {
            field = value;
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(name));
        }
    }
}

public class MRUListViewModel : IMRUListViewModel
{
    private readonly ObservableCollection<KeyValuePair<string, IMRUEntryViewModel>> entries = [];

    public MRUListViewModel() => Entries = new(entries);

    public ReadOnlyObservableCollection<KeyValuePair<string, IMRUEntryViewModel>> Entries { get; }

    public int MaxMruEntryCount { get; set; } = 20;

    public void UpdateEntry(string pathFileName)
    {
        if (string.IsNullOrEmpty(pathFileName))
        {
            return;
        }

        if (Find(pathFileName) is { } entry)
        {
            entry.LastUpdate = DateTime.Now;
        }
        else
        {
            entries.Insert(0, new(pathFileName, new MRUEntryViewModel(pathFileName, 0, DateTime.Now)));
        }

        Arrange();
    }

    /// <summary>Adds an entry as read from a file (pinned number and time kept).</summary>
    public void AddEntry(string pathFileName, int isPinned, DateTime lastUpdate)
    {
        if (!string.IsNullOrEmpty(pathFileName) && Find(pathFileName) == null)
        {
            entries.Add(new(pathFileName, new MRUEntryViewModel(pathFileName, isPinned, lastUpdate)));
        }
    }

    public void RemoveEntry(IMRUEntryViewModel? entry)
    {
        int index = IndexOf(entry);
        if (index >= 0)
        {
            entries.RemoveAt(index);
            Arrange();
        }
    }

    public void PinUnpinEntry(bool pin, IMRUEntryViewModel? entry)
    {
        if (entry is not MRUEntryViewModel item || IndexOf(item) < 0 || (item.IsPinned != 0) == pin)
        {
            return;
        }

        item.IsPinned = pin ? Pinned().Count + 1 : 0;
        Arrange();
    }

    public void MovePinnedEntry(MoveMRUItem direction, IMRUEntryViewModel? entry)
    {
        var pinned = Pinned();
        int index = pinned.FindIndex(e => ReferenceEquals(e, entry));
        int other = direction == MoveMRUItem.UP ? index - 1 : index + 1;
        if (index < 0 || other < 0 || other >= pinned.Count)
        {
            return;
        }

        (pinned[index], pinned[other]) = (pinned[other], pinned[index]);
        for (int i = 0; i < pinned.Count; i++)
        {
            pinned[i].IsPinned = i + 1;
        }

        Arrange();
    }

    private MRUEntryViewModel? Find(string pathFileName) => entries
        .Select(e => e.Value).OfType<MRUEntryViewModel>()
        .FirstOrDefault(e => string.Equals(e.PathFileName, pathFileName, StringComparison.OrdinalIgnoreCase));

    private int IndexOf(IMRUEntryViewModel? entry)
    {
        for (int i = 0; i < entries.Count; i++)
        {
            if (ReferenceEquals(entries[i].Value, entry))
            {
                return i;
            }
        }

        return -1;
    }

    private List<MRUEntryViewModel> Pinned() => entries
        .Select(e => e.Value).OfType<MRUEntryViewModel>()
        .Where(e => e.IsPinned != 0).OrderBy(e => e.IsPinned).ToList();

    /// <summary>
    /// Renumbers the pinned entries 1..n, drops the oldest unpinned entries past MaxMruEntryCount
    /// and puts the collection in display order (pinned first, then newest first).
    /// </summary>
    internal void Arrange()
    {
        var pinned = Pinned();
        for (int i = 0; i < pinned.Count; i++)
        {
            pinned[i].IsPinned = i + 1;
        }

        var unpinned = entries.Where(e => e.Value.IsPinned == 0).OrderByDescending(e => e.Value.LastUpdate).ToList();
        foreach (var stale in unpinned.Skip(Math.Max(0, MaxMruEntryCount)))
        {
            entries.RemoveAt(IndexOf(stale.Value));
        }

        var ordered = pinned.Cast<IMRUEntryViewModel>().Concat(unpinned.Take(Math.Max(0, MaxMruEntryCount)).Select(e => e.Value)).ToList();
        for (int i = 0; i < ordered.Count; i++)
        {
            int current = IndexOf(ordered[i]);
            if (current != i)
            {
                entries.Move(current, i);
            }
        }
    }
}
