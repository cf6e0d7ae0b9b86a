// Stand-in for the MRULib package (used by RalsaLio's MainWindowViewModel to keep MRU.xml).
using System.Globalization;
using System.IO;
using System.Xml.Linq;
using MRULib.MRU.Interfaces;
using MRULib.MRU.ViewModels;

namespace MRULib.MRU.Models.Persist;

/// <summary>
/// Writes and reads the recent-files list as XML:
/// &lt;MRUList MaxMruEntryCount="20"&gt;&lt;Entry PathFileName="..." IsPinned="0" LastUpdate="2024-01-31T12:00:00.0000000"/&gt;...&lt;/MRUList&gt;
/// </summary>
public static class MRUEntrySerializer
{
    public static void Save(string fileName, IMRUListViewModel list)
    {
        var root = new XElement("MRUList",
            new XAttribute("MaxMruEntryCount", list.MaxMruEntryCount),
            list.Entries.Select(e => new XElement("Entry",
                new XAttribute("PathFileName", e.Value.PathFileName),
                new XAttribute("IsPinned", e.Value.IsPinned),
                new XAttribute("LastUpdate", e.Value.LastUpdate.ToString("o", CultureInfo.InvariantCulture)))));
        var folder = Path.GetDirectoryName(Path.GetFullPath(fileName));
        if (!string.IsNullOrEmpty(folder))
        {
            Directory.CreateDirectory(folder);
        }

        new XDocument(root).Save(fileName);
    }

    public static IMRUListViewModel Load(string fileName)
    {
        var root = XDocument.Load(fileName).Root;
        var list = new MRUListViewModel();
        if (int.TryParse((string?)root?.Attribute("MaxMruEntryCount"), NumberStyles.Integer, CultureInfo.InvariantCulture, out int max))
        {
            list.MaxMruEntryCount = max;
        }

        foreach (var entry in root?.Elements("Entry") ?? [])
        {
            int.TryParse((string?)entry.Attribute("IsPinned"), NumberStyles.Integer, CultureInfo.InvariantCulture, out int isPinned);
            DateTime.TryParse((string?)entry.Attribute("LastUpdate"), CultureInfo.InvariantCulture, DateTimeStyles.RoundtripKind, out var lastUpdate);
            list.AddEntry((string?)entry.Attribute("PathFileName") ?? string.Empty, Math.Max(0, isPinned), lastUpdate);
        }

        list.Arrange();
        return list;
    }
}
