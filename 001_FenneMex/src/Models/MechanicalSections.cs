/*
 * Declares an empty internal class with no members.
 */
using System.Runtime.CompilerServices;
using System.Xml.Serialization;
using FenneMex.Enumerations;
using UnitsNet;

namespace FenneMex.Models
{
    internal class MechanicalSections
    {
    }
}
