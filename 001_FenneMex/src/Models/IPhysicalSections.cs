/*
 * Declares three contracts. The first is a tree of physical sections, changed through methods that
 * return a Sections value and checked for occupied space. The second holds calculation results
 * whose area, mass and weight depend on an ice thickness. The third is an entity identified by a
 * Guid and a name.
 */
namespace FenneMex.Models;

#region Inheritors
public interface IPhysicalSections
{
   SectionNode PhysicalSections { get; }
   Sections WithChild(SectionNode existingNode, SectionNode newNode);
   Sections WithoutSection(SectionNode removalValue);
   Sections WithSibling(SectionNode existingNode, SectionNode newNode);
   Sections WithHeadSection(SectionNode newValue);
   bool SpaceAlreadyOccupied(SectionNode newValue);
}
#endregion
#region Model the results of a calculation
public interface IResults
{
   decimal Cost { get; }
   Length Displacement { get; }
   Length ExposedLength { get; }
   Length Radius { get; }
   Length Sag { get; }
   Pressure StressCombined { get; }
   Speed VMax { get; }
   Area HorizontalProjectedArea(Length iceThickness);
   Mass Mass(Length iceThickness);
   Force Weight(Length iceThickness);
}
#endregion

#region A personally identifiable component in a local database or local file storage facility.
public interface ISectionEntity
{
   Guid Id { get; }
   string Name { get; }
}
#endregion
