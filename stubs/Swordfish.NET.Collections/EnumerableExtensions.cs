// Stand-in for the Swordfish.NET.Collections package: its Auxiliary helpers, used by FenneMex's
// SectionNode.
namespace Swordfish.NET.Collections.Auxiliary;

public static class EnumerableExtensions
{
    public static bool IsEmpty<T>(this IEnumerable<T> source) => !source.Any();
}
