/*
 * Base view model that exposes the shared antenna's height, ice thickness, wind speed and wind
 * load specification, plus tube and material lists narrowed by a filter term. Antenna setters go
 * through SetPropertyValue, which records the prior value in a static dictionary shared by every
 * instance, applies the change, clears the formatted-value cache, notifies bindings and broadcasts
 * a refresh-all message. Each instance registers for refresh messages when constructed and
 * debounces them, so a burst yields one refresh. ViewModelLocator.AntennaDataService must be set
 * before construction.
 */
namespace RalsaLio.ViewModels;

public class YMViewModelBase : ObservableRecipient, INotifyDirtyData
{
    /// <summary>
    /// Debounce window, in milliseconds, for the message handlers below.
    /// </summary>
    protected const int DebounceDelay = 50;

    /// <summary>
    /// One instance of each message is reused for every send, because the handlers never read the
    /// message.
    /// </summary>
    private static readonly RefreshAllMessage RefreshAllMessageInstance = new();
    private static readonly RefreshTubingMessage RefreshTubingMessageInstance = new();
    private static readonly RefreshMaterialMessage RefreshMaterialMessageInstance = new();
    /// <summary>
    /// Static, so all view models share it: keys are "FullTypeName:Property", and values are the
    /// property's value before its first recorded change.
    /// </summary>
    private static readonly ConcurrentDictionary<string, object> Changes = new();
    /// <summary>
    /// Per-instance cache of formatted strings, keyed by type name and hash or by a caller key;
    /// every SetPropertyValue call empties it.
    /// </summary>
    private readonly ConcurrentDictionary<string, (object Value, string FormattedValue)>
        formattedValueCache = new();
    private WindLoadSpecification selectedWindLoadSpecification;
    private string filterTerm;
    private List<Tube> filteredTubes;
    private List<Material> filteredMaterials;

    private CancellationTokenSource refreshTubingCts;
    private CancellationTokenSource refreshMaterialCts;
    private CancellationTokenSource refreshAllCts;

    public event PropertyChangedEventHandler DirtyStatusChanged;

    public static IReadOnlyCollection<Shape> Shapes => Shape.List;

    /// <summary>
    /// Gets the available load specifications to choose from.
    /// </summary>
    public static List<WindLoadSpecification> WindLoadSpecifications => (List<WindLoadSpecification>)EnumExtension.ToEnumerable<WindLoadSpecification>();

    public YMViewModelBase()
    {
        AntennaDataService = ViewModelLocator.AntennaDataService;

        // Start unfiltered, because the filter term stays null until FilterTerm is first set.
        filteredTubes = AntennaDataService.Tubes.ToList();
        filteredMaterials = AntennaDataService.Materials.ToList();

        InitializeMessenger();
    }

    public string FilterTerm
    {
        get => filterTerm;
        set
        {
            // Null becomes empty so the Contains calls get a term, and an empty term matches every
            // tube and material.
            filterTerm = value ?? string.Empty;
            // Case-insensitive substring match, on names for tubes and on Description() for
            // materials; for example, "ALU" keeps a material whose description contains "alu".
            FilteredTubes = Tubes.Where(x => x.Name.Contains(filterTerm, StringComparison.InvariantCultureIgnoreCase)).ToList();
            FilteredMaterials = Materials.Where(x => x.Description().Contains(filterTerm, StringComparison.InvariantCultureIgnoreCase)).ToList();

            OnPropertyChanged();
            RefreshAll();
        }
    }

    public ConcurrentObservableCollection<Tube> Tubes => AntennaDataService.Tubes;

    public List<Tube> FilteredTubes
    {
        get => filteredTubes;
        private set
        {
            filteredTubes = value;
            OnPropertyChanged();
        }
    }

    public List<Material> FilteredMaterials
    {
        get => filteredMaterials;
        private set
        {
            filteredMaterials = value;
            OnPropertyChanged();
        }
    }

    public ObservableCollection<Material> Materials => [.. AntennaDataService.Materials];

    public bool IsLicensed => AntennaDataService.IsLicensed;

    public WindLoadSpecification SelectedWindLoadSpecification
    {
        get => Antenna.WindLoadSpecification;
        set
        {
            if (Antenna.WindLoadSpecification != value)
            {
                selectedWindLoadSpecification = value;
                SetPropertyValue(this, value, () => _ = Antenna.WithWindLoadSpecification(selectedWindLoadSpecification));
            }
        }
    }

    public Length Height
    {
        get => Antenna.Height;
        // No equality guard, so setting the same height still runs change tracking and a refresh
        // broadcast.
        set => SetPropertyValue(this, value, () => _ = Antenna.WithHeight(value));
    }

    public Length IceThickness
    {
        get => Antenna.IceThickness;
        set
        {
            // Non-licensed users are allowed to add up to 1/10 inch only
            if (!IsLicensed && value > Length.FromInches(0.1))
            {
                // A 0.25 in entry is stored and tracked as 0.1 in.
                value = Length.FromInches(0.1);
            }

            SetPropertyValue(this, value, () => _ = Antenna.WithIceThickness(value));
        }
    }

    public Speed WindSpeed
    {
        get => Antenna.WindSpeed;
        set
        {
            // Non-licensed users are allowed to add up to 40 mph only
            if (!IsLicensed && value > Speed.FromMilesPerHour(40))
            {
                // A 55 mph entry becomes 40 mph before change tracking sees it.
                value = Speed.FromMilesPerHour(40);
            }

            SetPropertyValue(this, value, () => _ = Antenna.WithWindSpeed(value));
        }
    }

    public bool HasChangedData => !Changes.IsEmpty;

    internal Antenna Antenna => AntennaDataService.Antenna;

    protected IDataService<Antenna> AntennaDataService { get; }

    public void RefreshAll()
    {
        OnPropertyChanged(string.Empty);
    }

    public void SendRefreshAllMessage()
    {
        Messenger.Send(RefreshAllMessageInstance);
    }

    public void SendRefreshTubingMessage()
    {
        Messenger.Send(RefreshTubingMessageInstance);
    }

    public void SendRefreshMaterialMessage()
    {
        Messenger.Send(RefreshMaterialMessageInstance);
    }

    public object GetChangedData(string propertyName)
    {
        if (string.IsNullOrEmpty(propertyName))
        {
            return null;
        }

        // Looked up under the "TypeName:PropertyName" key that CheckDataChange stores.
        string key = $"{GetType()}:{propertyName}";
        // Returns the value from before the first change, or null when the property has no entry.
        return !Changes.ContainsKey(key) ? null : Changes[key];
    }

    public void ClearChangedData()
    {
        // Clears the entries of every view model, not only this one, then signals the dirty state
        // and refreshes all bindings.
        Changes.Clear();
        RaiseDataChanged(string.Empty);
        RefreshAll();
    }

    protected void SetPropertyValue(object source, object newValue, Action setValue, [CallerMemberName] string propertyName = null)
    {
        // Must run before setValue, because it reads the property's current value as the original;
        // after the change it would store the new value instead.
        CheckDataChange(source, propertyName, newValue);

        setValue();
        // Cached strings may describe the antenna as it was, so they are dropped before bindings
        // re-read.
        ClearFormattedValueCache();
        OnPropertyChanged(propertyName);
        // Tells other view models to refresh; their handlers wait out the debounce window.
        SendRefreshAllMessage();
    }
    
    /// <summary>
    /// Gets a formatted value from cache or computes it if not cached
    /// </summary>
    protected string GetCachedFormattedValue<T>(T value, Func<T, string> formatFunc, string cacheKey = null)
        where T : struct
    {
        // The default key is the type name plus the hash; two values that share a hash share one
        // slot, and the equality check below makes each recompute and overwrite the other.
        cacheKey ??= $"{typeof(T).Name}:{value.GetHashCode()}";

        // Use TryGetValue pattern which is faster than multiple dictionary lookups
        if (formattedValueCache.TryGetValue(cacheKey, out (object Value, string FormattedValue) cached) && 
            cached.Value is T cachedValue &&
            EqualityComparer<T>.Default.Equals(cachedValue, value))
        {
            return cached.FormattedValue;
        }

        // Format the value and cache it
        string formatted = formatFunc(value);
        formattedValueCache[cacheKey] = (value, formatted);
        
        return formatted;
    }

    protected void ClearFormattedValueCache()
    {
        formattedValueCache.Clear();
    }

    private void CheckDataChange(object source, string propertyName, object newPropertyValue)
    {
        if (string.IsNullOrWhiteSpace(propertyName))
        {
            return;
        }

        string key = $"{source.GetType()}:{propertyName}";

        // An entry that already exists holds the original value, so it is removed only when the
        // edit returns the property to that value. An element or boom changed in place is still
        // the stored instance, which is no return to the original.
        if (Changes.ContainsKey(key))
        {
            // Boxed values are distinct objects, so Equals decides: a height change from 10 to 12
            // stores 10, and a later set whose value Equals 10 removes the entry.
            if (!ReferenceEquals(Changes[key], newPropertyValue) && Changes[key].Equals(newPropertyValue))
            {
                _ = Changes.TryRemove(key, out _);
                RaiseDataChanged(propertyName);
            }
        }
        else
        {
            // TryAdd fails only if another thread added the key after the ContainsKey check; the
            // stored value is the property's current, pre-change value.
            if (!Changes.TryAdd(key, TestAndCastClassProperty(source.GetType(), propertyName)))
            {
                throw new ArgumentException("Unable to add specified property to the changed data dictionary.");
            }

            RaiseDataChanged(propertyName);
        }
    }

    /// <summary>
    /// Reads the named public property from this instance by reflection; a blank name, or a name
    /// that is not a public property of the given type, gives null.
    /// </summary>
    private object TestAndCastClassProperty(Type myType, string property)
    {
        if (string.IsNullOrWhiteSpace(property))
        {
            return null;
        }

        PropertyInfo propertyInfo = myType.GetProperty(property);
        if (propertyInfo == null)
        {
            return null;
        }

        return propertyInfo.GetValue(this, null);
    }

    private void RaiseDataChanged(string propertyName)
    {
        DirtyStatusChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        OnPropertyChanged(nameof(HasChangedData));
    }

    private void InitializeMessenger()
    {
        Messenger.Register<RefreshAllMessage>(this, (r, message) => ReceiveRefreshAllMessage());
        Messenger.Register<RefreshTubingMessage>(this, (r, message) => ReceiveRefreshTubingMessage());
        Messenger.Register<RefreshMaterialMessage>(this, (r, message) => ReceiveRefreshMaterialMessage());
        Messenger.Register<ChangeAntennaMessage>(this, (r, message) => ReceiveAntennaMessage());
    }

    // Debounce the refresh all message to prevent constant refreshing.
    internal virtual async void ReceiveRefreshAllMessage()
    {
        // Async void, so the messenger's synchronous callback can start the awaitable debounce
        // below.
        await ReceiveRefreshAllMessageAsync();
    }
    
    internal virtual async Task ReceiveRefreshAllMessageAsync()
    {
        // Cancelling the pending delay makes it throw TaskCanceledException, so messages at 0, 20
        // and 40 ms give one refresh about 90 ms in.
        refreshAllCts?.Cancel();
        refreshAllCts?.Dispose();
        refreshAllCts = new CancellationTokenSource();

        try
        {
            await Task.Delay(DebounceDelay, refreshAllCts.Token);
            RefreshAll();
        }
        catch (TaskCanceledException) { /* Operation was cancelled */ }
    }

    internal virtual async void ReceiveRefreshTubingMessage()
    {
        refreshTubingCts?.Cancel();
        refreshTubingCts?.Dispose();
        refreshTubingCts = new CancellationTokenSource();

        try
        {
            await Task.Delay(DebounceDelay, refreshTubingCts.Token);
            // Reapplies the current filter to the updated tube list; filterTerm may still be null
            // here.
            FilteredTubes = Tubes.Where(x => x.Name.Contains(filterTerm ?? string.Empty, StringComparison.InvariantCultureIgnoreCase)).ToList();
            RefreshAll();
        }
        catch (TaskCanceledException) { /* Operation was cancelled */ }
    }

    internal virtual async void ReceiveRefreshMaterialMessage()
    {
        refreshMaterialCts?.Cancel();
        refreshMaterialCts?.Dispose();
        refreshMaterialCts = new CancellationTokenSource();

        try
        {
            await Task.Delay(DebounceDelay, refreshMaterialCts.Token);
            FilteredMaterials = Materials.Where(x => x.Description().Contains(filterTerm ?? string.Empty, StringComparison.InvariantCultureIgnoreCase)).ToList();
            RefreshAll();
        }
        catch (TaskCanceledException) { /* Operation was cancelled */ }
    }

    internal virtual void ReceiveAntennaMessage()
    {
        RefreshAll();
    }

    internal void RefreshAfterSave()
    {
        // Reassigning the trimmed term reruns both filters and refreshes every binding.
        FilterTerm = FilterTerm == null ? string.Empty : FilterTerm.Trim();
    }

    protected async void SaveMaterialsAndTubingAsync()
    {
        // Async void, so callers cannot await the save.
        await AntennaDataService.SaveMaterialsAndTubing();
    }
}
