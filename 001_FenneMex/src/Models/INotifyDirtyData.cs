using System.ComponentModel;

namespace FenneMex.Models;

/// <summary>
/// A method to determine what values have been changed that cannot be represented as a standard
/// NotifyPropertyChanged object.
/// </summary>
public interface INotifyDirtyData
{
   /// <summary>
   /// Raised when HasChangedData may have changed.
   /// </summary>
   event PropertyChangedEventHandler DirtyStatusChanged;
   bool HasChangedData { get; }
   /// <summary>
   /// Returns the changed value for a property that can't be reported through normal change
   /// notification.
   /// </summary>
   object GetChangedData(string propertyName);
   void ClearChangedData();
}
