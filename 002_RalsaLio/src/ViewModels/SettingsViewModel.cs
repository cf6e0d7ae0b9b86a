/*
 * Edits the application's stored user settings in a modal dialog. The constructor copies each
 * stored value into a backing field through its property setter. The user then changes values
 * through the bound properties. The Save and Reset commands either write everything back and
 * persist it, or reload the stored values. A shared isDirty flag decides whether Save and Reset
 * can run: every setter sets it on a real change, and loading or saving clears it. The commands
 * must exist before the first load, because loading goes through the setters, which refresh the
 * commands' executable state.
 */
using CommunityToolkit.Mvvm.Input;
using MvvmDialogs;
using System.ComponentModel;

using RalsaLio.Properties;

using FenneMex.Enumerations;

using Color = System.Drawing.Color;
using Size = System.Windows.Size;

namespace RalsaLio.ViewModels;
/// <summary>
/// DialogResult satisfies IModalDialogViewModel so the dialog framework can read the dialog's
/// outcome.
/// </summary>
public class SettingsViewModel : YMViewModelBase, IModalDialogViewModel, INotifyPropertyChanged
{
	public SettingsViewModel()
	{
		// Commands are created before LoadDefaults because every setter it calls ends in
		// ValueHasChanged, which calls NotifyCanExecuteChanged on ResetCommand and SaveCommand;
		// swapping these two calls would dereference null commands.
		InitializeCommands();
		// Fields start at their type defaults (0, false, null, empty Color), so nearly every
		// assignment in LoadDefaults counts as a change; LoadDefaults clears isDirty at its end,
		// so the dialog opens with Save and Reset disabled.
		LoadDefaults();
	}

	/// <summary>
	/// Only a starting value: LoadDefaults in the constructor replaces it with the stored window
	/// size, and OnSave writes it back unchanged, since no property exposes it for editing.
	/// </summary>
	private Size ymwindowsize = new(1440, 900);

	#region Properties

	public string OpenSaveDirectory
	{
		get => openSaveDirectory;
		set
		{
			// The comparison stops a repeated assignment from raising PropertyChanged or marking
			// the dialog dirty, and every setter in this class follows the same pattern. For
			// example, changing AreaSignificantDigits from 3 to 4 sets isDirty and enables Save
			// and Reset, while assigning 4 again does nothing.
			if (openSaveDirectory != value)
			{
				openSaveDirectory = value;
				OnPropertyChanged(nameof(OpenSaveDirectory));
				ValueHasChanged();
			}
		}
	}
	public WindLoadSpecification SelectedWindLoadSpecification
	{
		get => selectedWindLoadSpecification;
		set
		{
			if (selectedWindLoadSpecification != value)
			{
				selectedWindLoadSpecification = value;
				OnPropertyChanged(nameof(SelectedWindLoadSpecification));
				ValueHasChanged();
			}
		}
	}
	public int AreaSignificantDigits
	{
		get => areaSignificantDigits;
		set
		{
			if (areaSignificantDigits != value)
			{
				areaSignificantDigits = value;
				OnPropertyChanged(nameof(AreaSignificantDigits));
				ValueHasChanged();
			}
		}
	}
	public int DensitySignificantDigits
	{
		get => densitySignificantDigits;
		set
		{
			if (densitySignificantDigits != value)
			{
				densitySignificantDigits = value;
				OnPropertyChanged(nameof(DensitySignificantDigits));
				ValueHasChanged();
			}
		}
	}
	public int ForceSignificantDigits
	{
		get => forceSignificantDigits;
		set
		{
			if (forceSignificantDigits != value)
			{
				forceSignificantDigits = value;
				OnPropertyChanged(nameof(ForceSignificantDigits));
				ValueHasChanged();
			}
		}
	}
	public int FrequencySignificantDigits
	{
		get => frequencySignificantDigits;
		set
		{
			if (frequencySignificantDigits != value)
			{
				frequencySignificantDigits = value;
				OnPropertyChanged(nameof(FrequencySignificantDigits));
				ValueHasChanged();
			}
		}
	}
	/// <summary>
	/// Stored in Settings as LengthInchMillimeterSignificantDigits, both in OnSave and in
	/// LoadDefaults.
	/// </summary>
	public int LengthInchSignificantDigits
	{
		get => lengthInchSignificantDigits;
		set
		{
			if (lengthInchSignificantDigits != value)
			{
				lengthInchSignificantDigits = value;
				OnPropertyChanged(nameof(LengthInchSignificantDigits));
				ValueHasChanged();
			}
		}
	}
	/// <summary>
	/// Stored in Settings as LengthFootMeterSignificantDigits, both in OnSave and in LoadDefaults.
	/// </summary>
	public int LengthFootSignificantDigits
	{
		get => lengthFootSignificantDigits;
		set
		{
			if (lengthFootSignificantDigits != value)
			{
				lengthFootSignificantDigits = value;
				OnPropertyChanged(nameof(LengthFootSignificantDigits));
				ValueHasChanged();
			}
		}
	}
	public int MassSignificantDigits
	{
		get => massSignificantDigits;
		set
		{
			if (massSignificantDigits != value)
			{
				massSignificantDigits = value;
				OnPropertyChanged(nameof(MassSignificantDigits));
				ValueHasChanged();
			}
		}
	}
	public int PressureSignificantDigits
	{
		get => pressureSignificantDigits;
		set
		{
			if (pressureSignificantDigits != value)
			{
				pressureSignificantDigits = value;
				OnPropertyChanged(nameof(PressureSignificantDigits));
				ValueHasChanged();
			}
		}
	}
	public int SpeedSignificantDigits
	{
		get => speedSignificantDigits;
		set
		{
			if (speedSignificantDigits != value)
			{
				speedSignificantDigits = value;
				OnPropertyChanged(nameof(SpeedSignificantDigits));
				ValueHasChanged();
			}
		}
	}
	public int TorqueSignificantDigits
	{
		get => torqueSignificantDigits;
		set
		{
			if (torqueSignificantDigits != value)
			{
				torqueSignificantDigits = value;
				OnPropertyChanged(nameof(TorqueSignificantDigits));
				ValueHasChanged();
			}
		}
	}
	public int VolumeSignificantDigits
	{
		get => volumeSignificantDigits;
		set
		{
			if (volumeSignificantDigits != value)
			{
				volumeSignificantDigits = value;
				OnPropertyChanged(nameof(VolumeSignificantDigits));
				ValueHasChanged();
			}
		}
	}
	/// <summary>
	/// Loaded from AntennaDataService rather than from Settings, and written to both on save.
	/// </summary>
	public string DefaultTubingFile
	{
		get => defaultTubingFile;
		set
		{
			if (defaultTubingFile != value)
			{
				defaultTubingFile = value;
				OnPropertyChanged(nameof(DefaultTubingFile));
				ValueHasChanged();
			}
		}
	}

	// Graphics

	public bool ShowLabels
	{
		get => showLabels;
		set
		{
			if (showLabels != value)
			{
				showLabels = value;
				OnPropertyChanged(nameof(ShowLabels));
				ValueHasChanged();
			}
		}
	}
	public bool ShowDetails
	{
		get => showDetails;
		set
		{
			if (showDetails != value)
			{
				showDetails = value;
				OnPropertyChanged(nameof(ShowDetails));
				ValueHasChanged();
			}
		}
	}
	public bool ShowNames
	{
		get => showNames;
		set
		{
			if (showNames != value)
			{
				showNames = value;
				OnPropertyChanged(nameof(ShowNames));
				ValueHasChanged();
			}
		}
	}
	public bool ShowRadius
	{
		get => showRadius;
		set
		{
			if (showRadius != value)
			{
				showRadius = value;
				OnPropertyChanged(nameof(ShowRadius));
				ValueHasChanged();
			}
		}
	}
	public bool ShowCutaway
	{
		get => showCutaway;
		set
		{
			if (showCutaway != value)
			{
				showCutaway = value;
				OnPropertyChanged(nameof(ShowCutaway));
				ValueHasChanged();
			}
		}
	}
	/// <summary>
	/// System.Drawing.Color equality also compares named-color state, so replacing a named color
	/// with an unnamed one of the same ARGB value counts as a change and marks the dialog dirty;
	/// the same holds for every Color property below.
	/// </summary>
	public Color LabelBackgroundColor
	{
		get => labelBackgroundColor;
		set
		{
			if (labelBackgroundColor != value)
			{
				labelBackgroundColor = value;
				OnPropertyChanged(nameof(LabelBackgroundColor));
				ValueHasChanged();
			}
		}
	}
	public Color LabelTextColor
	{
		get => labelTextColor;
		set
		{
			if (labelTextColor != value)
			{
				labelTextColor = value;
				OnPropertyChanged(nameof(LabelTextColor));
				ValueHasChanged();
			}
		}
	}
	public Color MastColor
	{
		get => mastColor;
		set
		{
			if (mastColor != value)
			{
				mastColor = value;
				OnPropertyChanged(nameof(MastColor));
				ValueHasChanged();
			}
		}
	}
	public Color RadiusColor
	{
		get => radiusColor;
		set
		{
			if (radiusColor != value)
			{
				radiusColor = value;
				OnPropertyChanged(nameof(RadiusColor));
				ValueHasChanged();
			}
		}
	}
	public Color BoomPrimaryColor
	{
		get => boomPrimaryColor;
		set
		{
			if (boomPrimaryColor != value)
			{
				boomPrimaryColor = value;
				OnPropertyChanged(nameof(BoomPrimaryColor));
				ValueHasChanged();
			}
		}
	}
	public Color BoomSecondaryColor
	{
		get => boomSecondaryColor;
		set
		{
			if (boomSecondaryColor != value)
			{
				boomSecondaryColor = value;
				OnPropertyChanged(nameof(BoomSecondaryColor));
				ValueHasChanged();
			}
		}
	}
	public Color ElementPrimaryColor
	{
		get => elementPrimaryColor;
		set
		{
			if (elementPrimaryColor != value)
			{
				elementPrimaryColor = value;
				OnPropertyChanged(nameof(ElementPrimaryColor));
				ValueHasChanged();
			}
		}
	}
	public Color ElementSecondaryColor
	{
		get => elementSecondaryColor;
		set
		{
			if (elementSecondaryColor != value)
			{
				elementSecondaryColor = value;
				OnPropertyChanged(nameof(ElementSecondaryColor));
				ValueHasChanged();
			}
		}
	}
	public Color ElementTertiaryColor
	{
		get => elementTertiaryColor;
		set
		{
			if (elementTertiaryColor != value)
			{
				elementTertiaryColor = value;
				OnPropertyChanged(nameof(ElementTertiaryColor));
				ValueHasChanged();
			}
		}
	}
	public Color BackgroundTopColor
	{
		get => backgroundTopColor;
		set
		{
			if (backgroundTopColor != value)
			{
				backgroundTopColor = value;
				OnPropertyChanged(nameof(BackgroundTopColor));
				ValueHasChanged();
			}
		}
	}
	public Color BackgroundBottomColor
	{
		get => backgroundBottomColor;
		set
		{
			if (backgroundBottomColor != value)
			{
				backgroundBottomColor = value;
				OnPropertyChanged(nameof(BackgroundBottomColor));
				ValueHasChanged();
			}
		}
	}
	public Color DirectorArrowColor
	{
		get => directorArrowColor;
		set
		{
			if (directorArrowColor != value)
			{
				directorArrowColor = value;
				OnPropertyChanged(nameof(DirectorArrowColor));
				ValueHasChanged();
			}
		}
	}
	public Color ReflectorArrowColor
	{
		get => reflectorArrowColor;
		set
		{
			if (reflectorArrowColor != value)
			{
				reflectorArrowColor = value;
				OnPropertyChanged(nameof(ReflectorArrowColor));
				ValueHasChanged();
			}
		}
	}
	public Color CenterOfGravityArrowColor
	{
		get => centerOfGravityArrowColor;
		set
		{
			if (centerOfGravityArrowColor != value)
			{
				centerOfGravityArrowColor = value;
				OnPropertyChanged(nameof(CenterOfGravityArrowColor));
				ValueHasChanged();
			}
		}
	}

	// Fields
	private WindLoadSpecification selectedWindLoadSpecification;

	/// <summary>
	/// The setters place no bounds on these counts, so any int the view supplies is stored and
	/// later saved.
	/// </summary>
	private int areaSignificantDigits;
	private int densitySignificantDigits;
	private int forceSignificantDigits;
	private int frequencySignificantDigits;
	private int lengthInchSignificantDigits;
	private int lengthFootSignificantDigits;
	private int massSignificantDigits;
	private int pressureSignificantDigits;
	private int speedSignificantDigits;
	private int torqueSignificantDigits;
	private int volumeSignificantDigits;
	private string defaultTubingFile;


	// Graphics
	private bool showLabels;
	private bool showDetails;
	private bool showNames;
	private bool showRadius;
	private bool showCutaway;

	private Color labelBackgroundColor;
	private Color labelTextColor;
	private Color mastColor;
	private Color radiusColor;
	private Color boomPrimaryColor;
	private Color boomSecondaryColor;
	private Color elementPrimaryColor;
	private Color elementSecondaryColor;
	private Color elementTertiaryColor;
	private Color backgroundTopColor;
	private Color backgroundBottomColor;
	private Color directorArrowColor;
	private Color reflectorArrowColor;
	private Color centerOfGravityArrowColor;

	/// <summary>
	/// Set by any setter that receives a new value, and cleared only at the end of LoadDefaults and
	/// OnSave; changing a value and then changing it back still leaves it set.
	/// </summary>
	private bool isDirty;

	private bool? dialogResult;
	private string openSaveDirectory;

	/// <summary>
	/// Only Close assigns this, always with true; Save and Reset leave it untouched.
	/// </summary>
	public bool? DialogResult
	{
		get => dialogResult;
		private set
		{
			this.SetProperty(ref dialogResult, value);
		}
	}
	#endregion

	#region Commands
	/// <summary>
	/// Each command is created in InitializeCommands with a predicate; bound controls re-query that
	/// predicate only when CanExecute() calls NotifyCanExecuteChanged.
	/// </summary>
	public RelayCommand SaveCommand { get; private set; }
	public RelayCommand ResetCommand { get; private set; }
	public RelayCommand CloseCommand { get; private set; }
	#endregion

	#region Methods

	/// <summary>
	/// Shorthand for the shared Settings.Default instance that every load and save in this class
	/// reads and writes.
	/// </summary>
	private static RalsaLio.Properties.Settings Settings => RalsaLio.Properties.Settings.Default;
	protected void InitializeCommands()
	{
		SaveCommand = new RelayCommand(OnSave, CanSave);
		ResetCommand = new RelayCommand(OnReset, CanReset);
		CloseCommand = new RelayCommand(Close, CanClose);
	}
	/// <summary>
	/// Reset and Save share one rule: both are enabled only while unsaved edits exist.
	/// </summary>
	private bool CanReset()
	{
		return isDirty;
	}
	private void OnReset()
	{
		// Repeats the command predicate so a direct call while nothing has changed does nothing.
		if (!CanReset())
		{
			return;
		}

		// Reloads the last saved values rather than factory defaults, so any unsaved edits are
		// discarded.
		LoadDefaults();
	}
	private bool CanSave()
	{
		return isDirty;
	}
	private void OnSave()
	{
		// Mirrors the command predicate, so an unchanged dialog is never written back.
		if (!CanSave())
		{
			return;
		}

		// Copies every edited value into the shared settings object; nothing is persisted until
		// Save() is called below.
		Settings.AreaSignificantDigits = AreaSignificantDigits;
		Settings.DefaultTubingFile = DefaultTubingFile;
		Settings.OpenSaveDirectory = OpenSaveDirectory;
		Settings.DensitySignificantDigits = DensitySignificantDigits;
		Settings.ForceSignificantDigits = ForceSignificantDigits;
		Settings.FrequencySignificantDigits = FrequencySignificantDigits;
		Settings.LengthFootMeterSignificantDigits = LengthFootSignificantDigits;
		Settings.LengthInchMillimeterSignificantDigits = LengthInchSignificantDigits;
		Settings.MassSignificantDigits = MassSignificantDigits;
		Settings.PressureSignificantDigits = PressureSignificantDigits;
		Settings.SpeedSignificantDigits = SpeedSignificantDigits;
		Settings.TorqueSignificantDigits = TorqueSignificantDigits;
		Settings.VolumeSignificantDigits = VolumeSignificantDigits;
		Settings.WindLoadSpecification = SelectedWindLoadSpecification;

		Settings.ShowLabels = ShowLabels;
		Settings.ShowDetails = ShowDetails;
		Settings.ShowNames = ShowNames;
		Settings.ShowRadius = ShowRadius;
		Settings.ShowCutaway = ShowCutaway;

		Settings.LabelBackgroundColor = LabelBackgroundColor;
		Settings.LabelTextColor = LabelTextColor;
		Settings.MastColor = MastColor;
		Settings.RadiusColor = RadiusColor;
		Settings.BoomPrimaryColor = BoomPrimaryColor;
		Settings.BoomSecondaryColor = BoomSecondaryColor;
		Settings.ElementPrimaryColor = ElementPrimaryColor;
		Settings.ElementSecondaryColor = ElementSecondaryColor;
		Settings.ElementTertiaryColor = ElementTertiaryColor;
		Settings.BackgroundTopColor = BackgroundTopColor;
		Settings.BackgroundBottomColor = BackgroundBottomColor;
		Settings.DirectorArrowColor = DirectorArrowColor;
		Settings.ReflectorArrowColor = ReflectorArrowColor;
		Settings.CenterOfGravityArrowColor = CenterOfGravityArrowColor;

		// Written back exactly as it was loaded, so saving keeps the stored window size.
		Settings.YMWindowSize = ymwindowsize;

		// Persists all the values assigned above in one call.
		Settings.Save();

		// Cleared only after persisting, so Save and Reset become disabled once the stored values
		// and the dialog agree.
		isDirty = false;

		// Passes the new tubing file to AntennaDataService, reading it back from the settings just
		// saved; LoadDefaults later takes it from the service.
		AntennaDataService.DefaultTubingFile = RalsaLio.Properties.Settings.Default.DefaultTubingFile;

		// Refreshes both command states so the cleared flag disables Save and Reset.
		CanExecute();
		// Sent last, after the settings and the tubing file have been updated.
		SendRefreshAllMessage();
	}
	/// <summary>
	/// Closing is always allowed, with or without unsaved edits.
	/// </summary>
	private bool CanClose()
	{
		return true;
	}
	/// <summary>
	/// Closing does not save; unsaved edits remain only in this view model and are not written to
	/// Settings.
	/// </summary>
	private void Close()
	{
		if (!CanClose())
		{
			return;
		}

		// The outcome is true whether or not anything was saved.
		DialogResult = true;
	}
	/// <summary>
	/// Makes Reset and Save re-evaluate their predicates; Close is not refreshed because its
	/// predicate never changes.
	/// </summary>
	private void CanExecute()
	{
		ResetCommand.NotifyCanExecuteChanged();
		SaveCommand.NotifyCanExecuteChanged();
	}
	/// <summary>
	/// Runs from every setter after a real change, including the assignments LoadDefaults makes, so
	/// isDirty becomes true and both commands refresh.
	/// </summary>
	private void ValueHasChanged()
	{
		isDirty = true;
		CanExecute();
	}
	/// <summary>
	/// Used both at construction and by Reset, so it must leave the view model in the same clean
	/// state either way.
	/// </summary>
	private void LoadDefaults()
	{
		AreaSignificantDigits = Settings.AreaSignificantDigits;
		// Taken from AntennaDataService rather than from Settings.
		DefaultTubingFile = AntennaDataService.DefaultTubingFile;
		OpenSaveDirectory = Settings.OpenSaveDirectory;
		DensitySignificantDigits = Settings.DensitySignificantDigits;
		ForceSignificantDigits = Settings.ForceSignificantDigits;
		FrequencySignificantDigits = Settings.FrequencySignificantDigits;
		LengthFootSignificantDigits = Settings.LengthFootMeterSignificantDigits;
		LengthInchSignificantDigits = Settings.LengthInchMillimeterSignificantDigits;
		MassSignificantDigits = Settings.MassSignificantDigits;
		PressureSignificantDigits = Settings.PressureSignificantDigits;
		SpeedSignificantDigits = Settings.SpeedSignificantDigits;
		TorqueSignificantDigits = Settings.TorqueSignificantDigits;
		VolumeSignificantDigits = Settings.VolumeSignificantDigits;
		SelectedWindLoadSpecification = Settings.WindLoadSpecification;

		ShowLabels = Settings.ShowLabels;
		ShowDetails = Settings.ShowDetails;
		ShowNames = Settings.ShowNames;
		ShowRadius = Settings.ShowRadius;
		ShowCutaway = Settings.ShowCutaway;

		LabelBackgroundColor = Settings.LabelBackgroundColor;
		LabelTextColor = Settings.LabelTextColor;
		MastColor = Settings.MastColor;
		RadiusColor = Settings.RadiusColor;
		BoomPrimaryColor = Settings.BoomPrimaryColor;
		BoomSecondaryColor = Settings.BoomSecondaryColor;
		ElementPrimaryColor = Settings.ElementPrimaryColor;
		ElementSecondaryColor = Settings.ElementSecondaryColor;
		ElementTertiaryColor = Settings.ElementTertiaryColor;
		BackgroundTopColor = Settings.BackgroundTopColor;
		BackgroundBottomColor = Settings.BackgroundBottomColor;
		DirectorArrowColor = Settings.DirectorArrowColor;
		ReflectorArrowColor = Settings.ReflectorArrowColor;
		CenterOfGravityArrowColor = Settings.CenterOfGravityArrowColor;

		// Assigned to the field directly, so it does not go through ValueHasChanged.
		ymwindowsize = Settings.YMWindowSize;

		// Each setter above may have marked the dialog dirty; clearing the flag here and
		// refreshing the commands makes freshly loaded values count as having no unsaved edits.
		isDirty = false;
		CanExecute();


	}
	#endregion

}
