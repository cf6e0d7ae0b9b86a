// Stand-in for the MvvmDialogs package (used by RalsaLio's MainWindow, BillOfMaterials and ThreeDimensional view models).
namespace MvvmDialogs.FrameworkDialogs.SaveFile;

public class SaveFileDialogSettings : FileDialogSettings
{
}
