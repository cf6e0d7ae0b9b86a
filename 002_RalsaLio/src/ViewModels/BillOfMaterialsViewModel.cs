/*
 * Keeps a bill of materials for the current antenna and lets a licensed user save it as a PDF.
 * Antenna, tubing and material messages all pass through ScheduleRegenerate. It either rebuilds
 * the BillOfMaterials at once or, while the view is hidden, sets a flag that the IsViewVisible
 * setter consumes when the view is shown again. RegenerateNow replaces the whole bom instance and
 * raises Images, so bound views re-read the images of the new instance.
 */
using System.IO;
using System.Windows.Input;
using CommunityToolkit.Mvvm.Input;
using CommunityToolkit.Mvvm.Messaging;
using MvvmDialogs;
using MvvmDialogs.FrameworkDialogs.SaveFile;
using RalsaLio.Messages;
using RalsaLio.Properties;
using FenneMex.Models;

namespace RalsaLio.ViewModels
{
    public class BillOfMaterialsViewModel : YMViewModelBase
    {
        #region fields

        private readonly RelayCommand saveCommand;
        private readonly IDialogService dialogService;

        /// <summary>
        /// Replaced, never mutated, by RegenerateNow; Images and OnSave read whichever instance is
        /// current, so a save after a rebuild writes the rebuilt content.
        /// </summary>
        private BillOfMaterials bom;

        // Tracks whether a rebuild was requested while this view was hidden.
        // We only regenerate when the view becomes visible again, so we don't
        // pay for off-screen rebuilds.
        private bool pendingRegenerate;
        /// <summary>
        /// Starts true, so messages that arrive before the view ever reports its visibility rebuild
        /// immediately.
        /// </summary>
        private bool isViewVisible = true;

        #endregion

        #region ctor

        public BillOfMaterialsViewModel(IDialogService dialogService)
        {
            this.dialogService = dialogService;
            // The licence flag is passed in here and again at each rebuild, so a licence change
            // only reaches the bill on the next rebuild.
            bom = new BillOfMaterials(Antenna, IsLicensed);

            saveCommand = new RelayCommand(OnSave, CanSave);
        }

        #endregion

        #region properties

        public ICommand SaveCommand => saveCommand;

        public IEnumerable<byte[]> Images => bom.Images;

        // Becoming visible while a message arrived during the off-screen period
        // triggers a single rebuild.
        public bool IsViewVisible
        {
            get => isViewVisible;
            set
            {
                if (isViewVisible == value) return;
                isViewVisible = value;
                OnPropertyChanged(nameof(IsViewVisible));
                // Only the change to visible can flush the flag; hiding the view never rebuilds.
                if (isViewVisible && pendingRegenerate)
                {
                    pendingRegenerate = false;
                    RegenerateNow();
                }
            }
        }

        public bool VerticalBOM
        {
            get => Antenna.VerticalBOM;
            set
            {
                if (Antenna.VerticalBOM != value)
                {
                    Antenna.WithVerticalBOM(value);
                    OnPropertyChanged(nameof(VerticalBOM));
                    // Broadcasts the edited antenna so receivers of ChangeAntennaMessage pick up
                    // the new layout choice.
                    Messenger.Send(new ChangeAntennaMessage(Antenna));
                }
            }
        }

        #endregion

        #region methods

        // Bill of materials is regenerated from the antenna itself whenever the
        // antenna, tubing or materials change.
        internal override void ReceiveAntennaMessage()
        {
            ScheduleRegenerate();
            base.ReceiveAntennaMessage();
        }

        internal override void ReceiveRefreshTubingMessage()
        {
            ScheduleRegenerate();
            base.ReceiveRefreshTubingMessage();
        }

        internal override void ReceiveRefreshMaterialMessage()
        {
            ScheduleRegenerate();
            base.ReceiveRefreshMaterialMessage();
        }

        private bool CanSave() => IsLicensed;

        private void OnSave()
        {
            // Rechecks the licence because Execute can be called without CanExecute being
            // consulted first.
            if (!CanSave()) return;

            var settings = new SaveFileDialogSettings
            {
                Title = Resources.SaveBillOfMaterialsAsPDF,
                InitialDirectory = Settings.Default.OpenSaveDirectory,
                Filter = Resources.PDFFile + " (*.pdf)|*.pdf|" +
                         Resources.AllFiles + " (*.*)|*.*",
                CheckFileExists = false
            };

            var success = dialogService.ShowSaveFileDialog(this, settings);
            // ShowSaveFileDialog returns a nullable bool; comparing with true treats both false
            // and null as a cancelled dialog, so no file is written.
            if (success == true)
            {
                var file = new FileInfo(settings.FileName);
                bom.CreatePdf(file);
            }
        }

        private void ScheduleRegenerate()
        {
            // While hidden, any number of messages collapse into one flag: three tubing edits
            // off-screen give a single rebuild when the view is shown.
            if (!isViewVisible)
            {
                pendingRegenerate = true;
                return;
            }

            RegenerateNow();
        }

        private void RegenerateNow()
        {
            bom = new BillOfMaterials(Antenna, IsLicensed);
            OnPropertyChanged(nameof(Images));
        }

        #endregion
    }
}
