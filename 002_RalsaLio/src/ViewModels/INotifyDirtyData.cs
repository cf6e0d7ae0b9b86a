/*
 * Tracks unsaved changes, which callers can query per property, clear, and observe through an
 * event.
 */
using System.ComponentModel;

namespace RalsaLio.ViewModels
{
    public interface INotifyDirtyData
    {
        bool HasChangedData   { get; }

        object GetChangedData(string propertyName);
        void ClearChangedData();

        event PropertyChangedEventHandler DirtyStatusChanged;
    }
}
