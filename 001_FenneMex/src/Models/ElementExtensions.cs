/*
 * Copies a source section list into the destination element's own sections and returns that
 * element for chaining.
 */
namespace FenneMex.Models
{
    public static class ElementExtensions
    {
        public static Element WithCopiedSections(this Element destination, ElementSections source)
        {
            destination.Sections.Copy(source);
            return destination;
        }
    }
}
