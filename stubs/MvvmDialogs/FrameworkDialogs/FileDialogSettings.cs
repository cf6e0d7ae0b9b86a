// Stand-in for the MvvmDialogs package (used by RalsaLio's MainWindow, BillOfMaterials and ThreeDimensional view models).
namespace MvvmDialogs.FrameworkDialogs;

/// <summary>The settings copied into a Microsoft.Win32 file dialog; FileName is written back.</summary>
public abstract class FileDialogSettings
{
    public string Title { get; set; } = string.Empty;
    public string InitialDirectory { get; set; } = string.Empty;
    public string Filter { get; set; } = string.Empty;
    public string FileName { get; set; } = string.Empty;
    public bool CheckFileExists { get; set; }
    public bool CheckPathExists { get; set; } = true;
}
