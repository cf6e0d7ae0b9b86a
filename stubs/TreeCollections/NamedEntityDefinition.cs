// Stand-in for the package TreeCollections (used by 001_FenneMex: SectionEntityDefinition, SectionNode).
namespace TreeCollections;

/// <summary>
/// Tells a tree how to read an item's identity: its Id (unique in a tree) and its name (checked for
/// duplicates among siblings with the given comparer).
/// </summary>
public class NamedEntityDefinition<TId, TItem>
{
    private readonly Func<TItem, TId> getId;
    private readonly Func<TItem, string> getName;

    public NamedEntityDefinition(Func<TItem, TId> getId, Func<TItem, string> getName, IEqualityComparer<string> nameComparer)
    {
        this.getId = getId ?? throw new ArgumentNullException(nameof(getId));
        this.getName = getName ?? throw new ArgumentNullException(nameof(getName));
        NameComparer = nameComparer ?? StringComparer.Ordinal;
    }

    public IEqualityComparer<TId> IdComparer { get; } = EqualityComparer<TId>.Default;

    public IEqualityComparer<string> NameComparer { get; }

    public TId GetId(TItem item) => getId(item);

    public string GetName(TItem item) => getName(item);
}
