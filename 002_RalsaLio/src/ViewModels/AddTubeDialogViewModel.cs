/*
 * Backs the add-tube dialog by editing one Tube created in the constructor. Setters forward each
 * value to the tube, raise PropertyChanged, and re-query the save command. A shape change also
 * re-announces the dimension captions and whether the second dimension is shown, because those
 * read-only properties depend on the shape. Save sets DialogResult to true, and the built tube is
 * read from the Tube property.
 */
namespace RalsaLio.ViewModels
{
    using System.Windows.Input;
    using System.Linq;
    using CommunityToolkit.Mvvm.Input;
    using MvvmDialogs;
    using UnitsNet;
    using FenneMex.Models;

    internal class AddTubeDialogViewModel : YMViewModelBase, IModalDialogViewModel
    {
        private readonly RelayCommand saveCommand;
        private readonly Tube tube;
        private bool? dialogResult;

        public AddTubeDialogViewModel()
        {
            this.saveCommand = new RelayCommand(this.Save, this.CanSave);
            // The tube starts round with zero dimensions, so Save is disabled at first. Materials
            // comes from the base class, and FirstOrDefault yields the default value when that
            // list is empty.
            this.tube = TubeFactory.Create(Shape.Round, this.Materials.FirstOrDefault(), Length.FromInches(0), Length.FromInches(0), Length.FromInches(0));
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
                return this.tube.Material;
            }

            set
            {
                this.tube.WithMaterial(value);
                this.OnPropertyChanged(nameof(this.Material));
                this.CanExecute();
            }
        }

        public Shape Shape
        {
            get
            {
                return this.tube.Shape;
            }

            set
            {
                // The captions and the visibility of the second dimension are derived from the
                // shape, so they are raised here; without this, the view would keep the old
                // shape's labels.
                this.tube.WithShape(value);
                this.OnPropertyChanged(nameof(this.Shape));
                this.OnPropertyChanged(nameof(this.DimensionXDisplayName));
                this.OnPropertyChanged(nameof(this.DimensionYDisplayName));
                this.OnPropertyChanged(nameof(this.DisplayDimensionY));
                this.CanExecute();
            }
        }

        public Length DimensionX
        {
            get
            {
                return this.tube.DimensionX;
            }

            set
            {
                this.tube.WithDimensionX(value);
                this.OnPropertyChanged(nameof(this.DimensionX));
                this.CanExecute();
            }
        }

        public Length DimensionY
        {
            get
            {
                return this.tube.DimensionY;
            }

            set
            {
                this.tube.WithDimensionY(value);
                this.OnPropertyChanged(nameof(this.DimensionY));
                this.CanExecute();
            }
        }

        public Length Thickness
        {
            get
            {
                return this.tube.Thickness;
            }

            set
            {
                this.tube.WithThickness(value);
                this.OnPropertyChanged(nameof(this.Thickness));
                this.CanExecute();
            }
        }

        public bool DisplayDimensionY
        {
            get
            {
                // True only for shapes that are not symmetrical; a round tube hides the second
                // dimension entry.
                return !this.tube.Shape.IsSymmetrical();
            }
        }

        public Tube Tube
        {
            get
            {
                return this.tube;
            }
        }

        public string DimensionXDisplayName
        {
            get
            {
                // The caption text comes from the shape's own DimensionXDisplayName method, so it
                // follows the tube's current shape.
                return this.Shape.DimensionXDisplayName();
            }
        }

        public string DimensionYDisplayName
        {
            get
            {
                return this.Shape.DimensionYDisplayName();
            }
        }

        /// <summary>
        /// Width, second dimension (the width itself for a symmetrical shape) and wall thickness are
        /// checked for non-zero; Material is not, and negative values pass.
        /// </summary>
        private bool CanSave()
        {
            // Example: width 1.5 in, second dimension 1.5 in and thickness 0 give false, so a wall
            // thickness must be entered before saving.
            return this.DimensionX.CompareTo(Length.Zero) != 0 &&
                this.DimensionY.CompareTo(Length.Zero) != 0 &&
                this.Thickness.CompareTo(Length.Zero) != 0;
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
