/*
 * Base for objects that raise PropertyChanging and PropertyChanged. Code inside the assembly calls
 * the Notify methods, and their CallerMemberName default fills in the calling property's name.
 * Each Notify method first runs its overridable hook, so a subclass reacts before outside
 * subscribers are invoked.
 */
using System.ComponentModel;
using System.Runtime.CompilerServices;

namespace FenneMex.Models;
public class YMBase : INotifyPropertyChanging, INotifyPropertyChanged
{
   public event PropertyChangedEventHandler PropertyChanged;
   public event PropertyChangingEventHandler PropertyChanging;

   internal void NotifyPropertyChanged([CallerMemberName] string propertyName = "")
   {
      OnPropertyChanged(propertyName);
      PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
   }

   internal virtual void NotifyPropertyChanging([CallerMemberName] string propertyName = "")
   {
      OnPropertyChanging(propertyName);
      PropertyChanging?.Invoke(this, new PropertyChangingEventArgs(propertyName));
   }

   protected virtual void OnPropertyChanged(string propertyName) { }

   protected virtual void OnPropertyChanging(string propertyName) { }
}
