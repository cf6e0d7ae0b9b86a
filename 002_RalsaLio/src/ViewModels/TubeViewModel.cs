/*
 * Wraps one Tube model for editing. Each property reads through to the wrapped tube. Each setter
 * passes the change to the base-class SetPropertyValue with a lambda built from the Tube With...
 * calls, then saves materials and tubing and sends a tubing-refresh message so other views
 * re-read. A shared Empty instance, built from Tube.Empty, stands for no selection and is compared
 * by reference elsewhere.
 */
using CommunityToolkit.Mvvm.Input;
using Swordfish.NET.Collections;
using UnitsNet;
using RalsaLio.Messages;
using FenneMex.Models;
using FenneMex.Services;

namespace RalsaLio.ViewModels
{
    public class TubeViewModel : YMViewModelBase
    {
        private Tube tube;

        public TubeViewModel(Tube tube)
            : base()
        {
            this.InitializeMessenger();
            this.tube = tube;
        }

        /// <summary>
        /// Only used to build Empty; it wraps Tube.Empty rather than leaving the field null, so the
        /// getters can still read through it.
        /// </summary>
        private TubeViewModel() : base()
        {
            this.InitializeMessenger();
            this.tube = Tube.Empty;
        }

        public Material? Material
        {
            get => tube.Material;
            set
            {
                SetPropertyValue(this, value, () => Tube.WithMaterial(value), nameof(Material));
                SaveMaterialsAndTubingAsync();
                SendRefreshTubingMessage();
            }
        }

        public Shape Shape
        {
            get => tube.Shape;
            set
            {
                SetPropertyValue(this, value, () => Tube.WithShape(value), nameof(Shape));
                SaveMaterialsAndTubingAsync();
                SendRefreshTubingMessage();
            }
        }

        public Tube Tube
        {
            get => tube;
            set
            {
                // Replaces the whole model at once and raises a change only for Tube, so bindings
                // to Material, Shape or the dimensions are not notified here.
                tube = value;
                OnPropertyChanged(nameof(Tube));
                SaveMaterialsAndTubingAsync();
                SendRefreshTubingMessage();
            }
        }

        public Length DimensionX
        {
            get => tube.DimensionX;
            set
            {
                SetPropertyValue(this, value, () => Tube.WithDimensionX(value), nameof(DimensionX));
                // A change to X also raises DimensionY, and the Y setter raises DimensionX, so the
                // view re-reads both sides after either is edited.
                OnPropertyChanged(nameof(DimensionY));
                SaveMaterialsAndTubingAsync();
                SendRefreshTubingMessage();
            }
        }
        public Length DimensionY
        {
            get => tube.DimensionY;
            set
            {
                SetPropertyValue(this, value, () => Tube.WithDimensionY(value), nameof(DimensionY));
                OnPropertyChanged(nameof(DimensionX));
                SaveMaterialsAndTubingAsync();
                SendRefreshTubingMessage();
            }
        }

        public Length Thickness
        {
            get => tube.Thickness;
            set
            {
                SetPropertyValue(this, value, () => Tube.WithThickness(value), nameof(Thickness));
                SaveMaterialsAndTubingAsync();
                SendRefreshTubingMessage();
            }
        }

        private void InitializeMessenger()
        {
        }

        public static readonly TubeViewModel Empty = new TubeViewModel();
    }
}
