// Stand-in for the package TreeCollections (used by 001_FenneMex: SectionNode and the section sets built on it).
using System.Collections;
using TreeCollections.Axes;

namespace TreeCollections;

/// <summary>
/// A node of a mutable tree of entities. Each node holds one item and an ordered list of children.
/// A node without a parent is the root of its own tree; detaching a node makes it such a root, and
/// only a root can be attached under another node. Root and Level are worked out from the parent
/// links, so they stay right for a whole subtree after any move. Enumerating a node yields the node
/// itself and then its descendants in pre-order. Nodes compare by reference.
/// </summary>
public abstract class MutableEntityTreeNode<TNode, TId, TItem> : IEnumerable<TNode>
    where TNode : MutableEntityTreeNode<TNode, TId, TItem>
{
    private readonly List<TNode> children = [];
    private readonly NamedEntityDefinition<TId, TItem> definition;
    private readonly ErrorCheckOptions checkOptions;

    /// <summary>Creates the root of a new tree.</summary>
    protected MutableEntityTreeNode(NamedEntityDefinition<TId, TItem> definition, TItem item, ErrorCheckOptions checkOptions)
    {
        ArgumentNullException.ThrowIfNull(definition);
        ArgumentNullException.ThrowIfNull(item);
        this.definition = definition;
        this.checkOptions = checkOptions;
        Item = item;
        Children = children.AsReadOnly();
    }

    /// <summary>
    /// Creates a node for <see cref="Create"/>: it takes the parent's definition and options and
    /// points at the parent; the adding method then places it in the parent's children.
    /// </summary>
    protected MutableEntityTreeNode(TItem item, TNode parent)
    {
        ArgumentNullException.ThrowIfNull(item);
        ArgumentNullException.ThrowIfNull(parent);
        definition = parent.definition;
        checkOptions = parent.checkOptions;
        Item = item;
        Parent = parent;
        Children = children.AsReadOnly();
    }

    public TItem Item { get; }

    public TId Id => definition.GetId(Item);

    public TNode? Parent { get; private set; }

    public IReadOnlyList<TNode> Children { get; }

    public TNode Root => SelectPathUpward().Last();

    /// <summary>0 at the root, one more for each step down.</summary>
    public int Level => SelectAncestorsUpward().Count();

    public bool IsRoot => Parent is null;

    public bool IsLeaf => children.Count == 0;

    public TNode? PreviousSibling => SiblingAt(-1);

    public TNode? NextSibling => SiblingAt(1);

    private TNode This => (TNode)this;

    /// <summary>Makes the node subclass for an item added under a parent.</summary>
    protected abstract TNode Create(TItem item, TNode parent);

    #region Axes
    /// <summary>This node, then its parent, up to the root.</summary>
    public IEnumerable<TNode> SelectPathUpward() => Traversal.Upward(This, n => n.Parent);

    /// <summary>The parent, then its parent, up to the root; empty at the root.</summary>
    public IEnumerable<TNode> SelectAncestorsUpward() => Traversal.Upward(Parent, n => n.Parent);

    /// <summary>The subtree below this node in pre-order, without this node.</summary>
    public IEnumerable<TNode> SelectDescendants() => Traversal.PreOrder(This, n => n.children).Skip(1);

    public IEnumerator<TNode> GetEnumerator() => Traversal.PreOrder(This, n => n.children).GetEnumerator();

    IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
    #endregion

    #region Changes
    /// <summary>Adds a new child holding the item, at the end or at the index; returns it.</summary>
    public TNode AddChild(TItem item, int? index = null)
    {
        var child = Create(item, This);
        children.Insert(index ?? children.Count, child);
        return child;
    }

    /// <summary>Attaches a root (a detached node with its subtree) as a child, at the end or at the index.</summary>
    public TNode AttachChild(TNode node, int? index = null)
    {
        ArgumentNullException.ThrowIfNull(node);
        if (!node.IsRoot)
            throw new InvalidOperationException("Only a root node can be attached; detach it first.");
        if (ReferenceEquals(node, Root))
            throw new InvalidOperationException("A node cannot be attached beneath itself or its descendants.");
        children.Insert(index ?? children.Count, node);
        node.Parent = This;
        return node;
    }

    /// <summary>Attaches a root as the sibling just before this node.</summary>
    public TNode AttachAtPositionBefore(TNode node) => RequireParent().AttachChild(node, IndexInParent());

    /// <summary>Attaches a root as the sibling just after this node.</summary>
    public TNode AttachAtPositionAfter(TNode node) => RequireParent().AttachChild(node, IndexInParent() + 1);

    /// <summary>Cuts this node and its subtree off its parent; it becomes a root. A root stays as it is.</summary>
    public TNode Detach()
    {
        if (Parent is not null)
        {
            Parent.children.Remove(This);
            Parent = null;
        }

        return This;
    }

    /// <summary>
    /// Detaches the descendants that match, each with its subtree (a match inside a detached
    /// subtree goes with it), and returns them in pre-order.
    /// </summary>
    public IReadOnlyList<TNode> DetachWhere(Func<TNode, bool> predicate)
    {
        ArgumentNullException.ThrowIfNull(predicate);
        var matches = SelectDescendants().Where(predicate).ToList();
        var detached = matches.Where(m => !m.SelectAncestorsUpward().Any(matches.Contains)).ToList();
        detached.ForEach(n => n.Detach());
        return detached;
    }

    /// <summary>Detaches all children, each with its subtree, and returns them in their order.</summary>
    public IReadOnlyList<TNode> DetachChildren()
    {
        var detached = children.ToList();
        detached.ForEach(n => n.Detach());
        return detached;
    }

    /// <summary>Moves this node (with its subtree) to be the sibling just before the node with the Id in the same tree.</summary>
    public void MoveToPositionBefore(TId targetId) => MoveBeside(targetId, after: false);

    /// <summary>Moves this node (with its subtree) to be the sibling just after the node with the Id in the same tree.</summary>
    public void MoveToPositionAfter(TId targetId) => MoveBeside(targetId, after: true);

    /// <summary>Moves this node (with its subtree) to be the last child of the node with the Id in the same tree.</summary>
    public void MoveToParent(TId parentId)
    {
        var target = FindMoveTarget(parentId);
        Detach();
        target.AttachChild(This);
    }

    /// <summary>Puts the children in ascending order of the key read from their items; equal keys keep their order.</summary>
    public void OrderChildrenAscending<TKey>(Func<TItem, TKey> keySelector)
    {
        ArgumentNullException.ThrowIfNull(keySelector);
        var ordered = children.OrderBy(c => keySelector(c.Item)).ToList();
        children.Clear();
        children.AddRange(ordered);
    }
    #endregion

    /// <summary>
    /// Checks this node where it stands against the checks the tree was made with: no sibling with
    /// an equal name, no other node in the tree with an equal Id. True when none is broken.
    /// </summary>
    protected virtual bool OnAddCanProceed()
    {
        var name = definition.GetName(Item);
        if (checkOptions.HasFlag(ErrorCheckOptions.SiblingNameDuplicates) && Parent is not null &&
            Parent.children.Any(s => !ReferenceEquals(s, this) && definition.NameComparer.Equals(definition.GetName(s.Item), name)))
            return false;

        var id = Id;
        return !checkOptions.HasFlag(ErrorCheckOptions.TreeIdDuplicates) ||
               !Root.Any(n => !ReferenceEquals(n, this) && definition.IdComparer.Equals(n.Id, id));
    }

    private TNode? SiblingAt(int offset)
    {
        if (Parent is null) return null;
        var index = IndexInParent() + offset;
        return index >= 0 && index < Parent.children.Count ? Parent.children[index] : null;
    }

    private int IndexInParent() => Parent is null ? -1 : Parent.children.IndexOf(This);

    private TNode RequireParent() =>
        Parent ?? throw new InvalidOperationException("A root node has no siblings.");

    private void MoveBeside(TId targetId, bool after)
    {
        var target = FindMoveTarget(targetId);
        if (ReferenceEquals(target, this)) return;
        if (target.IsRoot)
            throw new InvalidOperationException("A node cannot be placed beside the root.");
        Detach();
        if (after)
            target.AttachAtPositionAfter(This);
        else
            target.AttachAtPositionBefore(This);
    }

    /// <summary>The node with the Id in this node's tree, which must lie outside this node's subtree (itself allowed for sibling moves).</summary>
    private TNode FindMoveTarget(TId id)
    {
        var target = Root.FirstOrDefault(n => definition.IdComparer.Equals(n.Id, id))
                     ?? throw new InvalidOperationException($"No node with Id {id} in this tree.");
        if (!ReferenceEquals(target, this) && target.SelectAncestorsUpward().Contains(This))
            throw new InvalidOperationException("A node cannot be moved beneath or beside its own descendants.");
        return target;
    }
}
