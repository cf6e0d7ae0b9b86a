/*
 * Backs the add-material dialog, which edits one new Material owned by this view model. Each
 * property setter forwards the value to the material's With method, raises PropertyChanged, and
 * then asks the save command to re-query CanSave. Save only sets DialogResult to true. The entered
 * values are then read from the Material property.
 */
namespace RalsaLio.ViewModels
{
    using System.Windows.Input;
    using CommunityToolkit.Mvvm.Input;
    using MvvmDialogs;
    using UnitsNet;
    using UnitsNet.Units;
    using FenneMex.Models;

    internal class AddMaterialDialogViewModel : YMViewModelBase, IModalDialogViewModel
    {
        private readonly RelayCommand saveCommand;
        private readonly Material material;
        private bool? dialogResult;

        public AddMaterialDialogViewModel()
        {
            this.saveCommand = new RelayCommand(this.Save, this.CanSave);
            this.material = new Material();
        }

        public ICommand SaveCommand => this.saveCommand;

        public bool? DialogResult
        {
            get => this.dialogResult;
            private set => this.SetProperty(ref this.dialogResult, value);
        }

        public Material Material
        {
            get
            {
                return this.material;
            }
        }

        public string Name
        {
            get
            {
                return this.material.Name;
            }

            set
            {
                // The return value of WithName is not used; the getter reads back from the same
                // material field.
                this.Material.WithName(value);
                this.OnPropertyChanged();
                // Runs after the change so that CanSave sees the new value when the save button
                // re-evaluates.
                this.CanExecute();
            }
        }

        public Density Density
        {
            get
            {
                return this.material.Density;
            }

            set
            {
                this.Material.WithDensity(value);
                this.OnPropertyChanged();
                this.CanExecute();
            }
        }

        public Pressure ModulusOfElasticity
        {
            get
            {
                return this.material.ModulusOfElasticity;
            }

            set
            {
                this.Material.WithModulusOfElasticity(value);
                this.OnPropertyChanged();
                this.CanExecute();
            }
        }

        public Pressure YieldStrength
        {
            get
            {
                return this.material.YieldStrength;
            }

            set
            {
                this.Material.WithYieldStrength(value);
                this.OnPropertyChanged();
                this.CanExecute();
            }
        }

        private bool CanSave()
        {
            // Example: Name "Steel", density 7850 kg/m³, modulus 200 GPa, yield 250 MPa enables
            // Save. Density is only checked for non-zero, so a negative density passes, while both
            // pressures must be above zero.
            return this.Name.Length > 0 && this.Density.CompareTo(Density.Zero) != 0 && this.ModulusOfElasticity > Pressure.Zero && this.YieldStrength > Pressure.Zero;
        }

        private void Save()
        {
            this.DialogResult = true;
        }

        private void CanExecute()
        {
            this.saveCommand.NotifyCanExecuteChanged();
        }
    }
}
