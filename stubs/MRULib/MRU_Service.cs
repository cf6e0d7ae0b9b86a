// Stand-in for the MRULib package (used by RalsaLio's MainWindowViewModel).
using MRULib.MRU.Interfaces;
using MRULib.MRU.ViewModels;

namespace MRULib;

public static class MRU_Service
{
    /// <summary>An empty recent-files list.</summary>
    public static IMRUListViewModel Create_List() => new MRUListViewModel();
}
