// Stand-in for the Swordfish.NET.Collections package, used by FenneMex's DataService, its file
// strategies and RalsaLio's view models. No registry serves it; this collection keeps its items
// under a lock, enumerates a snapshot, and raises collection changes on the thread that created it.
using System.Collections;
using System.Collections.Specialized;
using System.ComponentModel;

namespace Swordfish.NET.Collections;

public class ConcurrentObservableCollection<T> : IList<T>, IReadOnlyList<T>, INotifyCollectionChanged, INotifyPropertyChanged
{
    private readonly List<T> items;
    private readonly object gate = new();
    private readonly SynchronizationContext? context = SynchronizationContext.Current;

    public ConcurrentObservableCollection() => items = [];

    public ConcurrentObservableCollection(IEnumerable<T> collection) => items = [.. collection];

    public event NotifyCollectionChangedEventHandler? CollectionChanged;

    public event PropertyChangedEventHandler? PropertyChanged;

    public int Count { get { lock (gate) return items.Count; } }

    public bool IsReadOnly => false;

    public T this[int index]
    {
        get { lock (gate) return items[index]; }
        set
        {
            T old;
            lock (gate) { old = items[index]; items[index] = value; }
            Raise(new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Replace, value, old, index));
        }
    }

    public void Add(T item) => Insert(-1, item);

    public void Insert(int index, T item)
    {
        lock (gate)
        {
            if (index < 0) index = items.Count;
            items.Insert(index, item);
        }
        Raise(new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Add, item, index));
    }

    public bool Remove(T item)
    {
        int index;
        lock (gate)
        {
            index = items.IndexOf(item);
            if (index < 0) return false;
            items.RemoveAt(index);
        }
        Raise(new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Remove, item, index));
        return true;
    }

    public void RemoveAt(int index)
    {
        T item;
        lock (gate) { item = items[index]; items.RemoveAt(index); }
        Raise(new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Remove, item, index));
    }

    public void Clear()
    {
        lock (gate) items.Clear();
        Raise(new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Reset));
    }

    public bool Contains(T item) { lock (gate) return items.Contains(item); }

    public int IndexOf(T item) { lock (gate) return items.IndexOf(item); }

    public void CopyTo(T[] array, int arrayIndex) { lock (gate) items.CopyTo(array, arrayIndex); }

    public IEnumerator<T> GetEnumerator()
    {
        T[] snapshot;
        lock (gate) snapshot = [.. items];
        return ((IEnumerable<T>)snapshot).GetEnumerator();
    }

    IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();

    // A change made off the creating thread reaches listeners there as a reset, posted so that a
    // creating thread that waits for the workers is not blocked.
    private void Raise(NotifyCollectionChangedEventArgs e)
    {
        if (context is null || SynchronizationContext.Current == context)
        {
            CollectionChanged?.Invoke(this, e);
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(Count)));
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs("Item[]"));
            return;
        }
        context.Post(_ => Raise(new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Reset)), null);
    }
}
