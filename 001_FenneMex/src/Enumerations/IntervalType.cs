/*
 * Two interval kinds, open and closed, each carrying a localized description key.
 */
using System;

namespace FenneMex.Enumerations;

[Serializable]
public enum IntervalType
{
   [LocalizedDescription("Open")]
   Open,
   [LocalizedDescription("Closed")]
   Closed
}
