// Stand-in for the MvvmDialogs package (used by RalsaLio's MainWindow, BillOfMaterials and ThreeDimensional view models).
namespace MvvmDialogs.FrameworkDialogs.OpenFile;

public class OpenFileDialogSettings : FileDialogSettings
{
    public OpenFileDialogSettings() => CheckFileExists = true;

    public bool Multiselect { get; set; }

    /// <summary>All chosen files (one unless Multiselect).</summary>
    public string[] FileNames { get; set; } = [];
}
