/*
 * Tests importing and reading the per-user licence file, each starting with no licence file
 * present. The constructor records the highest missing folder on the licence path, creates the
 * licence folder and moves any existing licence into a temporary folder. Dispose deletes whatever
 * licence the test left, moves the backup back, removes any folder the constructor created and
 * deletes the temporary folder. Tests write their input files with Write, build a fresh
 * DataService, and check the copied lines, the License properties, and that saving writes nothing
 * while unlicensed.
 */
using FenneMex.Models;
using FenneMex.Services;

namespace FenneMex.Tests;

/// <summary>
/// The licence file lives in ApplicationData/RalsaLio (~/.config on Linux). Each test starts
/// without one: an existing file is moved aside and put back afterwards, and whatever the test
/// created is deleted.
/// </summary>
public class LicenseTests : IDisposable
{
    private static readonly string LicenceFolder = Path.Combine(
        Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), "RalsaLio");
    private static readonly string LicenceFile = Path.Combine(LicenceFolder, "license.lic");

    private readonly string folder = Directory.CreateTempSubdirectory("licence").FullName;
    private readonly string? createdFolder;
    private readonly string? backup;

    public LicenseTests()
    {
        // Climbs from the licence folder through its parents while each is missing, so
        // createdFolder ends as the topmost missing one and Dispose removes exactly what
        // CreateDirectory adds. If ApplicationData exists but RalsaLio does not, createdFolder is
        // the RalsaLio path; if both exist, the loop body never runs and createdFolder stays null.
        for (var directory = new DirectoryInfo(LicenceFolder); !directory.Exists; directory = directory.Parent!)
        {
            createdFolder = directory.FullName;
        }
        // The app's start creates the folder (App.CheckFolders); ImportLicense does not.
        Directory.CreateDirectory(LicenceFolder);
        // Moving the file rather than copying it means a service built in a test finds no licence
        // unless the test wrote one.
        if (File.Exists(LicenceFile))
        {
            backup = Path.Combine(folder, "backup.lic");
            File.Move(LicenceFile, backup);
        }
    }

    /// <summary>
    /// The order matters: the test's licence is deleted before the backup is moved back, because
    /// File.Move throws when the destination already exists.
    /// </summary>
    public void Dispose()
    {
        // File.Delete does not throw for a missing file, so tests that never create a licence pass
        // through here.
        File.Delete(LicenceFile);
        if (backup is not null)
        {
            File.Move(backup, LicenceFile);
        }
        if (createdFolder is not null)
        {
            Directory.Delete(createdFolder, true);
        }
        Directory.Delete(folder, true);
    }

    /// <summary>
    /// Writes the given lines to a file in the temporary folder and returns its path, for use as an
    /// import source.
    /// </summary>
    private string Write(string name, params string[] lines)
    {
        string path = Path.Combine(folder, name);
        File.WriteAllLines(path, lines);
        return path;
    }

    [Fact]
    public void ImportCopiesTheFirstThreeLinesAndStaysUnlicensed()
    {
        string file = Write("bought.lic", "KEY-1234-5678", "ham@example.org", "SIG-ABCD-EF01", "a fourth line");
        using var service = new DataService<Antenna>();

        service.ImportLicense(file);

        Assert.Equal(["KEY-1234-5678", "ham@example.org", "SIG-ABCD-EF01"], File.ReadAllLines(LicenceFile));
        // Not licensed, and no exception: the app shows "The license import was not successful."
        Assert.False(service.IsLicensed);
        Assert.False(service.License.IsLicensed);
        Assert.Equal("ham@example.org", service.License.LicensedUser);
        Assert.Equal("SIG-ABCD-EF01", service.License.LicenseKey);
    }

    [Fact]
    public void ImportOfAMissingFileChangesNothing()
    {
        using var service = new DataService<Antenna>();

        service.ImportLicense(Path.Combine(folder, "missing.lic"));

        Assert.False(File.Exists(LicenceFile));
        Assert.False(service.IsLicensed);
        Assert.Equal("Unlicensed_Application", service.License.ToString());
    }

    [Fact]
    public void ImportOfAFileWithFewerThanThreeLinesThrowsAndWritesNothing()
    {
        string file = Write("short.lic", "KEY-1234-5678", "ham@example.org");
        using var service = new DataService<Antenna>();

        Assert.Throws<IndexOutOfRangeException>(() => service.ImportLicense(file));

        Assert.False(File.Exists(LicenceFile));
        Assert.False(service.IsLicensed);
    }

    [Fact]
    public void LicenceFilePresentAtStartIsReadAndRefused()
    {
        File.WriteAllLines(LicenceFile, ["KEY-1234-5678", "ham@example.org", "SIG-ABCD-EF01"]);

        using var service = new DataService<Antenna>();

        Assert.False(service.IsLicensed);
        Assert.Equal("ham@example.org", service.License.LicensedUser);
        Assert.Equal("SIG-ABCD-EF01", service.License.LicenseKey);
    }

    [Fact]
    public async Task ImportedLicenceLeavesSaveExportAndTheCatalogueClosed()
    {
        // DefaultTubingFile points into the temporary folder, so the final assertion can tell
        // whether the catalogue save wrote anything.
        using var service = new DataService<Antenna> { DefaultTubingFile = Path.Combine(folder, "tubing.ymt") };
        service.ImportLicense(Write("bought.lic", "KEY-1234-5678", "ham@example.org", "SIG-ABCD-EF01"));
        string saved = Path.Combine(folder, "design.stm");
        string exported = Path.Combine(folder, "design.nec");

        service.Save(saved, service.Antenna);
        service.Save(exported, service.Antenna);
        // The licence check comes before the file-name check, so an empty name does not throw.
        service.Save(string.Empty, service.Antenna);
        // The catalogue save is awaited so that any file it might write exists before the
        // assertions run.
        await service.SaveMaterialsAndTubing();

        Assert.False(File.Exists(saved));
        Assert.False(File.Exists(exported));
        Assert.False(File.Exists(service.DefaultTubingFile));
    }
}
