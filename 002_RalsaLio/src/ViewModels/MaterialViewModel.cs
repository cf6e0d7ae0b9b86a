/*
 * Wraps one Material for editing and keeps it in step with the rest of the app. Each property
 * reads straight from the held material. Each setter hands SetPropertyValue a lambda that builds
 * an altered copy through the matching With method. It then calls SaveMaterialsAndTubingAsync and
 * SendRefreshMaterialMessage in that order, so every edit is followed by a save request and a
 * refresh broadcast that other view models receive.
 */
using RalsaLio.Messages;
using CommunityToolkit.Mvvm.Messaging;
using FenneMex.Models;
using UnitsNet;
namespace RalsaLio.ViewModels
{
    public class MaterialViewModel : YMViewModelBase
    {

        private Material material;

        public MaterialViewModel(Material material)
        {
            this.material = material;
        }

        public Material Material
        {
            get { return material; }
            // Private, so only this class can replace the wrapped material; the notification name
            // must match the property name for bindings to update.
            private set
            {
                material = value;
                OnPropertyChanged("Material");
            }
        }


        public string Name
        {
            get { return material.Name; }
            set
            {
                SetPropertyValue(this, value, () => Material.WithName(value));
                SaveMaterialsAndTubingAsync();
                SendRefreshMaterialMessage();
            }
        }
        public Density Density
        {
            get { return material.Density; }
            set
            {
                SetPropertyValue(this, value, () => Material.WithDensity(value));
                SaveMaterialsAndTubingAsync();
                SendRefreshMaterialMessage();
            }
        }

        public Pressure ModulusOfElasticity
        {
            get { return material.ModulusOfElasticity; }
            set
            {
                SetPropertyValue(this, value, () => Material.WithModulusOfElasticity(value));
                SaveMaterialsAndTubingAsync();
                SendRefreshMaterialMessage();
            }
        }
        public Pressure YieldStrength
        {
            get { return material.YieldStrength; }
            set
            {
                SetPropertyValue(this, value, () => Material.WithYieldStrength(value));
                SaveMaterialsAndTubingAsync();
                SendRefreshMaterialMessage();
            }
        }
    }
}
