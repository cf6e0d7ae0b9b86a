// Stand-in for the MRULib package (used by RalsaLio's MainWindowViewModel).
namespace MRULib.MRU.Enums;

public enum MoveMRUItem
{
    UP,
    DOWN
}
