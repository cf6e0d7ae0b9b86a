/*
 * Declares two relay commands that a view model exposes for binding.
 */
using CommunityToolkit.Mvvm.Input;

namespace RalsaLio.ViewModels
{
    public interface IAntennaCalculationViewModel
    {
        RelayCommand MinVMaxCommand { get; }
        RelayCommand DrivenElementCommand { get; }
    }
}
