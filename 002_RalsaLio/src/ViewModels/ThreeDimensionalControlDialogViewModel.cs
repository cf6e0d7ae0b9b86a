/*
 * Modal dialog view model that holds only a DialogResult; nothing in the class assigns it, so it
 * keeps its initial null.
 */
using MvvmDialogs;
using System.ComponentModel;

namespace RalsaLio.ViewModels
{
	internal class ThreeDimensionalControlDialogViewModel : YMViewModelBase, IModalDialogViewModel, INotifyPropertyChanged
	{
		public ThreeDimensionalControlDialogViewModel()
		{
		}

		// Fields
		private bool? dialogResult;


		public bool? DialogResult
		{
			get => dialogResult;
			private set
			{
				this.SetProperty(ref dialogResult, value);
			}
		}
	}
}
