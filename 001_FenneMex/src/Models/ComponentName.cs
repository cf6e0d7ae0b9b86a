/*
 * Wraps a component name that is trimmed on construction and compared using current-culture string
 * rules.
 */
using System;

namespace FenneMex.Models
{
    public class ComponentName : IEquatable<ComponentName>
    {
        public ComponentName(string name)
        {
            // Rejects a null name, or one whose last character is a high surrogate. The check runs
            // before trimming, so a trailing space hides such a character.
            if (IsMandatoryPartBad(name))
            {
                throw new ArgumentException();
            }
            Name = name.Trim();
        }

        public string Name { get; }

        public override bool Equals(object other)
        {
            return other is ComponentName otherInstance &&
                Equals(otherInstance);
        }
        public bool Equals(ComponentName? other)
        {
            if (other is not null)
            {
                // The comparison is culture-sensitive, so whether two names are equal can depend
                // on the thread's current culture. GetHashCode uses the same comparer so that it
                // stays consistent with this.
                return Name.Equals(other.Name, StringComparison.CurrentCulture);
            }
            return false;
        }
        public override int GetHashCode()
        {
            return StringComparer.CurrentCulture.GetHashCode(Name) * 421;
        }

        private static bool IsMandatoryPartBad(string? part)
        {
            return IsOptionalPartBad(part);
        }
        private static bool IsOptionalPartBad(string? part)
        {
            return part is null ||
                (part.Length > 0 && char.IsHighSurrogate(part[^1]));
        }
    }
}
