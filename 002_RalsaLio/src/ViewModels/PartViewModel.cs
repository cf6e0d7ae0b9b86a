/*
 * Wraps a Part for editing. Each property reads from the Part, and each setter changes it through
 * a With method, raises a change notification, starts saving materials and tubing, and sends a
 * refresh message.
 */
using FenneMex.Models;

namespace RalsaLio.ViewModels
{
    public class PartViewModel : YMViewModelBase
    {
        private readonly Part part;

        public PartViewModel(Part part)
        {
            this.part = part;
        }
        public Part Part => part;
        public string Sku
        {
            get => Part.Sku;
            // Setters never compare with the old value, so assigning the same value still saves
            // and sends a refresh.
            set
            {
                Part.WithSku(value);
                OnPropertyChanged(nameof(Sku));
                SaveMaterialsAndTubingAsync();
                // Sku, URL and Notes changes send the refresh-all message.
                SendRefreshAllMessage();
            }
        }
        public string PartDetailURL
        {
            get => Part.PartDetailURL;
            set
            {
                Part.WithPartURL(value);
                OnPropertyChanged(nameof(PartDetailURL));
                SaveMaterialsAndTubingAsync();
                SendRefreshAllMessage();
            }
        }
        public UnitsNet.Length UnitLength
        {
            get => Part.CostPerUnit.UnitLength;
            set
            {
                Part.CostPerUnit.WithUnitLength(value);
                OnPropertyChanged(nameof(UnitLength));
                SaveMaterialsAndTubingAsync();
                // The two cost fields, UnitLength and Price, send only the tubing refresh instead
                // of refresh-all.
                SendRefreshTubingMessage();
            }
        }
        public decimal Price
        {
            get => Part.CostPerUnit.Cost;
            set
            {
                Part.CostPerUnit.WithCost(value);
                OnPropertyChanged(nameof(Price));
                SaveMaterialsAndTubingAsync();
                SendRefreshTubingMessage();
            }
        }
        public string Notes
        {
            get => Part.Notes;
            set
            {
                Part.WithNotes(value);
                OnPropertyChanged(nameof(Notes));
                SaveMaterialsAndTubingAsync();
                SendRefreshAllMessage();
            }
        }
    }
}
