/*
 * Builds and keeps up to date a collection of WPF 3D visuals that draws the antenna in a Helix
 * viewport: a mast, boom tube sections with support lines, element tubes, and optional stress
 * labels, a centre-of-gravity marker and a turning-radius ring. CreateModel appends everything to
 * Visual3DObjects in a fixed order, taking colors from Settings and geometry from the Antenna boom
 * and its elements. Display toggles and refresh messages all go through ScheduleRecreate3DObjects,
 * which either restarts a DispatcherTimer or rebuilds at once. RecreateNow defers work while the
 * view is hidden by setting pendingRecreate, which IsViewVisible replays once the view is shown
 * again. A rebuild clears the collection and reruns CreateModel on the dispatcher; two commands
 * open a 3D controls dialog and export a screenshot.
 */
using System.Collections.ObjectModel;
using System.Drawing;
using System.Globalization;
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Media3D;
using System.Windows.Threading;
using CommunityToolkit.Mvvm.Input;
using HelixToolkit.Wpf;
using MvvmDialogs;
using MvvmDialogs.FrameworkDialogs.SaveFile;
using UnitsNet;
using RalsaLio.Models;
using FenneMex.Extensions;
using RalsaLio.Properties;
using Color = System.Drawing.Color;
using Point = System.Windows.Point;
using Element = FenneMex.Models.Element;
using Settings = RalsaLio.Properties.Settings;

namespace RalsaLio.ViewModels
{
    public class ThreeDimensionalViewModel: YMViewModelBase
    {
        private readonly IDialogService dialogService;
        private bool displaySectionDetails;
        private bool displayLabels;
        private bool displayCutawayTubes;
        private bool displayNames;
        private bool displayRadius;
        private bool displayCenterOfGravity;
        /// <summary>
        /// Debounce timer: each schedule call restarts it, so a burst of changes produces only one
        /// rebuild, one interval after the last change.
        /// </summary>
        private readonly DispatcherTimer recreateTimer;
        /// <summary>
        /// Set when a rebuild was asked for while the view was hidden; the IsViewVisible setter
        /// consumes it when the view becomes visible again.
        /// </summary>
        private bool pendingRecreate;
        private bool isViewVisible = true;

        /// <summary>
        /// The timer and its interval are set up before any toggle can schedule a rebuild. The
        /// display flags are read from Settings before the first CreateModel, which runs
        /// synchronously here rather than through the dispatcher.
        /// </summary>
        public ThreeDimensionalViewModel(IDialogService dialogService)
        {
            this.dialogService = dialogService;
            recreateTimer = new DispatcherTimer();
            recreateTimer.Tick += RecreateTimer_Tick;
            RecreateDebounceInterval = TimeSpan.FromMilliseconds(250);
            DebounceRecreate = true;
            OnlyRecreateWhenVisible = true;
            displaySectionDetails = Settings.Default.ShowDetails;
            displayLabels = Settings.Default.ShowLabels;
            displayCutawayTubes = Settings.Default.ShowCutaway;
            displayNames = Settings.Default.ShowNames;
            displayRadius = Settings.Default.ShowRadius;
            displayCenterOfGravity = Settings.Default.ShowCenterOfGravity;
            
            CreateModel();
            InitializeCommands();
            InitializeMessenger();
        }

        public ObservableCollection<Visual3D> Visual3DObjects  { get; private set; }

        public bool DebounceRecreate { get; set; }

        public bool OnlyRecreateWhenVisible { get; set; }

        /// <summary>
        /// Backed directly by the timer's Interval. A zero or negative value is replaced by 250 ms,
        /// so a value of -5 ms, for example, ends up as 250 ms.
        /// </summary>
        public TimeSpan RecreateDebounceInterval
        {
            get => recreateTimer.Interval;
            set
            {
                if (value <= TimeSpan.Zero)
                {
                    value = TimeSpan.FromMilliseconds(250);
                }
                recreateTimer.Interval = value;
            }
        }

        public bool IsViewVisible
        {
            get => isViewVisible;
            set
            {
                // Returning early on an unchanged value avoids a redundant notification and a
                // duplicate rebuild.
                if (isViewVisible == value) return;
                isViewVisible = value;
                OnPropertyChanged(nameof(IsViewVisible));

                // Only the hidden-to-visible transition replays a rebuild that was deferred while
                // hidden. The flag is cleared first so that RecreateNow is not re-entered through
                // it.
                if (isViewVisible && pendingRecreate)
                {
                    pendingRecreate = false;
                    RecreateNow();
                }
            }
        }

        /// <summary>
        /// A new brush is created on every read, so changed background colors appear the next time
        /// the binding reads the property. The 90 degree angle gives a vertical gradient from the
        /// top color to the bottom color.
        /// </summary>
        public LinearGradientBrush Background => new(DrawingColorToColor(Settings.Default.BackgroundTopColor),
            DrawingColorToColor(Settings.Default.BackgroundBottomColor), 90);

        #region Properties

        /// <summary>
        /// Each display toggle follows the same pattern: it acts only on a real change, raises
        /// PropertyChanged, then schedules a rebuild. The new value is not written back to
        /// Settings.
        /// </summary>
        public bool DisplaySectionDetails
        {
            get => displaySectionDetails;
            set
            {
                if(displaySectionDetails != value)
                {
                    displaySectionDetails = value;
                    OnPropertyChanged(nameof(DisplaySectionDetails));
                    Recreate3DObjects();
                }
            }
        }

        public bool DisplayLabels
        {
            get => displayLabels;
            set
            {
                if(displayLabels != value)
                {
                    displayLabels = value;
                    OnPropertyChanged(nameof(DisplayLabels));
                    Recreate3DObjects();
                }
            }
        }

        public bool DisplayCutawayTubes
        {
            get => displayCutawayTubes;
            set
            {
                if(displayCutawayTubes != value)
                {
                    displayCutawayTubes = value;
                    OnPropertyChanged(nameof(DisplayCutawayTubes));
                    Recreate3DObjects();
                }
            }
        }

        public bool DisplayCenterOfGravity
        {
            get => displayCenterOfGravity;
            set
            {
                if(displayCenterOfGravity != value)
                {
                    displayCenterOfGravity = value;
                    OnPropertyChanged(nameof(DisplayCenterOfGravity));
                    Recreate3DObjects();
                }
            }
        }

        public bool DisplayNames
        {
            get => displayNames;
            set
            {
                if(displayNames != value)
                {
                    displayNames = value;
                    OnPropertyChanged(nameof(DisplayNames));
                    Recreate3DObjects();
                }
            }
        }

        public bool DisplayRadius
        {
            get => displayRadius;
            set
            {
                if(displayRadius != value)
                {
                    displayRadius = value;
                    OnPropertyChanged(nameof(DisplayRadius));
                    Recreate3DObjects();
                }
            }
        }

        #endregion

        #region Commands

        public RelayCommand Display3DControlsDialogCommand { get; private set; }

        public RelayCommand<HelixViewport3D> TakeScreenshotCommand { get; private set; }

        #endregion

        #region Methods

        protected void InitializeCommands()
        {
            TakeScreenshotCommand = new RelayCommand<HelixViewport3D>(OnTakeScreenshot);
            Display3DControlsDialogCommand = new RelayCommand(OnShow3DControlDialog);
        }

        /// <summary>
        /// Converts a System.Drawing color to a WPF brush, keeping the alpha channel so translucent
        /// setting colors stay translucent.
        /// </summary>
        private static SolidColorBrush DrawingColorToMediaBrush(Color color) => new(DrawingColorToColor(color));

        private static System.Windows.Media.Color DrawingColorToColor(Color color) => 
            System.Windows.Media.Color.FromArgb(color.A, color.R, color.G, color.B);

        /// <summary>
        /// Adds one billboard label as its own visual. Its label and pin colors come from Settings,
        /// and its screen offset lifts the text above the pinned 3D point. Each caller picks a
        /// different offset so labels near the same point do not overlap.
        /// </summary>
        private void DrawBillboard(BillboardTextItem pin, double offset)
        {
            Visual3DObjects.Add(new BillboardTextGroupVisual3D
            {
                Items = [pin],
                Background = DrawingColorToMediaBrush(Settings.Default.LabelBackgroundColor),
                Foreground = DrawingColorToMediaBrush(Settings.Default.LabelTextColor),
                PinBrush = DrawingColorToMediaBrush(Settings.Default.LabelBackgroundColor),
                BorderThickness = new Thickness(1),
                FontSize = 14,
                Padding = new Thickness(1),
                Offset = new Vector(0, offset),
                IsEnabled = DisplayLabels
            });
        }

        private void CreateModel()
        {
            // The collection is created once and then reused, so the view binding keeps the same
            // instance. Lights are added only when the collection is empty, which is the case
            // after RecreateNow clears it.
            Visual3DObjects ??= new ObservableCollection<Visual3D>();
            if(Visual3DObjects.Count == 0)
            {
                Visual3DObjects.Add(new DefaultLights());
            }

            double mountPoint = Antenna.Boom.MountPoint.Value;
            // With a non-zero exposed length, this takes the largest DimensionY among boom
            // sections that contain the mount point, or 3 inches if none contains it. Without a
            // boom it falls back to 6. The mast, support lines and arrows below are all offset by
            // this value.
            double boomDiameterAtMountPoint = Antenna.Boom.ExposedLength > Length.Zero ? 
                Antenna.Boom.PhysicalSections
                    .Where(a => a.Item.Interval.Contains(Antenna.Boom.MountPoint))
                    .Select(a => a.Item.Tube.DimensionY)
                    .DefaultIfEmpty(Length.FromInches(3))
                    .Max()
                    .Value : 6;

            // The drawing order decides the order of items in the collection. The mast and boom
            // are added before the elements and the radius ring.
            DrawMast(mountPoint, boomDiameterAtMountPoint);
            DrawBoom(boomDiameterAtMountPoint);
            DrawElements();
            DrawTurningRadius(mountPoint);
        }

        private void DrawMast(double mountPoint, double boomDiameterAtMountPoint)
        {
            // A solid vertical pipe at x = mountPoint running from z = -50 to z = 50. It is
            // shifted to y = -diameter so it stands beside the boom; with a diameter of 2, for
            // example, its axis lies at y = -2.
            PipeVisual3D pipeVisual3D = new()
            {
                Fill = DrawingColorToMediaBrush(Settings.Default.MastColor),
                Diameter = boomDiameterAtMountPoint,
                InnerDiameter = 0,
                Point1 = new Point3D(mountPoint, -boomDiameterAtMountPoint, -50),
                Point2 = new Point3D(mountPoint, -boomDiameterAtMountPoint, 50),
                ThetaDiv = 64,
                Visible = true
            };
            Visual3DObjects.Add(pipeVisual3D);
        }

        private void DrawBoom(double boomDiameterAtMountPoint)
        {
            DrawBoomPhysicalSections();
            DrawBoomDirectorSupportLines(boomDiameterAtMountPoint);
            DrawBoomReflectorSupportLines(boomDiameterAtMountPoint);
            DrawBoomCenterOfGravity(boomDiameterAtMountPoint);
            DrawBoomDirectorMechanicalStressLabels();
            DrawBoomReflectorMechanicalStressLabels();
            DrawBoomDirectorAndReflectorLabels(boomDiameterAtMountPoint);
        }

        private void DrawBoomPhysicalSections()
        {
            int n = 0;
            foreach (var section in Antenna.Boom.PhysicalSections)
            {
                // Alternates the boom colors per section. Section 0 gets the secondary color,
                // section 1 the primary, and so on.
                SolidColorBrush color = n % 2 == 1
                    ? DrawingColorToMediaBrush(Settings.Default.BoomPrimaryColor)
                    : DrawingColorToMediaBrush(Settings.Default.BoomSecondaryColor);

                var tube = RalsaLio.Models.TubeVisual3D.TubeVisual3DFactory
                    .Create(section.Item, color, false, false, 0, 0, DisplayCutawayTubes);
                Visual3DObjects.Add(tube);
                n++;
            }
        }

        private void DrawBoomDirectorSupportLines(double boomDiameterAtMountPoint)
        {
            // A zero director support means there is no support line to draw.
            if (Antenna.Boom.DirectorSupport.CompareTo(Length.Zero) == 0)
            {
                return;
            }

            // Uses the largest equivalent radius of the boom sections that contain the support
            // point. If none contains it, the first physical section is used, so the line ends on
            // the boom surface.
            double boomRadiusAtDirectorSupport = Antenna.Boom.PhysicalSections
                .Where(a => a.Item.Interval.Contains(Antenna.Boom.MountPoint + Antenna.Boom.DirectorSupport))
                .DefaultIfEmpty(Antenna.Boom.Sections.PhysicalSections.First())
                .Select(a => a.Item.Tube.EquivalentRadius)
                .Max().Value;
            // The line runs from a point on the mast at z = 30 to the top of the boom at the
            // support point, forward of the mount.
            LinesVisual3D line = new()
            {
                Points = [
                        new Point3D(Antenna.Boom.MountPoint.Value, -boomDiameterAtMountPoint, 30),
                        new Point3D((Antenna.Boom.MountPoint + Antenna.Boom.DirectorSupport).Value, 0, boomRadiusAtDirectorSupport)
                    ]
            };
            Visual3DObjects.Add(line);
        }

        private void DrawBoomReflectorSupportLines(double boomDiameterAtMountPoint)
        {
            // A zero reflector support means there is no support line to draw; otherwise this
            // mirrors the director line on the other side of the mount point.
            if (Antenna.Boom.ReflectorSupport.CompareTo(Length.Zero) == 0)
            {
                return;
            }

            // The Where uses the reflector-side point, mount point minus support, where the line
            // ends.
            double boomRadiusAtReflectorSupport = Antenna.Boom.PhysicalSections
                .Where(a => a.Item.Interval.Contains(Antenna.Boom.MountPoint - Antenna.Boom.ReflectorSupport))
                .DefaultIfEmpty(Antenna.Boom.Sections.PhysicalSections.First())
                .Select(a => a.Item.Tube.EquivalentRadius).Max().Value;
            LinesVisual3D line = new()
            {
                Points = [
                        new Point3D(Antenna.Boom.MountPoint.Value, -boomDiameterAtMountPoint, 30),
                        new Point3D((Antenna.Boom.MountPoint - Antenna.Boom.ReflectorSupport).Value, 0, boomRadiusAtReflectorSupport)
                    ]
            };
            Visual3DObjects.Add(line);
        }

        private void DrawBoomCenterOfGravity(double boomDiameterAtMountPoint)
        {
            // Nothing is drawn unless the centre-of-gravity display is switched on.
            if (!DisplayCenterOfGravity)
            {
                return;
            }

            // The arrow points up from 5 below to the underside of the boom. With a diameter of 2,
            // for example, it runs from z = -6 to z = -1, and the two text lines sit at z = -7 and
            // z = -9.
            ArrowVisual3D arrow = new()
            {
                Point1 = new Point3D(Antenna.Boom.CenterOfGravity.Value, 0, -boomDiameterAtMountPoint / 2 - 5),
                Point2 = new Point3D(Antenna.Boom.CenterOfGravity.Value, 0, -boomDiameterAtMountPoint / 2),
                Diameter = 1,
                Fill = DrawingColorToMediaBrush(Settings.Default.CenterOfGravityArrowColor)
            };
            Visual3DObjects.Add(arrow);

            Visual3DObjects.Add(item: new TextVisual3D
            {
                Position = new Point3D(Antenna.Boom.CenterOfGravity.Value, 0, -boomDiameterAtMountPoint / 2 - 6),
                Height = 2,
                Text = Resources.CenterOfGravity ?? string.Empty
            });

            Visual3DObjects.Add(new TextVisual3D
            {
                Position = new Point3D(Antenna.Boom.CenterOfGravity.Value, 0, -boomDiameterAtMountPoint / 2 - 8),
                Height = 2,
                Text = Antenna.Boom.CenterOfGravity.ToString("s2", CultureInfo.CurrentCulture) ?? string.Empty
            });
        }

        private void DrawBoomDirectorMechanicalStressLabels()
        {
            if (!DisplayLabels)
            {
                return;
            }

            // Each mechanical section is wrapped with the director support length; the wrapper
            // supplies the Start and CombinedStress values used below.
            var boomSectionsDirector = Antenna.Boom.MechanicalSectionsDirector
                .Select(a => new MechanicalSectionViewModel(a, Antenna.Boom.DirectorSupport))
                .ToList();

            foreach (MechanicalSectionViewModel boomSection in boomSectionsDirector)
            {
                // Director sections are measured forward from the mount point, so the label
                // position is MountPoint plus Start.
                Length position = Antenna.Boom.MountPoint + boomSection.Start;
                // Also matches sections whose interval ends exactly at the position. A point on a
                // joint between two tubes then takes the larger radius of the two.
                double boomRadius = Antenna.Boom.Sections.PhysicalSections
                    .Where(a => a.Item.Interval.Contains(position) ||
                        a.Item.Interval.End.CompareTo(position) == 0)
                    .DefaultIfEmpty(Antenna.Boom.Sections.PhysicalSections.First())
                    .Select(a => a.Item.Tube.EquivalentRadius).Max().Value;
                // Sections with zero combined stress get no label. The radius is still computed
                // first, but it is not used for them.
                if (boomSection.CombinedStress.CompareTo(Pressure.Zero) == 0)
                {
                    continue;
                }

                BillboardTextItem pin = new()
                {
                    Text = boomSection.CombinedStress.ToOutputString(2),
                    Position = new Point3D(position.Value, 0, -boomRadius)
                };
                // An offset of 40 here and 65 for the reflector keeps the two label sets apart on
                // screen.
                DrawBillboard(pin, 40);
            }
        }

        private void DrawBoomReflectorMechanicalStressLabels()
        {
            if (!DisplayLabels)
            {
                return;
            }

            var boomSectionsReflector = Antenna.Boom.MechanicalSectionsReflector
                .Select(a => new MechanicalSectionViewModel(a, Antenna.Boom.ReflectorSupport))
                .ToList();

            foreach (MechanicalSectionViewModel boomSection in boomSectionsReflector)
            {
                // Reflector sections are measured backwards from the mount point, so their Start
                // is subtracted.
                Length position = Antenna.Boom.MountPoint - boomSection.Start;
                double boomRadius = Antenna.Boom.Sections.PhysicalSections
                    .Where(a => a.Item.Interval.Contains(position))
                    .DefaultIfEmpty(Antenna.Boom.Sections.PhysicalSections.First())
                    .Select(a => a.Item.Tube.EquivalentRadius).Max().Value;
                if (boomSection.CombinedStress.CompareTo(Pressure.Zero) == 0)
                {
                    continue;
                }

                BillboardTextItem pin = new()
                {
                    Text = boomSection.CombinedStress.ToOutputString(2),
                    Position = new Point3D(position.Value, 0, -boomRadius)
                };
                DrawBillboard(pin, 65);
            }
        }

        private void DrawBoomDirectorAndReflectorLabels(double boomDiameterAtMountPoint)
        {
            if (!DisplayLabels)
            {
                return;
            }

            // The two arrows start together at the mast top (z = 50) and point 10 units forward
            // (director) or backward (reflector). Their captions sit 7 units out and 2.5 units
            // higher.
            ArrowVisual3D directorArrow = new()
            {
                Point1 = new Point3D(Antenna.Boom.MountPoint.Value, -boomDiameterAtMountPoint, 50),
                Point2 = new Point3D(Antenna.Boom.MountPoint.Value + 10, -boomDiameterAtMountPoint, 50),
                Diameter = 1,
                Fill = DrawingColorToMediaBrush(Settings.Default.DirectorArrowColor)
            };
            Visual3DObjects.Add(directorArrow);
            Visual3DObjects.Add(new TextVisual3D
            {
                Position = new Point3D(Antenna.Boom.MountPoint.Value + 7, -boomDiameterAtMountPoint, 52.5),
                Height = 2,
                Text = Resources.Director ?? string.Empty
            });

            ArrowVisual3D reflectorArrow = new()
            {
                Point1 = new Point3D(Antenna.Boom.MountPoint.Value, -boomDiameterAtMountPoint, 50),
                Point2 = new Point3D(Antenna.Boom.MountPoint.Value - 10, -boomDiameterAtMountPoint, 50),
                Diameter = 1,
                Fill = DrawingColorToMediaBrush(Settings.Default.ReflectorArrowColor)
            };
            Visual3DObjects.Add(reflectorArrow);
            Visual3DObjects.Add(new TextVisual3D
            {
                Position = new Point3D(Antenna.Boom.MountPoint.Value - 7, -boomDiameterAtMountPoint, 52.5),
                Height = 2,
                Text = Resources.Reflector ?? string.Empty
            });
        }

        private void DrawElements()
        {
            foreach(var element in Antenna.Boom.Elements)
            {
                            DrawElement(element);
            }
        }

        private void DrawElement(Element element)
        {
            double elementLocationOnBoom = element.Location.Value;
            // Boom equivalent radius at the element's location, or 0 when no boom section covers
            // it.
            double boomRadiusAtElementMountPoint = Antenna.Boom.Sections.PhysicalSections
                .Where(a => a.Item.Interval.Contains(element.Location))
                .Select(a => a.Item.Tube.EquivalentRadius)
                .DefaultIfEmpty(Length.FromInches(0))
                .Max()
                .Value;

            // Element equivalent radius at its own centre (position zero along the element), or 0
            // when no section covers it.
            double elementRadiusAtMountPoint = element.PhysicalSections
                .Where(a => a.Item.Interval.Contains(Length.Zero))
                .Select(a => a.Item.Tube.EquivalentRadius)
                .DefaultIfEmpty(Length.FromInches(0))
                .Max()
                .Value;

            // Lifts the element so it rests on top of the boom. A boom radius of 1 and an element
            // radius of 0.5, for example, give z = 1.5.
            double translateZAmount = boomRadiusAtElementMountPoint + elementRadiusAtMountPoint;

            DrawElementPhysicalSections(element, elementLocationOnBoom, translateZAmount);
            DrawElementSupportLines(element, boomRadiusAtElementMountPoint, elementRadiusAtMountPoint, translateZAmount);
            DrawElementMechanicalStressLabels(element, elementLocationOnBoom, translateZAmount);
               
            // The name text is placed 5 units above the element's centre radius.
            if(DisplayNames)
            {
                Visual3DObjects.Add(new TextVisual3D
                {
                    Position = new Point3D(elementLocationOnBoom, 0, elementRadiusAtMountPoint + 5),
                    Height = 2,
                    Text = element.Name ?? string.Empty
                });
            }
        }

        private void DrawElementPhysicalSections(Element element, double elementLocationOnBoom, double translateZAmount)
        {
            int n = 0;
            foreach (var physicalSection in element.Sections.PhysicalSections)
            {
                // Element sections cycle through three colors by index: 0 primary, 1 secondary, 2
                // tertiary, 3 primary again.
                SolidColorBrush color = n % 3 == 0
                    ? DrawingColorToMediaBrush(Settings.Default.ElementPrimaryColor)
                    : n % 3 == 1
                        ? DrawingColorToMediaBrush(Settings.Default.ElementSecondaryColor)
                        : DrawingColorToMediaBrush(Settings.Default.ElementTertiaryColor);
                // Each section becomes two tubes that differ only in the fourth argument to
                // Create. Both are placed at the element's boom location and raised by
                // translateZAmount.
                var tube0 = RalsaLio.Models.TubeVisual3D.TubeVisual3DFactory.Create(physicalSection.Item, color, true, false,
                    elementLocationOnBoom, translateZAmount, DisplayCutawayTubes);
                Visual3DObjects.Add(tube0);

                var tube1 = RalsaLio.Models.TubeVisual3D.TubeVisual3DFactory.Create(physicalSection.Item, color, true, true,
                    elementLocationOnBoom, translateZAmount, DisplayCutawayTubes);
                Visual3DObjects.Add(tube1);
                n++;
            }
        }

        private void DrawElementSupportLines(Element element, double boomRadiusAtElementMountPoint,
            double elementRadiusAtMountPoint, double translateZAmount)
        {
            Length elementSupport = element.Support;
            // A zero support length means the element has no support lines.
            if (elementSupport.CompareTo(Length.Zero) == 0)
            {
                return;
            }

            // Takes the largest Cy among the element sections that contain the support distance.
            // If none contains it, the first section is used.
            double radiusAtSupport = element.Sections.PhysicalSections
                .Where(a => a.Item.Interval.Contains(element.Support))
                .DefaultIfEmpty(element.Sections.PhysicalSections.First())
                .Select(a => a.Item.Tube.Cy).Max().Value;

            // LinesVisual3D pairs the points into separate segments, so these six points give
            // three lines. All three start from (location, 0, 20): one goes to each side at
            // ±support, and one goes down to the element's top at its centre.
            LinesVisual3D line = new()
            {
                Points =
                    [
                        new Point3D(element.Location.Value, 0, 20),
                        new Point3D(element.Location.Value, elementSupport.Value,
                            boomRadiusAtElementMountPoint + elementRadiusAtMountPoint + radiusAtSupport),
                        new Point3D(element.Location.Value, 0, 20),
                        new Point3D(element.Location.Value, 0, translateZAmount + elementRadiusAtMountPoint),
                        new Point3D(element.Location.Value, 0, 20),
                        new Point3D(element.Location.Value, -elementSupport.Value,
                            boomRadiusAtElementMountPoint + elementRadiusAtMountPoint + radiusAtSupport)
                    ]
            };
            Visual3DObjects.Add(line);
        }

        private void DrawElementMechanicalStressLabels(Element element, double elementLocationOnBoom, double translateZAmount)
        {
            if (!DisplayLabels) return;

            // The offset drops by 15 for every section, including unlabelled ones, so the
            // billboard offsets go 40, 55, 70 and so on. This keeps stacked labels apart.
            int offset = 0;
            var elementSections = element.MechanicalSections
                .Select(a => new MechanicalSectionViewModel(a, element.Support))
                .ToList();

            foreach (var elementSection in elementSections)
            {
                var elementRadius = element.Sections.PhysicalSections
                    .Where(a => a.Item.Interval.Contains(elementSection.Start))
                    .DefaultIfEmpty(element.Sections.PhysicalSections.First())
                    .Select(a => a.Item.Tube.EquivalentRadius).Max().Value;
                // The label is pinned just below the element: its lift minus the radius at the
                // section start.
                double labelZ = translateZAmount - elementRadius;

                string labelText = string.Empty;
                if (DisplaySectionDetails)
                {
                    // With section details on, the label has three lines: the stress, the
                    // description and the interval. Otherwise it shows the stress only.
                    labelText = $"{elementSection.CombinedStress.ToOutputString(2)}{Environment.NewLine}{elementSection.Description}{Environment.NewLine}{elementSection.Interval}";
                }
                else
                {
                    labelText = $"{elementSection.CombinedStress.ToOutputString(2)}";
                }

                // Zero-stress sections are skipped, but the offset below still advances for them.
                if (elementSection.CombinedStress.CompareTo(Pressure.Zero) != 0)
                {
                    BillboardTextItem pin = new()
                    {
                        Text = labelText,
                        Position = new Point3D(elementLocationOnBoom, elementSection.Start.Value, labelZ),
                    };
                    DrawBillboard(pin, 40 - offset);
                }

                offset -= 15;
            }
        }

        private void DrawTurningRadius(double mountPoint)
        {
            // No ring is drawn for a zero or negative radius, or when the radius display is off.
            if (Antenna.Radius <= Length.Zero || !DisplayRadius)
            {
                return;
            }

            // A full 360 degree annulus one unit wide, centred on the mount point. ThetaDiv 1024
            // keeps a large circle smooth.
            PieSliceVisual3D visual3D = new()
            {
                Fill = DrawingColorToMediaBrush(Settings.Default.RadiusColor),
                Center = new Point3D(mountPoint, 0, 0),
                OuterRadius = Antenna.Radius.Value,
                InnerRadius = Antenna.Radius.Value - 1,
                StartAngle = 0,
                EndAngle = 360,
                ThetaDiv = 1024
            };
            Visual3DObjects.Add(visual3D);

            // The ring is still drawn when labels are off; only its caption depends on
            // DisplayLabels.
            if (!DisplayLabels)
            {
                return;
            }

            // The caption is pinned on the ring at y = radius, directly beside the mount point.
            BillboardTextItem pin = new()
            {
                Text = Resources.Radius + Environment.NewLine + Antenna.Radius.ToString("s2", CultureInfo.CurrentCulture),
                Position = new Point3D(mountPoint, Antenna.Radius.Value, 0)
            };
            DrawBillboard(pin, 40);
        }

        private void OnShow3DControlDialog()
        {
            ThreeDimensionalControlDialogViewModel threeDimensionalControlDialogViewModel = new();
            // The dialog is shown with this view model as its owner; its result is not used.
            dialogService.ShowDialog(this, threeDimensionalControlDialogViewModel);
        }

        private void OnTakeScreenshot(HelixViewport3D helixViewport)
        {
            SaveFileDialogSettings saveFileDialogSettings = new()
            {
                Title = Resources.SaveScreenshot,
                InitialDirectory = Settings.Default.OpenSaveDirectory,
                Filter = Exporters.Filter,
                CheckFileExists = false
            };

            bool? saveFileDialogResult = dialogService.ShowSaveFileDialog(this, saveFileDialogSettings);
            // Only a true result exports; false or null (the dialog was cancelled) leaves
            // everything as it is.
            if (saveFileDialogResult == true)
            {
                // Both gradient stops are white, so the exported image gets a plain white
                // background instead of the on-screen gradient.
                RadialGradientBrush backgroundBrush = new()
                {
                    GradientOrigin = new Point(0.5, 0.5),
                    Center = new Point(0.5, 0.5),
                    RadiusX = 0.5,
                    RadiusY = 0.5
                };
                backgroundBrush.GradientStops.Add(new GradientStop(Colors.White, 0));
                backgroundBrush.GradientStops.Add(new GradientStop(Colors.White, 1));
                // Writes the viewport to the chosen file; the filter offered comes from
                // Exporters.Filter.
                Viewport3DHelper.Export(helixViewport.Viewport, saveFileDialogSettings.FileName, backgroundBrush);
            }
        }

        private void InitializeMessenger()
        {
        }

        /// <summary>
        /// The timer is stopped first because a DispatcherTimer would otherwise keep ticking. The
        /// rebuild itself still checks visibility and may defer again.
        /// </summary>
        private void RecreateTimer_Tick(object? sender, EventArgs e)
        {
            recreateTimer.Stop();
            pendingRecreate = false;
            RecreateNow();
        }

        private void ScheduleRecreate3DObjects()
        {
            // Without debouncing, a hidden view only records a pending rebuild; otherwise the
            // rebuild happens at once.
            if (!DebounceRecreate)
            {
                if (OnlyRecreateWhenVisible && !IsViewVisible)
                {
                    pendingRecreate = true;
                    return;
                }

                RecreateNow();
                return;
            }

            // The pending flag is cleared because the timer now owns the rebuild. Stop then Start
            // restarts the full interval on every call.
            pendingRecreate = false;
            recreateTimer.Stop();
            recreateTimer.Start();
        }

        public void RecreateNow()
        {
            if (OnlyRecreateWhenVisible && !IsViewVisible)
            {
                pendingRecreate = true;
                return;
            }

            (Application.Current?.Dispatcher ?? Dispatcher.CurrentDispatcher).BeginInvoke(new Action(() =>
            {
                // Prevent crashes if the view is unloaded mid-recreate.
                try
                {
                    // Clearing empties the collection, so CreateModel adds the lights again before
                    // redrawing everything.
                    Visual3DObjects?.Clear();
                    CreateModel();
                }
                catch
                {
                    // Swallow: transient UI teardown / renderer recycle.
                }
            }));
        }

        /// <summary>
        /// Each refresh message schedules a rebuild before passing on to the base handling; the
        /// three handlers below follow the same pattern.
        /// </summary>
        internal override void ReceiveRefreshAllMessage()
        {
            ScheduleRecreate3DObjects();
            base.ReceiveRefreshAllMessage();
        }

        internal override void ReceiveRefreshMaterialMessage()
        {
            ScheduleRecreate3DObjects();
            base.ReceiveRefreshMaterialMessage();
        }

        internal override void ReceiveRefreshTubingMessage()
        {
            ScheduleRecreate3DObjects();
            base.ReceiveRefreshTubingMessage();
        }

        internal override void ReceiveAntennaMessage()
        {
            ScheduleRecreate3DObjects();
            base.ReceiveAntennaMessage();
        }

        /// <summary>
        /// Used by the display toggles so that they share the same debounce and visibility rules as
        /// the messages.
        /// </summary>
        private void Recreate3DObjects() => ScheduleRecreate3DObjects();

        #endregion
    }
}
