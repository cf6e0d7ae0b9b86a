using System.Globalization;
using System.Runtime.CompilerServices;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace FenneMex.Tests;

/// <summary>
/// The machines run under the invariant culture, which has no region; the library reads the
/// current region, so the tests run as en-US unless a test sets another culture itself.
/// </summary>
internal static class TestCulture
{
    [ModuleInitializer]
    internal static void UseUnitedStates() =>
        CultureInfo.DefaultThreadCurrentCulture = CultureInfo.CurrentCulture = new CultureInfo("en-US");
}
