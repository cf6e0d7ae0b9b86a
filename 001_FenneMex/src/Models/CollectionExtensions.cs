/*
 * Adds a ForEach extension that runs an action on each item of any sequence, in enumeration order.
 */
namespace FenneMex.Models
{
    internal static class CollectionExtensions
    {
        internal static void ForEach<T>(this IEnumerable<T> sequence, Action<T> performAction)
        {
            foreach (T item in sequence)
            {
                performAction(item);
            }
        }

    }
}
