using System;
using TreeCollections;


namespace FenneMex.Models
{
    public class SectionEntityDefinition<TValue>
    : NamedEntityDefinition<Guid, TValue>
    where TValue : ISectionEntity
    {
        /// <summary>
        /// Private so callers share the single Instance per TValue; Id supplies the Guid key, and
        /// Name lookups ignore case, so "Gear" matches "GEAR".
        /// </summary>
        private SectionEntityDefinition()
            : base(c => c.Id, c => c.Name, StringComparer.OrdinalIgnoreCase)
        {}


        /// <summary>
        /// Definition for Section elements with keys of type Guid and case-insensitive names.
        /// </summary>
        public static readonly SectionEntityDefinition<TValue> Instance = new SectionEntityDefinition<TValue>();
    }
}
