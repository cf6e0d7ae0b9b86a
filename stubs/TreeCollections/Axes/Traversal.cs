// Stand-in for the package TreeCollections (used by 001_FenneMex: SectionNode imports TreeCollections.Axes).
namespace TreeCollections.Axes;

/// <summary>
/// The walks behind the node axes. Both are lazy: a node's children are read only after the node
/// itself has been yielded, so a caller may reorder a node's children while visiting it.
/// </summary>
public static class Traversal
{
    /// <summary>The start node, then its parent, and so on up to the root.</summary>
    public static IEnumerable<TNode> Upward<TNode>(TNode? start, Func<TNode, TNode?> parent)
        where TNode : class
    {
        for (var node = start; node is not null; node = parent(node))
            yield return node;
    }

    /// <summary>The start node, then its subtree depth first, each node before its children.</summary>
    public static IEnumerable<TNode> PreOrder<TNode>(TNode start, Func<TNode, IReadOnlyList<TNode>> children)
    {
        var pending = new Stack<TNode>();
        pending.Push(start);
        while (pending.Count > 0)
        {
            var node = pending.Pop();
            yield return node;
            var nodeChildren = children(node);
            for (var i = nodeChildren.Count - 1; i >= 0; i--)
                pending.Push(nodeChildren[i]);
        }
    }
}
