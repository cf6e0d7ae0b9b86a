// Stand-in for the package TreeCollections (used by 001_FenneMex: SectionNode).
namespace TreeCollections;

/// <summary>
/// Which identity checks a tree makes when a node asks whether its addition can proceed.
/// </summary>
[Flags]
public enum ErrorCheckOptions
{
    None = 0,
    SiblingNameDuplicates = 1,
    TreeIdDuplicates = 2,
    Default = SiblingNameDuplicates | TreeIdDuplicates
}
