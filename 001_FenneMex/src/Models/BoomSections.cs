/*
 * Splits one boom, modelled as a tree of physical sections along its length, at a mount point into
 * two separate section sets: a reflector side measured from the mount point back toward the
 * origin, and a director side measured forward from it. SplitPhysicalSections rebuilds both trees
 * from scratch, so most With… methods first change the geometry and then resplit. Boom-level
 * properties combine the two sides: maxima for stress, radius, sag and displacement, and
 * differences between the sides for resultant forces and moments. A PropertyChanged subscription
 * on the root node keeps the split current through Recalculate, which also clamps the mount point
 * and the supports.
 */
using UnitsNet;
using FenneMex.Enumerations;

namespace FenneMex.Models;

public sealed class BoomSections : Sections, IPhysicalSections, IEquatable<BoomSections>
{
	/// <summary>
	/// Called on every split to fetch the global point loads, measured from the boom origin, that
	/// are then divided between the two sides.
	/// </summary>
	private readonly Func<IEnumerable<PointLoad>> pointLoadRetrievalCallback;
	/// <summary>
	/// Invoked after each resplit that OnPropertyChanged triggers, so the owner can react to the
	/// new sides.
	/// </summary>
	private readonly Action physicalSectionsChangedCallback;

	private ReflectorSections reflectorSections;
	private DirectorSections directorSections;
	/// <summary>
	/// The mount point is always stored in inches; the setter converts other units.
	/// </summary>
	private Length mountPoint = Length.FromInches(0);

	/// <summary>
	///		Instantiates a new <see cref="BoomSections"/>.
	/// </summary>
	public BoomSections(SectionNode headSection, CalculationPrerequisites calculationPrerequisites, Action callback, Func<IEnumerable<PointLoad>> pointloadsCallback) : base(headSection, calculationPrerequisites)
	{
		// Must be assigned before SplitPhysicalSections below, because the split calls it at once.
		pointLoadRetrievalCallback = pointloadsCallback;
		ReflectorSections?.Dispose();
		DirectorSections?.Dispose();
		// Both sides start from an empty placeholder node; the split that follows replaces their
		// head sections with the real trees.
		ReflectorSections = new(new SectionNode(new()), CalculationPrerequisites);
		DirectorSections = new(new SectionNode(new()), CalculationPrerequisites);

		SplitPhysicalSections(PhysicalSections, MountPoint, reflectorSections.Support, directorSections.Support);

		// Assigned last, so any OnPropertyChanged raised during construction finds it null and
		// skips the null-conditional Invoke.
		physicalSectionsChangedCallback = callback;
	}

	public ReflectorSections ReflectorSections
	{
		get { return reflectorSections; }
		private set { reflectorSections = value; }
	}

	public DirectorSections DirectorSections
	{
		get { return directorSections; }
		private set { directorSections = value; }
	}

	public Length MountPoint
	{
		get { return mountPoint; }
		// Out-of-range values (negative, or past ExposedLength) are ignored silently, and the old
		// mount point stays; callers such as WithMountPoint still resplit with that old value.
		private set
		{
			if (value < Length.Zero)
			{
				return;
			}

			if (value > ExposedLength)
			{
				return;
			}

			mountPoint = value.Unit.Equals(UnitsNet.Units.LengthUnit.Inch) ? value : Length.FromInches(value.Inches);
		}
	}

	public Length ReflectorSupport { get { return ReflectorSections.Support; } }
	public Length DirectorSupport { get { return DirectorSections.Support; } }

	/// <summary>
	/// The worst (largest) stress of the two sides is reported; the vertical and horizontal
	/// stresses below follow the same rule.
	/// </summary>
	public override Pressure StressCombined
	{
		get
		{
			Pressure rst = ReflectorSections.StressCombined;
			Pressure dst = DirectorSections.StressCombined;
			return rst >= dst ? rst : dst;
		}
	}

	public override Pressure StressHorizontal
	{
		get
		{
			Pressure rst = ReflectorSections.StressHorizontal;
			Pressure dst = DirectorSections.StressHorizontal;
			return rst >= dst ? rst : dst;
		}
	}

	public override Pressure StressVertical
	{
		get
		{
			Pressure rst = ReflectorSections.StressVertical;
			Pressure dst = DirectorSections.StressVertical;
			return rst >= dst ? rst : dst;
		}
	}

	/// <summary>
	///		Gets the maximum radius of the <see cref="BoomSections"/>.
	/// </summary>
	public override Length Radius
	{
		get
		{
			Length r = ReflectorSections.Radius;
			Length d = DirectorSections.Radius;
			return r > d ? r : d;
		}
	}

	/// <summary>
	/// A side whose exposed length is from 0 to 0.25 inch counts as absent, and only the other
	/// side's VMax is used. For example, if the reflector side is 0.1 in long, the director side's
	/// VMax is returned; otherwise the lower of the two limits governs.
	/// </summary>
	public override Speed VMax
	{
		get
		{
			if (ReflectorSections.ExposedLength >= Length.Zero && ReflectorSections.ExposedLength <= Length.FromInches(.25))
			{
				return DirectorSections.VMax;
			}
			else if (DirectorSections.ExposedLength >= Length.Zero && DirectorSections.ExposedLength <= Length.FromInches(.25))
			{
				return ReflectorSections.VMax;
			}
			else
			{
				Speed r = ReflectorSections.VMax;
				Speed d = DirectorSections.VMax;
				return r < d ? r : d;
			}
		}
	}

	public override Length Sag
	{
		get
		{
			Length rsag = ReflectorSections.Sag;
			Length dsag = DirectorSections.Sag;
			return rsag > dsag ? rsag : dsag;
		}
	}

	public override Length Displacement
	{
		get
		{
			Length rdisp = ReflectorSections.Displacement;
			Length ddisp = DirectorSections.Displacement;
			return rdisp > ddisp ? rdisp : ddisp;
		}
	}

	/// <summary>
	///		Gets the resultant force of the <see cref="BoomSections"/>.
	/// </summary>
	public Force ResultantForce
	{
		get
		{
			// Both components are in pound-force, so Value is in pound-force; a vertical imbalance
			// of 3 lbf and a horizontal one of 4 lbf give 5 lbf.
			return Force.FromPoundsForce(Math.Sqrt(Math.Pow(ResultantVerticalForce.Value, 2) + Math.Pow(ResultantHorizontalForce.Value, 2)));
		}
	}

	/// <summary>
	///		Gets the origin bending moment of the <see cref="BoomSections"/>.
	/// </summary>
	public Torque MomentFromOrigin
	{
		get
		{
			// Mechanical sections follow each other from the origin; physical ones may overlap.
			return MechanicalSections.BendingMomentVertical(CalculationPrerequisites, Length.Zero);
		}
	}

	/// <summary>
	///		Gets the resultant moment of the <see cref="BoomSections"/>.
	/// </summary>
	public Torque ResultantMoment
	{
		get
		{
			// Same vector combination as ResultantForce, in pound-force feet.
			return Torque.FromPoundForceFeet(Math.Sqrt(Math.Pow(ResultantVerticalMoment.Value, 2) + Math.Pow(ResultantHorizontalMoment.Value, 2)));
		}
	}

	/// <summary>
	///		Gets the total vertical force of the <see cref="BoomSections"/>.
	/// </summary>
	public Force TotalVerticalForce { get { return ReflectorSumVerticalForce + DirectorSumVerticalForce; } }

	/// <summary>
	/// The sides pull in opposite directions about the mount point, so the resultant is their
	/// difference, while TotalVerticalForce is their sum.
	/// </summary>
	private Force ResultantVerticalForce { get { return ReflectorSumVerticalForce - DirectorSumVerticalForce; } }

	private Force ReflectorSumVerticalForce
	{
		get
		{
			// Adds the ice-loaded weight of every reflector physical section to the point loads
			// held by the first mechanical section; First() throws if the side has no mechanical
			// sections.
			return Force.FromPoundsForce(ReflectorSections.PhysicalSections.Sum(s => s.Weight(CalculationPrerequisites.IceThickness).PoundsForce) + ReflectorSections.MechanicalSections.First().Item.PointLoads.Sum(pl => pl.Weight.PoundsForce));
		}
	}

	private Force DirectorSumVerticalForce
	{
		get
		{
			return Force.FromPoundsForce(DirectorSections.PhysicalSections.Sum(s => s.Weight(CalculationPrerequisites.IceThickness).PoundsForce) + DirectorSections.MechanicalSections.First().Item.PointLoads.Sum(pl => pl.Weight.PoundsForce));
		}
	}

	/// <summary>
	///		Gets the resultant horizontal force of the <see cref="BoomSections"/>.
	/// </summary>
	public Force ResultantHorizontalForce
	{
		get
		{
			return ReflectorSumHorizontalForce - DirectorSumHorizontalForce;
		}
	}

	public Force TotalHorizontalForce
	{
		get
		{
			return ReflectorSumHorizontalForce + DirectorSumHorizontalForce;
		}
	}

	/// <summary>
	///		Gets the reflector sum horizontal force.
	/// </summary>
	private Force ReflectorSumHorizontalForce
	{
		// Wind loads are evaluated against this boom's own Support, not against the side's
		// support.
		get { return Force.FromPoundsForce(ReflectorSections.MechanicalSections.Sum(s => s.Item.WindLoad(CalculationPrerequisites, Support).PoundsForce)); }
	}

	/// <summary>
	///		Gets the director sum horizontal force.
	/// </summary>
	private Force DirectorSumHorizontalForce
	{
		get { return Force.FromPoundsForce(DirectorSections.MechanicalSections.Sum(s => s.Item.WindLoad(CalculationPrerequisites, Support).PoundsForce)); }
	}

	private Torque ResultantVerticalMoment
	{
		get
		{
			return ReflectorSumVerticalMoment - DirectorSumVerticalMoment;
		}
	}

	/// <summary>
	///		Gets the reflector sum vertical moment.
	/// </summary>
	private Torque ReflectorSumVerticalMoment
	{
		// The moment is taken from the first mechanical section, evaluated at the boom's Support.
		get { return Torque.FromPoundForceFeet(ReflectorSections.MechanicalSections.First().BendingMomentVertical(CalculationPrerequisites, Support).PoundForceFeet); }
	}

	/// <summary>
	///		Gets the director sum vertical moment.
	/// </summary>
	private Torque DirectorSumVerticalMoment
	{
		get { return Torque.FromPoundForceFeet(DirectorSections.MechanicalSections.First().BendingMomentVertical(CalculationPrerequisites, Support).PoundForceFeet); }
	}

	private Torque ResultantHorizontalMoment
	{
		get
		{
			return ReflectorSumHorizontalMoment - DirectorSumHorizontalMoment;
		}
	}

	/// <summary>
	///		Gets the reflector sum horizontal moment.
	/// </summary>
	private Torque ReflectorSumHorizontalMoment
	{
		get { return Torque.FromPoundForceFeet(ReflectorSections.MechanicalSections.First().BendingMomentHorizontal(CalculationPrerequisites, Support).PoundForceFeet); }
	}

	/// <summary>
	///		Gets the director sum horizontal moment.
	/// </summary>
	private Torque DirectorSumHorizontalMoment
	{
		get { return Torque.FromPoundForceFeet(DirectorSections.MechanicalSections.First().BendingMomentHorizontal(CalculationPrerequisites, Support).PoundForceFeet); }
	}

	#region Equality member(s)

	/// <summary>
	/// Two nulls are equal, exactly one null is unequal, and otherwise value equality through
	/// Equals decides.
	/// </summary>
	public static bool operator ==(BoomSections left, BoomSections right)
	{
		if (left is null && right is null)
			return true;
		if (left is null || right is null)
			return false;
		return left.Equals(right);
	}
	public static bool operator !=(BoomSections left, BoomSections right)
	{
		return !(left == right);
	}

	#region Overrides

	/// <summary>			
	///		Gets the <see cref="Length"/> sag of the <see cref="BoomSections"/> at a specified <see cref="Length"/> <paramref name="point"/>.
	/// </summary>
	internal override Length SagAtPoint(Length point)
	{
		Length rsag = Length.FromInches(0);
		// Points outside the boom, or exactly at the mount point, return zero. With a mount point
		// at 30 in, point 10 reads the reflector at 20 in and point 50 reads the director at 20
		// in.
		if (point >= Length.Zero && point <= ExposedLength)
		{
			if (point < MountPoint)
			{
				Length relativePoint = MountPoint - point;
				rsag = ReflectorSections.SagAtPoint(relativePoint);
			}
			else if (MountPoint < point)
			{
				Length relativePoint = point - MountPoint;
				rsag = DirectorSections.SagAtPoint(relativePoint);
			}
		}

		return rsag;
	}

	/// <summary>
	///		Gets the <see cref="Length"/> displacement of the <see cref="BoomSections"/> at a specified <see cref="Length"/> <paramref name="point"/>.
	/// </summary>
	internal override Length DisplacementAtPoint(Length point)
	{
		Length rdisp = Length.FromInches(0);
		if (point >= Length.Zero && point <= ExposedLength)
		{
			// Same mapping into side-relative coordinates as SagAtPoint.
			if (point < MountPoint)
			{
				Length relativePoint = MountPoint - point;
				rdisp = ReflectorSections.DisplacementAtPoint(relativePoint);
			}
			else if (MountPoint < point)
			{
				Length relativePoint = point - MountPoint;
				rdisp = DirectorSections.DisplacementAtPoint(relativePoint);
			}
		}

		return rdisp;
	}

	internal override BoomSections WithShiftSectionsUp()
	{
		base.WithShiftSectionsUp();
		// Recalculate both clamps the mount point and supports to the new length and resplits.
		Recalculate();
		return this;
	}

	internal override BoomSections WithShiftSectionsDown()
	{
		base.WithShiftSectionsDown();
		SplitPhysicalSections(PhysicalSections, MountPoint, ReflectorSupport, DirectorSupport);

		return this;
	}

	internal override BoomSections WithInsertNewSection(Section afterSection)
	{
		// Routes the base result through WithPhysicalSections so the change handler moves to the
		// new root before the resplit.
		WithPhysicalSections(base.WithInsertNewSection(afterSection).HeadNode);
		SplitPhysicalSections(PhysicalSections, MountPoint, ReflectorSupport, DirectorSupport);

		return this;
	}

	public override BoomSections WithPhysicalSections(SectionNode newValue)
	{
		// Unsubscribing from the old root before the swap and subscribing to the new one afterward
		// leaves exactly one handler, attached only to the current root.
		if (HeadNode?.Root is not null)
		{
			HeadNode.Root.PropertyChanged -= BoomSectionNodePropertyChangedHandler;
		}

		base.WithPhysicalSections(newValue);

		if (HeadNode?.Root is not null)
		{
			HeadNode.Root.PropertyChanged += BoomSectionNodePropertyChangedHandler;
		}
		return this;
	}

	public BoomSections WithoutSection(Section removalValue)
	{
		if (removalValue is null)
		{
			return this;
		}

		// Matches by Id rather than by reference; only the first matching node is removed, and an
		// unknown Id changes nothing.
		SectionNode? result = PhysicalSections.Where(x => x.Item.Id == removalValue.Id).Any() ? PhysicalSections.Where(x => x.Item.Id == removalValue.Id).First() : null;

		if (result is not null)
		{
			base.WithoutSection(result);
			Recalculate();
		}

		return this;
	}

	public override BoomSections WithoutSection(SectionNode removalValue)
	{
		base.WithoutSection(removalValue);
		Recalculate();

		return this;
	}

	public override BoomSections WithHeadSection(SectionNode newValue)
	{
		if (HeadNode?.Root is not null)
		{
			HeadNode.Root.PropertyChanged -= BoomSectionNodePropertyChangedHandler;
		}

		base.WithHeadSection(newValue);

		if (HeadNode?.Root is not null)
		{
			// The base has already added it through WithPhysicalSections.
			HeadNode.Root.PropertyChanged -= BoomSectionNodePropertyChangedHandler;
			HeadNode.Root.PropertyChanged += BoomSectionNodePropertyChangedHandler;
		}

		return this;
	}

	public BoomSections WithMountPoint(Length newValue)
	{
		// CompareTo compares physical magnitude, so the same length in another unit does not
		// trigger a resplit.
		if (newValue.CompareTo(MountPoint) != 0)
		{
			MountPoint = newValue;
			SplitPhysicalSections(PhysicalSections, MountPoint, ReflectorSupport, DirectorSupport);
		}
		return this;
	}

	public BoomSections WithExpandSection(SectionNode node)
	{
		// Each of these node edits changes the section geometry, so both sides are rebuilt right
		// after it.
		node.WithExpand();
		SplitPhysicalSections(PhysicalSections, MountPoint, ReflectorSupport, DirectorSupport);
		return this;
	}

	public BoomSections WithContractSection(SectionNode node)
	{
		node.WithContract();
		SplitPhysicalSections(PhysicalSections, MountPoint, ReflectorSupport, DirectorSupport);
		return this;
	}

	public BoomSections WithShiftSectionRight(SectionNode node)
	{
		node.WithShiftRight();
		SplitPhysicalSections(PhysicalSections, MountPoint, ReflectorSupport, DirectorSupport);
		return this;
	}

	public BoomSections WithShiftSectionLeft(SectionNode node)
	{
		node.WithShiftLeft();
		SplitPhysicalSections(PhysicalSections, MountPoint, ReflectorSupport, DirectorSupport);
		return this;
	}

	public BoomSections WithReflectorSupport(Length newValue)
	{
		if (newValue.CompareTo(ReflectorSupport) != 0)
		{
			// The new value is not stored here; the split hands it to
			// ReflectorSections.WithSupport, which is where ReflectorSupport reads it from.
			SplitPhysicalSections(PhysicalSections, MountPoint, newValue, DirectorSupport);
		}
		return this;
	}

	public BoomSections WithDirectorSupport(Length newValue)
	{
		if (newValue.CompareTo(DirectorSupport) != 0)
		{
			SplitPhysicalSections(PhysicalSections, MountPoint, ReflectorSupport, newValue);
		}
		return this; ;
	}

	public override BoomSections WithSibling(SectionNode locateSection, SectionNode newSection)
	{
		base.WithSibling(locateSection, newSection);
		SplitPhysicalSections(PhysicalSections, MountPoint, ReflectorSupport, DirectorSupport);
		return this; ;
	}

	internal override BoomSections WithSection(SectionNode existingNode, SectionNode newNode)
	{
		base.WithSection(existingNode, newNode);
		SplitPhysicalSections(PhysicalSections, MountPoint, ReflectorSupport, DirectorSupport);
		return this;
	}

	public override BoomSections WithSupport(Length newValue)
	{
		// The boom's own Support cannot be changed through this method; the value is ignored.
		return this;
	}
	public override bool Equals(object? other)
	{
		return other is BoomSections section && Equals(section);
	}

	public bool Equals(BoomSections? other)
	{
		// Mount point and side supports are not compared, so two booms that differ only in those
		// are equal.
		return other is not null && HeadNode.Equals(other.HeadNode) && CalculationPrerequisites.Equals(other.CalculationPrerequisites) && Support.CompareTo(other.Support) == 0;
	}

	public override int GetHashCode()
	{
		// Hashes the same three members that Equals compares, so equal booms get equal hash codes.
		return HeadNode.GetHashCode() * 421 ^
			   CalculationPrerequisites.GetHashCode() * 421 ^
			   Support.GetHashCode() * 421;
	}

	public void Recalculate()
	{
		// Only one violation is corrected per call, in priority order: mount point, then director
		// support, then reflector support. Each corrective With… call resplits on its own, so the
		// final else resplits only when nothing needed clamping.
		Length exposedLength = ExposedLength;

		Length mountPoint = MountPoint;
		Length reflectorSupport = ReflectorSupport;
		Length directorSupport = DirectorSupport;

		if (MountPoint > exposedLength)
		{
			mountPoint = exposedLength;
			WithMountPoint(exposedLength);
		}
		else if (DirectorSupport > exposedLength - mountPoint)
		{
			// With an exposed length of 100 in and a mount point at 40 in, a director support of
			// 70 in is cut to 60 in.
			directorSupport = exposedLength - mountPoint;
			WithDirectorSupport(directorSupport);
		}
		else if (ReflectorSupport > mountPoint)
		{
			reflectorSupport = mountPoint;
			WithReflectorSupport(reflectorSupport);
		}
		else
		{
			SplitPhysicalSections(PhysicalSections, MountPoint, ReflectorSupport, DirectorSupport);
		}
	}

	/// <summary>
	/// Copies only the base state; the sides are rebuilt at the next split.
	/// </summary>
	internal BoomSections Copy(BoomSections source)
	{
		base.Copy(source);
		return this;
	}

	protected override void Dispose(bool disposing)
	{
		if (disposing)
		{
			// Detaching the handler first keeps a disposed boom from being recalculated by later
			// node changes.
			if (HeadNode?.Root is not null)
			{
				HeadNode.Root.PropertyChanged -= BoomSectionNodePropertyChangedHandler;
			}


			reflectorSections?.Dispose();
			directorSections?.Dispose();
		}
		base.Dispose(disposing);
	}

	#endregion

	protected override void OnPropertyChanged(string propertyName)
	{
		// Changes to the two side properties are excluded; for any other property change, both
		// sides are resplit and the owner is notified.
		if (propertyName != "DirectorSections" && propertyName != "ReflectorSections")
		{
			SplitPhysicalSections(PhysicalSections, MountPoint, ReflectorSupport, DirectorSupport);
			physicalSectionsChangedCallback?.Invoke();
		}
	}

	private static void SplitIntoRelativePointLoads(IEnumerable<PointLoad> intermediatePointLoads, Length mountPoint, ref List<PointLoad> reflectorRelativePointLoads, ref List<PointLoad> directorRelativePointLoads)
	{
		// Loads before the mount point are mirrored onto the reflector side and loads after it are
		// shifted onto the director side. A load at 10 in with the mount point at 30 in becomes 20
		// in on the reflector side, and a load exactly at the mount point goes to neither side.
		reflectorRelativePointLoads.AddRange(intermediatePointLoads.Where(pointLoad => pointLoad.Location < mountPoint)
			.Select(pointLoad => new PointLoad(mountPoint - pointLoad.Location, pointLoad.Weight)).ToList());
		directorRelativePointLoads.AddRange(intermediatePointLoads.Where(pointLoad => pointLoad.Location > mountPoint)
			.Select(pointLoad => new PointLoad(pointLoad.Location - mountPoint, pointLoad.Weight)).ToList());
	}

	private static void PlaceChildNode(SectionNode rootSection, SectionNode dataNode, SectionNode child)
	{
		// A data node without a parent hangs off the side's root. Otherwise the child goes under
		// the first node from SelectDescendants whose tube equals the parent's tube, and falls
		// back to the root when there is none.
		if (dataNode.Parent == null)
		{
			rootSection.AttachChild(child);
		}
		else
		{
			IEnumerable<SectionNode> equalTubesNodes = rootSection.SelectDescendants()
				.Where(s => s.Item.Tube == dataNode.Parent.Item.Tube);

			if (!equalTubesNodes.Any())
			{
				rootSection.AttachChild(child);
			}
			else
			{
				equalTubesNodes.First().AttachChild(child);
			}
		}
	}

	private static void PlaceNode(SectionNode rootSection, SectionNode dataNode, Interval currentInterval, List<PointLoad> pointLoads)
	{
		// While the root's upper bound is still Closed, the root itself is filled in: a
		// zero-length interval only copies its bound type, anything longer replaces the interval,
		// and the tube always comes from the data node.
		if (rootSection.Item.Interval.UpperBoundIntervalType == IntervalType.Closed)
		{
			if (currentInterval.Length.CompareTo(Length.Zero) == 0)
			{
				rootSection.Item.WithUpperBoundIntervalType(currentInterval.UpperBoundIntervalType);
			}
			else
			{
				rootSection.Item.WithInterval(currentInterval);
			}
			rootSection.Item.WithTube(dataNode.Item.Tube);
		}
		else
		{
			// Once the root is set, later sections become a child of the root if it is a leaf, or
			// else of the last leaf found.
			Section section = new(dataNode.Item.Tube, currentInterval, pointLoads, false);

			if (rootSection.IsLeaf)
			{
				rootSection.AddChild(section);
			}
			else
			{
				rootSection.SelectDescendants().Where(s => s.IsLeaf).LastOrDefault()?.AddChild(section);
			}
		}
	}

	private void SplitPhysicalSections(SectionNode physicalSections, Length mountPoint, Length reflectorSupport, Length directorSupport)
	{
		// The callback is called once per split, so each rebuild picks up the current point loads.
		IEnumerable<PointLoad> globalPointLoads = pointLoadRetrievalCallback();

		List<PointLoad> directorPointLoadsRelativeTo = [];
		List<PointLoad> reflectorPointLoadsRelativeTo = [];

		SplitIntoRelativePointLoads(globalPointLoads, MountPoint, ref reflectorPointLoadsRelativeTo, ref directorPointLoadsRelativeTo);

		// Both roots start as placeholders with a round, zero-sized, empty-material tube and a
		// default interval; PlaceNode overwrites them with the section that spans the mount point.
		SectionNode reflectorRootDataNode = new(new Section(TubeFactory.Create(Shape.Round, Material.Empty, Length.FromInches(0.0), Length.FromInches(0.0), Length.FromInches(0.0)), new Interval(), reflectorPointLoadsRelativeTo, false));
		SectionNode directorRootDataNode = new(new Section(TubeFactory.Create(Shape.Round, Material.Empty, Length.FromInches(0.0), Length.FromInches(0.0), Length.FromInches(0.0)), new Interval(), directorPointLoadsRelativeTo, false));

		// Sections spanning the mount point are placed first, so the roots hold real tubes before
		// the one-sided sections attach beneath them.
		foreach (SectionNode dataNode in physicalSections)
		{
			if (dataNode.Item.Interval.CompareToPoint(mountPoint) == 0)
			{
				Tuple<Interval, Interval> splitIntervals = dataNode.Item.Interval.OriginAt(mountPoint);
				// The reflector part is skipped when it has zero length, unless the reflector root
				// is still an unset placeholder; the director part is always placed.
				if (reflectorRootDataNode.Item.Interval.UpperBoundIntervalType == IntervalType.Closed || splitIntervals.Item1.Length > Length.Zero)
				{
					PlaceNode(reflectorRootDataNode, dataNode, splitIntervals.Item1, reflectorPointLoadsRelativeTo);
				}
				PlaceNode(directorRootDataNode, dataNode, splitIntervals.Item2, directorPointLoadsRelativeTo);
			}
		}

		foreach (SectionNode dataNode in physicalSections)
		{
			// Reflector-side sections are mirrored about the mount point and director-side
			// sections are shifted back by it, so both sides measure distance from the mount
			// point.
			if (dataNode.Item.Interval.CompareToPoint(mountPoint) == 1)
			{
				// Every section built for a side receives that side's whole relative point-load
				// list.
				SectionNode rootRightDataNode = new(new Section(dataNode.Item.Tube, dataNode.Item.Interval.Invert(mountPoint), reflectorPointLoadsRelativeTo, false));
				PlaceChildNode(reflectorRootDataNode, dataNode, rootRightDataNode);
			}
			else if (dataNode.Item.Interval.CompareToPoint(mountPoint) == -1)
			{
				SectionNode rootLeftDataNode = new(new Section(dataNode.Item.Tube, dataNode.Item.Interval.Shift(-mountPoint), directorPointLoadsRelativeTo, false));
				PlaceChildNode(directorRootDataNode, dataNode, rootLeftDataNode);
			}
		}

		// Post-ordering the two leaves.
		reflectorRootDataNode.ForEach(s => s.OrderChildrenAscending(n => n.Interval.End));
		// Children are sorted by interval end so each side's tree runs outward from the mount
		// point.
		directorRootDataNode.ForEach(s => s.OrderChildrenAscending(n => n.Interval.End));

		//Sort the two Sections into their respective support points.
		ReflectorSections.WithHeadSection(reflectorRootDataNode).WithSupport(reflectorSupport);
		// The side supports are applied after the new head sections are set.
		DirectorSections.WithHeadSection(directorRootDataNode).WithSupport(directorSupport);
	}

	private void BoomSectionNodePropertyChangedHandler(object? sender, System.ComponentModel.PropertyChangedEventArgs e)
	{
		// Any property change on the root node, including ones raised from inside the tree,
		// resplits the boom through Recalculate.
		Recalculate();
	}
}
#endregion
