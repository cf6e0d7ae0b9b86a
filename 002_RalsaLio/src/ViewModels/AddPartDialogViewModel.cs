/*
 * Backs the add-part dialog around one new Part owned by this view model. SKU, detail URL and
 * notes are forwarded to the part itself. Unit length and price go to its nested CostPerUnit.
 * Every setter raises PropertyChanged and then re-queries the save command. Save sets DialogResult
 * to true, and the entered data is then read from the Part property.
 */
namespace RalsaLio.ViewModels
{
    using System.Windows.Input;
    using CommunityToolkit.Mvvm.Input;
    using MvvmDialogs;
    using UnitsNet;
    using UnitsNet.Units;

    using FenneMex.Models;

    internal class AddPartDialogViewModel : YMViewModelBase, IModalDialogViewModel
    {
        private readonly RelayCommand saveCommand;
        private readonly Part part;
        private bool? dialogResult;

        public AddPartDialogViewModel()
        {
            this.saveCommand = new RelayCommand(this.Save, this.CanSave);
            this.part = new Part();
        }

        public ICommand SaveCommand => this.saveCommand;

        public bool? DialogResult
        {
            get => this.dialogResult;
            private set => this.SetProperty(ref this.dialogResult, value);
        }

        public Part Part
        {
            get
            {
                return this.part;
            }
        }

        public string Sku
        {
            get
            {
                return this.Part.Sku;
            }

            set
            {
                this.Part.WithSku(value);
                this.OnPropertyChanged();
                this.CanExecute();
            }
        }

        public string PartDetailURL
        {
            get
            {
                return this.Part.PartDetailURL;
            }

            set
            {
                // The property is named PartDetailURL, but the value is passed to WithPartURL.
                this.Part.WithPartURL(value);
                this.OnPropertyChanged();
                this.CanExecute();
            }
        }

        public UnitsNet.Length UnitLength
        {
            get
            {
                return this.Part.CostPerUnit.UnitLength;
            }

            set
            {
                // Edits the CostPerUnit held by the part, so the unit length and the price change
                // on the same cost object.
                this.Part.CostPerUnit.WithUnitLength(value);
                this.OnPropertyChanged();
                this.CanExecute();
            }
        }

        public decimal Price
        {
            get
            {
                return this.Part.CostPerUnit.Cost;
            }

            set
            {
                this.Part.CostPerUnit.WithCost(value);
                this.OnPropertyChanged();
                this.CanExecute();
            }
        }

        public string Notes
        {
            get
            {
                return this.Part.Notes;
            }

            set
            {
                // CanSave reads neither the notes nor the URL, so re-querying after these setters
                // never changes whether Save is enabled.
                this.Part.WithNotes(value);
                this.OnPropertyChanged();
                this.CanExecute();
            }
        }

        private bool CanSave()
        {
            // Save is enabled when the SKU is non-empty and the cost object reports itself valid
            // by its own IsValid rule.
            return this.Part.Sku.Length > 0 && this.Part.CostPerUnit.IsValid();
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
