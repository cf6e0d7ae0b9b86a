/*
 * Models a boom built from nested tube sections as a mutable tree, with one Section per node, and
 * supports both editing and structural analysis. The editing methods (expand, contract, shift)
 * move a node's interval by one inch. They test the new interval against every other node in the
 * tree with a wall-overlap check and merge touching nodes whose tubes are equal, raising
 * PropertyChanged; item changes are forwarded to the root. Analysis first cuts the tree into
 * mechanical intervals (split points at section ends plus one at the support). It then turns a
 * simplified, re-rooted deep copy into a chain of mechanical sections. Moments, stresses,
 * deflections and rotations are summed recursively down through the first child and up through
 * ancestors. The algorithm variants sit side by side, and a dispatcher picks one with a fixed
 * local enum value.
 */
using System.ComponentModel;
using System.Runtime.CompilerServices;
using Swordfish.NET.Collections.Auxiliary;
using TreeCollections;
using UnitsNet;
using UnitsNet.Units;
using FenneMex.Enumerations;

namespace FenneMex.Models;

/// <summary>
/// Tree node whose node type is itself, keyed by Guid and carrying a Section. It raises
/// PropertyChanged for its own edits and for item changes forwarded to the root, and it disposes
/// its subtree and item.
/// </summary>
public class SectionNode : MutableEntityTreeNode<SectionNode, Guid, Section>, INotifyPropertyChanged, IDisposable
{
  /// <summary>
  /// Step of exactly one inch used by CanExpand, CanContract, WithExpand and WithContract; each
  /// successful call moves the interval end by this amount.
  /// </summary>
  private readonly Length lengthToExpandOrContract = Length.FromInches(1);
  /// <summary>
  /// Step of exactly one inch used by CanShiftLeft, CanShiftRight, WithShiftLeft and
  /// WithShiftRight; it also bounds the parent and child checks in those methods.
  /// </summary>
  private readonly Length lengthToShift = Length.FromInches(1);

  /// <summary>
  /// Read only by the GetMechanicalIntervals dispatcher to choose which interval-building body
  /// runs.
  /// </summary>
  private enum GetMechanicalIntervalsAlgorithm
  {
    Original,
    New
  }

  /// <summary>
  /// Read only by the ConvertToMechanicalSections dispatcher to choose which conversion body runs.
  /// </summary>
  private enum ConvertToMechanicalSectionsAlgorithm
  {
    Original,
    TransformMethod
  }

  /// <summary>
  /// Set at the end of the first Dispose(bool) call so that later calls skip unsubscribing and
  /// disposing again.
  /// </summary>
  private bool disposed;

  /// <summary>
  /// Public constructor that creates a standalone root using the shared entity definition. It
  /// subscribes to the item's PropertyChanged so that item edits reach ItemPropertyChangedHandler;
  /// Dispose removes this subscription.
  /// </summary>
  public SectionNode(Section item)
    : base(SectionEntityDefinition<Section>.Instance, item, ErrorCheckOptions.Default)
  {
    OnAddCanProceed();
    ArgumentNullException.ThrowIfNull(item, nameof(item));
    Item.PropertyChanged += new PropertyChangedEventHandler(ItemPropertyChangedHandler);
  }

  /// <summary>
  /// Called only from Create, which the tree library uses when a child is added by value (as
  /// AddChild does in the transform conversion). This path attaches no item handler.
  /// </summary>
  private SectionNode(Section item, SectionNode parent)
    : base(item, parent)
  {
  }

  public event PropertyChangedEventHandler? PropertyChanged;

  public Length Length => Item.Length;

  /// <summary>
  /// Distance from this section's end back to its parent's end. It applies only when the section
  /// overlaps the parent and stops short of the parent's end; otherwise the result is zero.
  /// Example: the parent ends at 120 in and an overlapping child ends at 100 in, so Inset is 20 in.
  /// A root always gets zero.
  /// </summary>
  public Length Inset
  {
    get
    {
      if (Parent is not null && Item.Interval.End < Parent.Item.Interval.End
                             && Item.Interval.Overlaps(Parent.Item.Interval))
        return Parent.Item.Interval.End - Item.Interval.End;
      return Length.FromInches(0);
    }
  }

  /// <summary>
  /// For the root this is zero; otherwise it is the result of Interval.Overlap between the parent's
  /// interval and this one, with no further clamping here.
  /// </summary>
  public Length Overlap
  {
    get
    {
      if (Parent is not null)
        return Parent.Item.Interval.Overlap(Item.Interval);
      return Length.FromInches(0);
    }
  }

  /// <summary>
  /// Part of this section's length not hidden by the parent. Tubes with equal dimensions subtract
  /// only the overlap. A section that starts before its parent also loses the stretch before the
  /// parent's start. Any negative result is clamped to zero. Example: length 60 in, overlap 10 in,
  /// starting 5 in before a parent with different dimensions gives 60 − 10 − 5 = 45 in.
  /// </summary>
  public Length ExposedLength
  {
    get
    {
      var exposedLength = Length.FromInches(0);
      // When the overlap is larger than the length, none of the branches run and the zero initial
      // value is returned.
      if (Length - Overlap >= Length.Zero)
        if (Parent is not null
            && Item.Tube.CompareDimensions(Parent.Item.Tube))
          exposedLength = Length - Overlap;
        else if (Parent is not null && Item.Interval.Start <
                 Parent.Item.Interval.Start)
          exposedLength = Length - Overlap -
                          (Parent.Item.Interval.Start -
                           Item.Interval.Start);
        else
          exposedLength = Length - Overlap;

      if (exposedLength < Length.Zero) return Length.FromInches(0);

      return exposedLength;
    }
  }

  public double AspectRatio => Item.AspectRatio;

  public decimal Cost => Item.Cost;

  public Length LogarithmicMeanEquivalentRadius =>
    Item.LogarithmicMeanEquivalentRadius;

  /// <summary>
  /// Weighted mean of the log-mean equivalent radius over the ancestors, this node and all its
  /// descendants. The sum of the ...ByLength inch values is divided by the total exposed length in
  /// inches. A zero total returns zero instead of dividing by it.
  /// </summary>
  public Length AvgLogarithmicMeanEquivalentRadius
  {
    get
    {
      if (TotalExposedLengthAncestorsDescendants.CompareTo(Length.Zero) != 0)
        return Length.FromInches(LogMeanEquivRadiusSumAncestorDescendant /
                                 TotalExposedLengthAncestorsDescendants
                                   .Value);
      return Length.FromInches(0);
    }
  }

  /// <summary>
  /// Sine term of the expansion: 60 × Δr × (sin(πx₂/L) − sin(πx₁/L)). Here Δr is this radius minus
  /// the average, x₂ is the exposed distance from the boom root to this section's end, x₁ = x₂ −
  /// ExposedLength, and L is the total exposed length. A Length divided by a Length gives a plain
  /// ratio. Example: x₂ = 30, exposed 10, L = 60 gives sin(π/2) − sin(π/3) ≈ 0.134 times 60Δr.
  /// </summary>
  public double AeN
  {
    get
    {
      if (TotalExposedLengthAncestorsDescendants.CompareTo(Length.Zero) != 0)
        return 60 *
               (LogarithmicMeanEquivalentRadius -
                AvgLogarithmicMeanEquivalentRadius).Inches * (Math.Sin(
                 Math.PI * BoomToSectionLength /
                 TotalExposedLengthAncestorsDescendants) - Math.Sin(Math.PI *
                (BoomToSectionLength - ExposedLength) /
                TotalExposedLengthAncestorsDescendants));
      return 0;
    }
  }

  /// <summary>
  /// Cosine counterpart of AeN with a factor of −60: −60 × Δr × (cos(πx₂/L) − cos(πx₁/L)), using
  /// the same x₂, x₁ and L. It is zero when L is zero.
  /// </summary>
  public double AeM
  {
    get
    {
      if (TotalExposedLengthAncestorsDescendants.CompareTo(Length.Zero) != 0)
        return -60 *
               (LogarithmicMeanEquivalentRadius -
                AvgLogarithmicMeanEquivalentRadius).Inches * (Math.Cos(
                 Math.PI * BoomToSectionLength /
                 TotalExposedLengthAncestorsDescendants) - Math.Cos(Math.PI *
                (BoomToSectionLength - ExposedLength) /
                TotalExposedLengthAncestorsDescendants));
      return 0;
    }
  }

  /// <summary>
  /// Computes 120 × Δr × (x₂·cos(πx₂/L) − x₁·cos(πx₁/L)) / L. The second cosine uses
  /// BoomToPriorSectionLength, which equals BoomToSectionLength − ExposedLength by the definitions
  /// below, so both refer to the same x₁. Both Length products are divided by L to give a plain
  /// number.
  /// </summary>
  public double AeNPrime
  {
    get
    {
      if (TotalExposedLengthAncestorsDescendants.CompareTo(Length.Zero) != 0)
        return 120 *
               (LogarithmicMeanEquivalentRadius -
                AvgLogarithmicMeanEquivalentRadius).Inches *
               (BoomToSectionLength *
                 Math.Cos(Math.PI * BoomToSectionLength /
                          TotalExposedLengthAncestorsDescendants) -
                (BoomToSectionLength - ExposedLength) *
                Math.Cos(Math.PI * BoomToPriorSectionLength /
                         TotalExposedLengthAncestorsDescendants)) /
               TotalExposedLengthAncestorsDescendants;
      return 0;
    }
  }

  /// <summary>
  /// Sine counterpart of AeNPrime: 120 × Δr × (x₂·sin(πx₂/L) − x₁·sin(πx₁/L)) / L, with the same
  /// x₁, x₂, L and zero guard.
  /// </summary>
  public double AeMPrime
  {
    get
    {
      if (TotalExposedLengthAncestorsDescendants.CompareTo(Length.Zero) != 0)
        return 120 *
               (LogarithmicMeanEquivalentRadius -
                AvgLogarithmicMeanEquivalentRadius).Inches *
               (BoomToSectionLength *
                 Math.Sin(Math.PI * BoomToSectionLength /
                          TotalExposedLengthAncestorsDescendants) -
                (BoomToSectionLength - ExposedLength) *
                Math.Sin(Math.PI * BoomToPriorSectionLength /
                         TotalExposedLengthAncestorsDescendants)) /
               TotalExposedLengthAncestorsDescendants;
      return 0;
    }
  }

  public string Description => Item.Description;

  /// <summary>
  /// Exposed distance from the boom root to this section's end: the ancestors' exposed lengths plus
  /// this node's.
  /// </summary>
  private Length BoomToSectionLength =>
    BoomToPriorSectionLength + ExposedLength;

  /// <summary>
  /// Sum of every ancestor's exposed length, which is where this section's exposed part begins when
  /// distance is measured along exposed lengths only. It is zero for the root.
  /// </summary>
  private Length BoomToPriorSectionLength =>
    Length.FromInches(SelectAncestorsUpward()
      .Sum(s => s.ExposedLength.Inches));

  /// <summary>
  /// Numerator for AvgLogarithmicMeanEquivalentRadius. It takes the ...ByLength inch values of the
  /// ancestors, this node and every descendant; siblings of this node and of its ancestors are not
  /// included.
  /// </summary>
  private double LogMeanEquivRadiusSumAncestorDescendant =>
    SelectAncestorsUpward().Sum(p =>
      p.Item.LogarithmicMeanEquivalentRadiusByLength.Inches) + Item
      .LogarithmicMeanEquivalentRadiusByLength.Inches +
    SelectDescendants().Sum(c =>
      c.Item.LogarithmicMeanEquivalentRadiusByLength.Inches);

  /// <summary>
  /// Denominator shared by the average radius and all four Ae terms, built over the same set of
  /// nodes as the numerator. Every one of those members returns zero when this total is zero.
  /// </summary>
  private Length TotalExposedLengthAncestorsDescendants =>
    Length.FromInches(
      SelectAncestorsUpward().Sum(p => p.ExposedLength.Inches)) +
    ExposedLength + Length.FromInches(
      SelectDescendants().Sum(c => c.ExposedLength.Inches));

  /// <summary>
  /// Root of the tree this node belongs to. The same-space searches scan the whole tree from here,
  /// not just this node's subtree.
  /// </summary>
  private SectionNode HeadNode => Root;

  /// <summary>
  /// The local algorithm value is fixed to New, so GetMechanicalIntervalsNewGPT3_5_Codex always
  /// runs. The other branches run only if that assignment changes.
  /// </summary>
  public static List<Interval> GetMechanicalIntervals(SectionNode sectionNode,
    Length support)
  {
    var algorithm = GetMechanicalIntervalsAlgorithm.New;
    List<Interval> result;
    switch (algorithm)
    {
      case GetMechanicalIntervalsAlgorithm.Original:
        result = GetMechanicalIntervalsOrig(sectionNode, support);
        break;
      case GetMechanicalIntervalsAlgorithm.New:
        result = GetMechanicalIntervalsNewGPT3_5_Codex(sectionNode, support);
        break;
      default:
        result = GetMechanicalIntervalsOrig(sectionNode, support);
        break;
    }

    return result;
  }

  /// <summary>
  /// Finds the path from this node to the section that reaches farthest and builds consecutive
  /// [start, end) pieces ending at each path section's end. It then splits pieces where another
  /// section ends inside a path section and either starts no later than it or shares the support
  /// with it. Finally it cuts at the support. The result is ordered by position along the boom.
  /// </summary>
  public static List<Interval> GetMechanicalIntervalsOrig(
    SectionNode sectionNode, Length support)
  {
    var maxPoint = sectionNode.Max(s => s.Item.Interval.End.Value);
    // Takes the first node in the subtree whose end equals the farthest end; its upward path
    // passes through this node and up to the tree root.
    var path = sectionNode.First(x =>
      x.Item.Interval.End.CompareTo(Length.FromInches(maxPoint)) == 0
    ).SelectPathUpward();

    // Removing the parent's upward path leaves only the nodes from this node down to the
    // farthest-reaching one.
    if (sectionNode.Parent != null)
      path = path.Except(sectionNode.Parent
        .SelectPathUpward());

    // Ordering by end makes each new interval begin where the previous path section ended.
    var orderedPath = path.OrderBy(s => s.Item.Interval.End.Value);

    var mechanicalIntervals = new List<Interval>();
    var start = Length.FromInches(orderedPath
      .Select(s => s.Item.Interval.Start.Value).Min());

    // Example: path intervals [0,100) and [80,150) give [0,100) and then [100,150). A section
    // ending at or before the running start produces zero length, so it is skipped and start does
    // not move.
    foreach (var currentSection in orderedPath)
    {
      var mechanicalInterval =
        new Interval(start, currentSection.Item.Interval.End,
          IntervalType.Closed, IntervalType.Open);
      if (mechanicalInterval.Length > Length.Zero)
      {
        mechanicalIntervals.Add(mechanicalInterval);
        start = currentSection.Item.Interval.End;
      }
    }

    // Split candidates are the subtree nodes off the path, minus the parent's chain. Descendants
    // are appended again when children exist, so a descendant off the path can be examined twice.
    var allOtherSections = sectionNode.Except(orderedPath);
    if (sectionNode.Parent != null)
      allOtherSections = allOtherSections.Except(sectionNode.Parent
        .SelectPathUpward());
    if (sectionNode.Children.Count > 0)
      allOtherSections = allOtherSections.Concat(sectionNode.SelectDescendants());

    // A candidate splits a path section when its end lies inside that section and it starts no
    // later than the section, or when both contain the support. && binds tighter than ||, so the
    // support clause is a single alternative.
    foreach (var otherSection in allOtherSections)
      foreach (var existingMechanicalSection in orderedPath)
        if (existingMechanicalSection.Item.Interval.Contains(otherSection.Item
              .Interval.End) &&
            (otherSection.Item.Interval.Start <=
             existingMechanicalSection.Item.Interval.Start ||
             existingMechanicalSection.Item.Interval.Contains(support) &&
             otherSection.Item.Interval.Contains(support)))
          if (otherSection.Item.Interval.Length > Length.Zero)
          {
            var splitOfExistingInterval = existingMechanicalSection.Item
              .Interval
              .SplitAt(otherSection.Item.Interval.End);

            // If a current piece contains the start of the upper half, every such piece is cut at
            // that point. Otherwise the piece ending where the path section ends is replaced by
            // the two halves.
            if (mechanicalIntervals.Any(i =>
                  i.Contains(splitOfExistingInterval.Item2.Start)))
            {
              var inCourseOfAdjustment = new List<Interval>();
              var modified = new List<Interval>();
              var intervals = mechanicalIntervals
                .Where(i => i.Contains(splitOfExistingInterval.Item2.Start) &&
                            !mechanicalIntervals.Contains(splitOfExistingInterval.Item2))
                .ToList();

              foreach (var interval in intervals)
              {
                var splitOfExistingMechanicalInterval = interval.SplitAt(splitOfExistingInterval.Item2.Start);

                if (splitOfExistingMechanicalInterval.Item2.Length > Length.Zero)
                  inCourseOfAdjustment.Add(splitOfExistingMechanicalInterval.Item2);

                if (splitOfExistingMechanicalInterval.Item1.Length > Length.Zero)
                  inCourseOfAdjustment.Add(splitOfExistingMechanicalInterval.Item1);

                modified.Add(interval);
              }

              // Each insert at the same index pushes earlier inserts to the right. Adding Item2
              // before Item1 therefore leaves the halves in ascending order ahead of the replaced
              // piece, which is then removed.
              foreach (var intervalToBeReplaced in modified)
              {
                var insertIndex = mechanicalIntervals.IndexOf(intervalToBeReplaced);

                foreach (var inCourse in inCourseOfAdjustment)
                  mechanicalIntervals.Insert(insertIndex, inCourse);

                mechanicalIntervals.Remove(intervalToBeReplaced);
              }
            }
            else
            {
              // Expects a piece whose end matches the end of the upper half exactly; the
              // null-forgiving operator assumes such a piece exists.
              var foundInterval =
                mechanicalIntervals.Find(i =>
                  i.End.CompareTo(splitOfExistingInterval.Item2.End) == 0)!;
              var indexOfInterval = mechanicalIntervals.IndexOf(foundInterval);

              if (splitOfExistingInterval.Item2.Length > Length.Zero)
                mechanicalIntervals.Insert(indexOfInterval,
                  splitOfExistingInterval.Item2);

              // The lower half is widened back to the found piece's start, so the two replacements
              // cover the same span as the piece they replace.
              var intervalSection = splitOfExistingInterval.Item1
                .WithStart(foundInterval.Start);
              if (intervalSection.Length > Length.Zero)
                mechanicalIntervals.Insert(indexOfInterval,
                  intervalSection);

              mechanicalIntervals.Remove(foundInterval);
            }
          }

    AdjustIntervalsForSupport(mechanicalIntervals, support);

    return mechanicalIntervals;
  }

  /// <summary>
  /// Follows the same steps as GetMechanicalIntervalsOrig but keeps duplicates out. Candidates are
  /// de-duplicated, a piece is inserted only when no equal interval is already listed, and an
  /// interval is removed only if at least one replacement went in. A failed match in the else
  /// branch leaves the list unchanged.
  /// </summary>
  public static List<Interval> GetMechanicalIntervalsNew(
    SectionNode sectionNode, Length support)
  {
    var maxPoint = sectionNode.Max(s => s.Item.Interval.End.Value);
    var path = sectionNode.First(x =>
      x.Item.Interval.End.CompareTo(Length.FromInches(maxPoint)) == 0
    ).SelectPathUpward();

    if (sectionNode.Parent != null)
      path = path.Except(sectionNode.Parent
        .SelectPathUpward());

    var orderedPath = path.OrderBy(s => s.Item.Interval.End.Value).ToList();

    var mechanicalIntervals = new List<Interval>();
    var start = Length.FromInches(orderedPath
      .Select(s => s.Item.Interval.Start.Value).Min());

    foreach (var currentSection in orderedPath)
    {
      var mechanicalInterval =
        new Interval(start, currentSection.Item.Interval.End,
          IntervalType.Closed, IntervalType.Open);
      if (mechanicalInterval.Length > Length.Zero)
      {
        mechanicalIntervals.Add(mechanicalInterval);
        start = currentSection.Item.Interval.End;
      }
    }

    // Descendants are concatenated unconditionally here; the Distinct below removes the repeats
    // this creates.
    var allOtherSections = sectionNode.Except(orderedPath)
      .Concat(sectionNode.SelectDescendants());
    var parentSections = sectionNode.Parent?
      .SelectPathUpward() ??
      Enumerable.Empty<SectionNode>();

    var eligibleSplitCandidates = allOtherSections
      .Except(parentSections)
      .Distinct()
      .ToList();

    foreach (var otherSection in eligibleSplitCandidates)
      foreach (var existingMechanicalSection in orderedPath)
        if (existingMechanicalSection.Item.Interval.Contains(otherSection.Item
              .Interval.End) &&
            (otherSection.Item.Interval.Start <=
             existingMechanicalSection.Item.Interval.Start ||
             existingMechanicalSection.Item.Interval.Contains(support) &&
             otherSection.Item.Interval.Contains(support)))
          if (otherSection.Item.Interval.Length > Length.Zero)
          {
            var splitOfExistingInterval = existingMechanicalSection.Item
              .Interval.SplitAt(otherSection.Item.Interval.End);

            if (mechanicalIntervals.Any(i =>
                  i.Contains(splitOfExistingInterval.Item2.Start)))
            {
              var intervalsToRebuild = new List<Interval>();
              var intervalsToReplace = new List<Interval>();
              var existingIntervalsToSplit = mechanicalIntervals
                .Where(i => i.Contains(splitOfExistingInterval.Item2.Start) &&
                            !mechanicalIntervals.Contains(
                              splitOfExistingInterval.Item2))
                .ToList();

              foreach (var existing in existingIntervalsToSplit)
              {
                var splitOfExistingMechanicalInterval = existing.SplitAt(
                  splitOfExistingInterval.Item2.Start);
                // Records whether this piece received any new half. If both halves are already
                // listed, the piece is kept instead of being removed.
                var introducedReplacement = false;

                if (splitOfExistingMechanicalInterval.Item2.Length > Length.Zero)
                  if (!mechanicalIntervals.Contains(
                        splitOfExistingMechanicalInterval.Item2))
                  {
                    intervalsToRebuild.Add(splitOfExistingMechanicalInterval.Item2);
                    introducedReplacement = true;
                  }

                if (splitOfExistingMechanicalInterval.Item1.Length > Length.Zero)
                  if (!mechanicalIntervals.Contains(
                        splitOfExistingMechanicalInterval.Item1))
                  {
                    intervalsToRebuild.Add(splitOfExistingMechanicalInterval.Item1);
                    introducedReplacement = true;
                  }

                if (introducedReplacement)
                  intervalsToReplace.Add(existing);
              }

              foreach (var intervalToBeReplaced in intervalsToReplace)
              {
                var insertIndex = mechanicalIntervals.IndexOf(intervalToBeReplaced);

                foreach (var intervalToRebuild in intervalsToRebuild)
                  mechanicalIntervals.Insert(insertIndex, intervalToRebuild);

                mechanicalIntervals.Remove(intervalToBeReplaced);
              }
            }
            else
            {
              var foundInterval =
                mechanicalIntervals.Find(i =>
                  i.End.CompareTo(splitOfExistingInterval.Item2.End) == 0);
              // When no piece ends at the upper half's end, nothing is inserted or removed for
              // this candidate.
              if (foundInterval != null)
              {
                var indexOfInterval = mechanicalIntervals.IndexOf(foundInterval);
                var secondSplitInterval = splitOfExistingInterval.Item2;
                var firstSplitInterval = splitOfExistingInterval.Item1.WithStart(foundInterval.Start);
                var replacedFoundInterval = false;

                if (secondSplitInterval.Length > Length.Zero &&
                    !mechanicalIntervals.Contains(secondSplitInterval))
                {
                  mechanicalIntervals.Insert(indexOfInterval, secondSplitInterval);
                  replacedFoundInterval = true;
                }

                if (firstSplitInterval.Length > Length.Zero &&
                    !mechanicalIntervals.Contains(firstSplitInterval))
                {
                  mechanicalIntervals.Insert(indexOfInterval, firstSplitInterval);
                  replacedFoundInterval = true;
                }

                if (replacedFoundInterval)
                  mechanicalIntervals.Remove(foundInterval);
              }
            }
          }

    AdjustIntervalsForSupport(mechanicalIntervals, support);

    return mechanicalIntervals;
  }

  /// <summary>
  /// Builds intervals from a set of split points instead of editing a list in place. The points are
  /// the lowest start on the critical path, each critical-path section end, and the end of each
  /// other qualifying section. Consecutive points become [a, b) pieces, which are then cut at the
  /// support and normalized. Example: path [0,100),[80,150), another section [0,60), support 30
  /// give points 0, 60, 100, 150, then pieces [0,30),[30,60),[60,100),[100,150).
  /// </summary>
  public static List<Interval> GetMechanicalIntervalsNewGPT3_5_Codex(
    SectionNode sectionNode, Length support)
  {
    ArgumentNullException.ThrowIfNull(sectionNode);

    // Zero-length sections are dropped. The first entry reaches farthest; ties go to the smaller
    // start and then the shallower level.
    var orderedPath = sectionNode
      .Where(x => x.Item.Interval.Length > Length.Zero)
      .OrderByDescending(x => x.Item.Interval.End.Value)
      .ThenBy(x => x.Item.Interval.Start.Value)
      .ThenBy(x => x.Level)
      .ToList();

    // An empty list comes back when every section in the subtree has zero length.
    if (!orderedPath.Any())
      return new List<Interval>();

    // The critical path runs from that farthest section upward, first through the whole tree and
    // then trimmed below.
    var criticalPath = orderedPath.First()
      .SelectPathUpward()
      .ToList();

    // Removing the parent's chain keeps only the nodes from this node down to the farthest
    // section.
    if (sectionNode.Parent != null)
      criticalPath = criticalPath
        .Except(sectionNode.Parent.SelectPathUpward())
        .ToList();

    // Re-sorted ascending, with the same tie-breakers, so the minimum start and the section ends
    // are read in position order.
    criticalPath = criticalPath
      .OrderBy(x => x.Item.Interval.End.Value)
      .ThenBy(x => x.Item.Interval.Start.Value)
      .ThenBy(x => x.Level)
      .ToList();

    if (!criticalPath.Any())
      return new List<Interval>();

    // The SortedSet keeps points ascending in inches and collapses equal ends, for example two
    // sections both ending at 100 in.
    var splitPoints = new SortedSet<double>();
    splitPoints.Add(criticalPath.Min(x => x.Item.Interval.Start.Inches));

    foreach (var section in criticalPath)
      splitPoints.Add(section.Item.Interval.End.Inches);

    // The parent's chain is excluded, so a call on a subtree ignores sections above it.
    var excludedAncestors = sectionNode.Parent?.SelectPathUpward().ToHashSet()
                            ?? new HashSet<SectionNode>();
    var criticalPathSet = criticalPath.ToHashSet();

    // ToList snapshots the candidates. A candidate adds its end once for each critical-path
    // section it qualifies against, and the set absorbs the repeats.
    foreach (var otherSection in sectionNode
               .Where(s =>
                 !criticalPathSet.Contains(s) &&
                 !excludedAncestors.Contains(s))
               .ToList())
    {
      foreach (var existing in criticalPath)
      {
        if (!ShouldSplitExistingInterval(existing, otherSection, support))
          continue;

        splitPoints.Add(otherSection.Item.Interval.End.Inches);
      }
    }

    // The SortedSet already guarantees distinct, ascending points; the list form is what the
    // builder indexes by position.
    var orderedSplitPoints = splitPoints.Distinct().OrderBy(p => p).ToList();
    var mechanicalIntervals = BuildMechanicalIntervalsFromSplitPoints(orderedSplitPoints);

    AdjustIntervalsForSupport(mechanicalIntervals, support);

    return NormalizeMechanicalIntervals(mechanicalIntervals);
  }

  /// <summary>
  /// The same test as the inline conditions in the other variants, with the non-zero length check
  /// folded in. &amp;&amp; binds tighter than ||, so the support clause is an alternative to
  /// starting no later.
  /// </summary>
  private static bool ShouldSplitExistingInterval(SectionNode existing, SectionNode other, Length support)
  {
    return other.Item.Interval.Length > Length.Zero &&
           existing.Item.Interval.Contains(other.Item.Interval.End) &&
           (other.Item.Interval.Start <= existing.Item.Interval.Start ||
            existing.Item.Interval.Contains(support) &&
            other.Item.Interval.Contains(support));
  }

  /// <summary>
  /// Pairs each point with the next, so n points give at most n − 1 intervals and fewer than two
  /// points give an empty list. Equal neighbours would produce zero length and are skipped.
  /// </summary>
  private static List<Interval> BuildMechanicalIntervalsFromSplitPoints(List<double> orderedPoints)
  {
    var result = new List<Interval>();

    for (var i = 0; i < orderedPoints.Count - 1; i++)
    {
      var start = Length.FromInches(orderedPoints[i]);
      var end = Length.FromInches(orderedPoints[i + 1]);

      var mechanicalInterval = new Interval(start, end, IntervalType.Closed, IntervalType.Open);
      if (mechanicalInterval.Length > Length.Zero)
        result.Add(mechanicalInterval);
    }

    return result;
  }

  /// <summary>
  /// Removes zero-length pieces, drops duplicates by Interval equality, and sorts by start and then
  /// end in inches. NodeInterval relies on this order to take the first piece.
  /// </summary>
  private static List<Interval> NormalizeMechanicalIntervals(List<Interval> intervals)
  {
    return intervals
      .Where(i => i.Length > Length.Zero)
      .Distinct()
      .OrderBy(i => i.Start.Inches)
      .ThenBy(i => i.End.Inches)
      .ToList();
  }

  /// <summary>
  /// Cuts only the first interval that contains the support into [start, support) and [support,
  /// end) at the same position. Nothing changes for a support at or below zero or outside every
  /// interval. Example: [0,60) with a support at 30 becomes [0,30),[30,60), and a support at
  /// exactly 0 is ignored.
  /// </summary>
  private static void AdjustIntervalsForSupport(
    List<Interval> mechanicalIntervals, Length support)
  {
    if (support <= Length.Zero) return;

    // Locate the mechanical interval that contains the support
    var intervalsContainingSupport = mechanicalIntervals
      .Where(interval => interval.Contains(support));

    if (intervalsContainingSupport.Any())
    {
      var indexOfFoundInterval =
        mechanicalIntervals.IndexOf(intervalsContainingSupport.First());

      // Split the interval into parts around the support point

      var splitIntervals =
        intervalsContainingSupport.First().SplitAt(support);

      // The original is removed first, then Item2 and Item1 are inserted at the same index, so
      // Item1 ends up in front. A half of zero length, such as when the support sits on the start,
      // is left out.
      mechanicalIntervals.RemoveAt(indexOfFoundInterval);

      if (splitIntervals.Item2.Length > Length.Zero)
        mechanicalIntervals.Insert(indexOfFoundInterval, splitIntervals.Item2);

      if (splitIntervals.Item1.Length > Length.Zero)
        mechanicalIntervals.Insert(indexOfFoundInterval, splitIntervals.Item1);
    }
  }

  /// <summary>
  /// Root of the sum of squares of the vertical and horizontal stresses in psi. Example: 3000 psi
  /// and 4000 psi combine to 5000 psi.
  /// </summary>
  public Pressure StressCombined(
    CalculationPrerequisites calculationPrerequisites, Length support)
  {
    var vertical =
      StressVertical(calculationPrerequisites, support);
    var horizontal =
      StressHorizontal(calculationPrerequisites, support);

    return
      Pressure.FromPoundsForcePerSquareInch(Math.Sqrt(
        Math.Abs(Math.Pow(vertical.PoundsForcePerSquareInch, 2) +
                 Math.Pow(horizontal.PoundsForcePerSquareInch, 2))));
  }

  /// <summary>
  /// Vertical bending moment at this node turned into stress by the Section's own section
  /// properties.
  /// </summary>
  public Pressure StressVertical(
    CalculationPrerequisites calculationPrerequisites, Length support)
  {
    var bendingMoment =
      BendingMomentVertical(calculationPrerequisites, support);

    return Item.StressVertical(bendingMoment);
  }

  /// <summary>
  /// Horizontal bending moment at this node turned into stress by the Section's own section
  /// properties.
  /// </summary>
  public Pressure StressHorizontal(
    CalculationPrerequisites calculationPrerequisites, Length support)
  {
    var bendingMoment =
      BendingMomentHorizontal(calculationPrerequisites, support);

    return Item.StressHorizontal(bendingMoment);
  }

  /// <summary>
  /// Recursive, following only the first child. The moment is zero when this node's first
  /// mechanical interval compares as beyond the support. Otherwise it adds the node's own vertical
  /// moment and its own point loads. A non-leaf node also adds the descendants' iced weight times
  /// this Length, the child's moment, and the descendants' in-span point-load weight times this
  /// Length.
  /// </summary>
  public Torque BendingMomentVertical(
    CalculationPrerequisites calculationPrerequisites, Length support)
  {
    var bendingMoment = Torque.FromPoundForceInches(0);

    // NodeInterval recomputes the mechanical intervals for this subtree, so each level of
    // recursion repeats a full interval pass.
    if (NodeInterval(support).CompareToPoint(support) > 0)
      return bendingMoment;

    bendingMoment +=
      Item.VerticalMoment(calculationPrerequisites, support);
    bendingMoment +=
      MomentFromIntermediatePointLoads(support);
    var child = Children.FirstOrDefault();

    if (child == null) return bendingMoment;

    // DefaultIfEmpty(0) keeps Sum defined for no descendants, although this line is reached only
    // when a child exists.
    var totalWeightOfBoom = Force.FromPoundsForce(SelectDescendants()
      .Select(s =>
        s.Weight(calculationPrerequisites.IceThickness).PoundsForce)
      .DefaultIfEmpty(0)
      .Sum());
    // Force times Length gives a moment converted to pound-force inches. Example: 200 lbf of
    // descendants on a 120 in section adds 24000 lbf·in.
    bendingMoment += (totalWeightOfBoom * Length).ToUnit(TorqueUnit.PoundForceInch);
    bendingMoment += child.BendingMomentVertical(calculationPrerequisites, support);
    // The child's moment takes the point loads beyond this section from the child's start; their
    // weight acts at this section's end like the descendants' weight, over this section's Length.
    bendingMoment += (Force.FromPoundsForce(SelectDescendants()
      .Sum(s => s.Item.PointLoads.Where(p => p.Location > s.Item.Interval.Start && p.Location <= s.Item.Interval.End)
        .Sum(p => p.Weight.PoundsForce))) * Length).ToUnit(TorqueUnit.PoundForceInch);

    // Returned in pound-force inches, the unit that the deflection and stress formulas read the
    // value in.
    return bendingMoment.ToUnit(TorqueUnit.PoundForceInch);
  }

  /// <summary>
  /// Horizontal counterpart of BendingMomentVertical, with the same support cut-off and first-child
  /// recursion. It uses the descendants' summed wind load times this Length instead of weight and
  /// adds no point-load terms.
  /// </summary>
  public Torque BendingMomentHorizontal(
    CalculationPrerequisites calculationPrerequisites, Length support)
  {
    var bendingMoment = Torque.FromPoundForceInches(0);

    if (NodeInterval(support).CompareToPoint(support) > 0)
      return bendingMoment;

    bendingMoment +=
      Item.HorizontalMoment(calculationPrerequisites, support);
    var child = Children.FirstOrDefault();

    if (child == null) return bendingMoment;

    var totalWindLoad = Force.FromPoundsForce(SelectDescendants()
      .Select(s => s.WindLoad(calculationPrerequisites).PoundsForce)
      .DefaultIfEmpty(0)
      .Sum());
    bendingMoment += totalWindLoad * Length;
    bendingMoment +=
      child.BendingMomentHorizontal(calculationPrerequisites, support);

    return bendingMoment.ToUnit(TorqueUnit.PoundForceInch);
  }

  /// <summary>
  /// Tip deflection of this section alone. It starts from the distributed load. A non-leaf node
  /// adds the descendants' weight as an end load and the child's moment as an end moment.
  /// </summary>
  public Length DeflectionVertical(
    CalculationPrerequisites calculationPrerequisites, Length support)
  {
    var deflectionSum = Length.FromInches(0);

    deflectionSum +=
      Item.VerticalDeflectionFromDistributedLoad(calculationPrerequisites,
        support);

    // A zero distributed-load deflection returns at once, so point-load and child contributions
    // are not added in that case.
    if (deflectionSum.CompareTo(Length.Zero) == 0) return deflectionSum;

    deflectionSum +=
      Item.VerticalDeflectionFromIntermediatePointLoad(calculationPrerequisites,
        support);

    if (!IsLeaf)
    {
      deflectionSum +=
        VerticalDeflectionFromEndPointLoad(calculationPrerequisites);
      // Add deflection from the applied moments
      deflectionSum +=
        VerticalDeflectionFromEndPointMoment(calculationPrerequisites,
          support);
    }

    return deflectionSum;
  }

  /// <summary>
  /// End-moment deflection M·L²/(2·EIy), with M the first child's vertical moment. Example: M =
  /// 10000 lbf·in, L = 100 in, EIy = 1e8 gives 10000·10000/2e8 = 0.5 in. A leaf returns zero.
  /// </summary>
  private Length VerticalDeflectionFromEndPointMoment(
    CalculationPrerequisites calculationPrerequisites, Length support)
  {
    var child = Children.FirstOrDefault();

    if (child == null) return Length.FromInches(0);

    var deflection = (child.BendingMomentVertical(calculationPrerequisites,
                        support) *
                      Math.Pow(Length.Inches, 2) /
                      (2 * Item.EIy))
      .PoundForceInches;
    return Length.FromInches(deflection);
  }

  /// <summary>
  /// Deflection at atPoint inside this section. It adds own distributed and point loads, the
  /// descendants' weight as an end load, and the first descendant's vertical moment as an end
  /// moment. It then adds the parent's total deflection and the rigid rotation from the ancestors'
  /// summed slopes times the distance to atPoint.
  /// </summary>
  internal Length DeflectionVertical(
    CalculationPrerequisites calculationPrerequisites, Length support,
    Length atPoint)
  {
    var deflectionSum = Length.FromInches(0) +
                        Item.VerticalDeflectionFromDistributedLoad(
                          calculationPrerequisites, support, atPoint) +
                        Item.VerticalDeflectionFromIntermediatePointLoad(
                          calculationPrerequisites, support, atPoint);

    var totalWeightOfBoom = Force.FromPoundsForce(SelectDescendants()
      .Select(s =>
        s.Weight(calculationPrerequisites.IceThickness).PoundsForce)
      .DefaultIfEmpty(0)
      .Sum());

    var deflection = Item.VerticalDeflectionFromEndPointLoad(
      totalWeightOfBoom, support, atPoint);

    deflectionSum += deflection;

    // Calculate bending moment at the end point
    var bendingMoment = Torque.FromPoundForceInches(SelectDescendants()
      .Select(m =>
        m.BendingMomentVertical(calculationPrerequisites, support)
          .PoundForceInches)
      .DefaultIfEmpty(0)
      .FirstOrDefault());

    deflection = Item.VerticalDeflectionFromEndPointMoment(
      bendingMoment, support, atPoint);
    deflectionSum += deflection;

    deflection =
      Parent?.TotalDeflectionVertical(calculationPrerequisites, support) ??
      Length.FromInches(0);

    deflectionSum += deflection;

    var angularDisplacement = Angle.FromRadians(SelectAncestorsUpward()
      .Select(s => s.AngularDisplacementVertical(
        calculationPrerequisites, support).Radians).DefaultIfEmpty(0)
      .Sum());
    // Item1 of the split is the part of the node's mechanical interval before atPoint, which
    // serves as the lever arm. Example: a lever arm of 40 in with summed slopes of 0.002 rad adds
    // 0.08 in.
    var lengthSplit = NodeInterval(support).SplitAt(atPoint).Item1.Length;
    deflection = lengthSplit * angularDisplacement.Radians;

    deflectionSum += deflection;

    return deflectionSum;
  }

  /// <summary>
  /// Horizontal tip deflection, built like the vertical one but without point loads. It uses wind
  /// loads and EIx, and again returns early when the distributed-load deflection is zero.
  /// </summary>
  public Length DeflectionHorizontal(
    CalculationPrerequisites calculationPrerequisites, Length support)
  {
    var deflectionSum = Length.FromInches(0);

    deflectionSum +=
      Item.HorizontalDeflectionFromDistributedLoad(calculationPrerequisites,
        support);
    if (deflectionSum.CompareTo(Length.Zero) == 0) return deflectionSum;

    if (!IsLeaf)
    {
      deflectionSum +=
        HorizontalDeflectionFromEndPointLoad(calculationPrerequisites);
      // Add deflection from the applied moments
      deflectionSum +=
        HorizontalDeflectionFromEndPointMoment(calculationPrerequisites,
          support);
    }

    return deflectionSum;
  }

  /// <summary>
  /// The first child is taken without a null check. The only caller is DeflectionHorizontal inside
  /// its non-leaf branch, where a child exists.
  /// </summary>
  private Length HorizontalDeflectionFromEndPointMoment(
    CalculationPrerequisites calculationPrerequisites, Length support)
  {
    var deflection = (Children.FirstOrDefault()!.BendingMomentHorizontal(
                        calculationPrerequisites, support) *
                      Math.Pow(Length.Inches, 2) /
                      (2 * Item.EIx))
      .PoundForceInches;
    return Length.FromInches(deflection);
  }

  /// <summary>
  /// Slope at this section's end. It starts from the distributed-load rotation and returns at once
  /// when that is zero. A non-leaf node adds the end-load slope and the child's moment term
  /// M·L/EIy. Example: M = 10000 lbf·in, L = 100 in, EIy = 1e8 gives 0.01 rad.
  /// </summary>
  internal Angle AngularDisplacementVertical(
    CalculationPrerequisites calculationPrerequisites, Length support)
  {
    var angle = Angle.FromRadians(0);

    angle +=
      Item.VerticalAngularDisplacementFromDistributedLoad(
        calculationPrerequisites, support);
    if (angle.CompareTo(Angle.Zero) == 0) return angle;

    if (!IsLeaf)
    {
      angle += VerticalAngularDisplacementFromEndPointLoad(
        calculationPrerequisites);
      // IsLeaf being false means at least one descendant exists, so First has an element to
      // return.
      var child = SelectDescendants().First();
      var bendingMoment = Torque.Zero;
      if (child != null)
        bendingMoment = child.BendingMomentVertical(
          calculationPrerequisites,
          support);
      angle += Angle.FromRadians((bendingMoment * Length.Inches /
                                  Item.EIy).PoundForceInches);
    }

    return angle;
  }

  /// <summary>
  /// Horizontal counterpart of AngularDisplacementVertical, using wind loads, the child's
  /// horizontal moment and EIx.
  /// </summary>
  public Angle AngularDisplacementHorizontal(
    CalculationPrerequisites calculationPrerequisites, Length support)
  {
    var angle = Angle.FromRadians(0);

    angle +=
      Item.HorizontalAngularDisplacementFromDistributedLoad(
        calculationPrerequisites, support);
    if (angle.CompareTo(Angle.Zero) == 0) return angle;

    if (!IsLeaf)
    {
      angle += HorizontalAngularDisplacementFromEndPointLoad(
        calculationPrerequisites);
      var child = SelectDescendants().First();
      var bendingMoment = Torque.Zero;
      if (child != null)
        bendingMoment = child.BendingMomentHorizontal(
          calculationPrerequisites,
          support);
      angle += Angle.FromRadians((bendingMoment * Length.Inches /
                                  Item.EIx).PoundForceInches);
    }

    return angle;
  }

  /// <summary>
  /// End-load slope P·L²/(2·EIy), with P the descendants' iced weight. NaN or infinity, for example
  /// from a zero EIy, becomes zero. Example: P = 100 lbf, L = 100 in, EIy = 1e8 gives 0.005 rad.
  /// </summary>
  public Angle VerticalAngularDisplacementFromEndPointLoad(
    CalculationPrerequisites calculationPrerequisites)
  {
    var loadOnBoom = Force.FromPoundsForce(SelectDescendants()
      .Select(s =>
        s.Weight(calculationPrerequisites.IceThickness).PoundsForce)
      .DefaultIfEmpty(0)
      .Sum());

    var angle =
      loadOnBoom.PoundsForce * Math.Pow(Length.Inches, 2) /
      (2 * Item.EIy);
    return Angle.FromRadians(
      double.IsNaN(angle) || double.IsInfinity(angle) ? 0 : angle);
  }

  /// <summary>
  /// Same slope formula using the descendants' wind load and EIx, with the same NaN and infinity
  /// guard.
  /// </summary>
  private Angle HorizontalAngularDisplacementFromEndPointLoad(
    CalculationPrerequisites calculationPrerequisites)
  {
    var loadOfBoom = Force.FromPoundsForce(SelectDescendants()
      .Select(s => s.WindLoad(calculationPrerequisites).PoundsForce)
      .DefaultIfEmpty(0)
      .Sum());

    var angle = loadOfBoom.PoundsForce * Math.Pow(Length.Inches, 2) /
                (2 * Item.EIx);

    return Angle.FromRadians(
      double.IsNaN(angle) || double.IsInfinity(angle) ? 0 : angle);
  }

  /// <summary>
  /// Sums rigid displacement from the ancestors' slopes, the parent's own total and this section's
  /// deflection. The parent's total recurses to the root, so each level recomputes every level
  /// above it.
  /// </summary>
  public Length TotalDeflectionVertical(
    CalculationPrerequisites calculationPrerequisites, Length support)
  {
    return Length.FromInches(0) + DisplacementVertical(calculationPrerequisites,
             support) +
           (Parent?.TotalDeflectionVertical(calculationPrerequisites,
             support) ?? Length.FromInches(0)) +
           DeflectionVertical(calculationPrerequisites, support);
  }

  /// <summary>
  /// This Length times the ancestors' summed vertical slope in radians. For the root,
  /// DefaultIfEmpty(0) makes it zero.
  /// </summary>
  internal Length DisplacementVertical(
    CalculationPrerequisites calculationPrerequisites, Length support)
  {
    var angularDisplacementRadians = SelectAncestorsUpward()
      .Select(s => s.AngularDisplacementVertical(calculationPrerequisites,
        support).Radians)
      .DefaultIfEmpty(0)
      .Sum();

    return Length * angularDisplacementRadians;
  }

  /// <summary>
  /// Horizontal total: rigid displacement from the ancestors' slopes, plus own deflection, plus the
  /// parent's total, which recurses to the root.
  /// </summary>
  public Length TotalDeflectionHorizontal(
    CalculationPrerequisites calculationPrerequisites, Length support)
  {
    var angularDisplacementRadians = SelectAncestorsUpward()
      .Select(s => s.AngularDisplacementHorizontal(
        calculationPrerequisites, support).Radians)
      .DefaultIfEmpty(0)
      .Sum();

    var displacement = Length * angularDisplacementRadians;

    var parentTotal =
      Parent?.TotalDeflectionHorizontal(calculationPrerequisites, support) ??
      Length.FromInches(0);
    var deflection =
      DeflectionHorizontal(calculationPrerequisites, support);

    return displacement + deflection + parentTotal;
  }

  /// <summary>
  /// Projected area over the exposed length only, with ice of the given thickness.
  /// </summary>
  public Area HorizontalProjectedArea(Length iceThickness)
  {
    return Item
      .HorizontalProjectedAreaOfGivenLength(iceThickness, ExposedLength);
  }

  /// <summary>
  /// Bare mass of the whole item, plus ice mass over the exposed length only.
  /// </summary>
  public Mass Mass(Length iceThickness)
  {
    return Item.Mass +
           Item.MassOfIceOnGivenLength(iceThickness, ExposedLength);
  }

  /// <summary>
  /// Bare weight of the whole item, plus ice weight over the exposed length only. It feeds the
  /// descendant-load sums in the moment and deflection formulas.
  /// </summary>
  public Force Weight(Length iceThickness)
  {
    return Item.Weight +
           Item.WeightOfIceOnGivenLength(iceThickness, ExposedLength);
  }

  /// <summary>
  /// True only when the combined stress is strictly greater than the tube material's yield
  /// strength; equal values pass.
  /// </summary>
  public bool StressExceeded(
    CalculationPrerequisites calculationPrerequisites, Length support)
  {
    return StressCombined(calculationPrerequisites, support) >
           Item.Tube.Material.YieldStrength;
  }

  /// <summary>
  /// First mechanical interval of this node's subtree, which is the one with the lowest start after
  /// normalization. With no intervals, it is a default Interval with an open upper bound.
  /// </summary>
  public Interval NodeInterval(Length support)
  {
    return GetMechanicalIntervals(this, support)
      .Select(s => s)
      .DefaultIfEmpty(new Interval().WithUpperBoundIntervalType(IntervalType.Open))
      .First();
  }

  public Length NodeStart(Length support)
  {
    return NodeInterval(support).Start;
  }

  public Length NodeEnd(Length support)
  {
    return NodeInterval(support).End;
  }

  /// <summary>
  /// True while the interval can lose one more inch without its end passing its start, so an
  /// interval exactly one inch long may contract to zero length. Example: [10,11) passes, [10,10.5)
  /// does not.
  /// </summary>
  public bool CanContract()
  {
    return Item.Interval.Start <= Item.Interval.End - lengthToExpandOrContract;
  }

  /// <summary>
  /// Checks the interval extended by one inch, copied as an open interval so that touching
  /// endpoints do not count. It passes if no other node sits in the same wall space, or if one does
  /// but has an equal tube it could merge with.
  /// </summary>
  public bool CanExpand()
  {
    var futureInterval = Item.Interval.CopyAsOpenInterval()
      .Add(lengthToExpandOrContract);

    return !SpaceAlreadyOccupied(futureInterval) ||
           CanCombine(futureInterval);
  }

  /// <summary>
  /// Checks the current interval, as an open copy, with the same wall-overlap test used before
  /// edits.
  /// </summary>
  public bool SpaceOccupied()
  {
    return SpaceAlreadyOccupied(Item.Interval.CopyAsOpenInterval());
  }

  /// <summary>
  /// Walks Parent links up to level 0, then scans every node in the tree for a start at exactly
  /// zero.
  /// </summary>
  public bool AnySectionStartsAtZero()
  {
    var headNode = this;
    while (headNode.Level != 0) headNode = headNode.Parent;

    return headNode.ToList()
      .Any(x => x.Item.Interval.Start.CompareTo(Length.Zero) == 0);
  }

  /// <summary>
  /// Compares only this node's interval against the tree's distinct intervals. accMaxEnd stays true
  /// if nothing starts inside or at this end, nothing covers the end, and the end is not the tree's
  /// farthest. accZeroStart is the same test for the start and zero. Either flag reports a gap. A
  /// tree of one node reports none.
  /// </summary>
  public bool AnyIntervalGaps()
  {
    var headNode = this;
    while (headNode.Level != 0) headNode = headNode.Parent;

    var nodes = headNode.ToList();

    if (nodes.Count == 1)
      return false;

    var distinctIntervals =
      nodes.Select(x => x.Item.Interval).Distinct();

    var maxEnd = distinctIntervals.Select(x => x.End).Max();

    var accZeroStart = true;
    var accMaxEnd = true;
    var intervalToEvaluate = Item.Interval;

    foreach (var interval in distinctIntervals)
    {
      // Intervals equal to this node's own are skipped, so they can never clear either flag.
      if (intervalToEvaluate == interval) continue;

      if (intervalToEvaluate.Contains(interval.Start) ||
          intervalToEvaluate.End.CompareTo(interval.Start) == 0 ||
          intervalToEvaluate.End.CompareTo(maxEnd) == 0 ||
          interval.Contains(intervalToEvaluate.End)) accMaxEnd = false;
      if (intervalToEvaluate.Contains(interval.End) ||
          intervalToEvaluate.Start.CompareTo(interval.End) == 0 ||
          intervalToEvaluate.Start.CompareTo(Length.Zero) == 0 ||
          interval.Contains(intervalToEvaluate.Start))
        accZeroStart = false;
    }

    if (distinctIntervals.Count() <= 1) return false; // There is no gap to be found

    return accZeroStart || accMaxEnd;
  }

  /// <summary>
  /// A root never shifts right. A child may not start past its parent's end after the shift.
  /// Example: a parent ending at 50 in blocks a child starting at 49.5 in.
  /// </summary>
  public bool CanShiftRight()
  {
    if (IsRoot) return false;
    if (Item.Interval.Start + lengthToShift > Parent.Item.Interval.End)
      return false;

    var futureInterval = Item.Interval.CopyAsOpenInterval().Shift(lengthToShift);

    return !SpaceAlreadyOccupied(futureInterval) ||
           CanCombine(futureInterval);
  }

  /// <summary>
  /// A root may shift left while it starts above zero. A child is blocked if its end would move
  /// before the parent's start, if its start would drop below zero, or if its end would fall before
  /// any child's start.
  /// </summary>
  public bool CanShiftLeft()
  {
    if (IsRoot) return Item.Interval.Start > Length.Zero;
    if (Item.Interval.End - lengthToShift <
        Parent.Item.Interval.Start)
      return false;
    if (Item.Interval.Start - lengthToShift < Length.Zero) return false;
    if (Children.Any(x =>
          Item.Interval.End - lengthToShift < x.Item.Interval.Start))
      return false;

    var futureInterval =
      Item.Interval.CopyAsOpenInterval().Shift(-lengthToShift);

    return !SpaceAlreadyOccupied(futureInterval) ||
           CanCombine(futureInterval);
  }

  /// <summary>
  /// Copies only this node's item into a new standalone root. DeepCopy is what carries the children
  /// along.
  /// </summary>
  public SectionNode Copy()
  {
    return new SectionNode(Item.Copy());
  }

  /// <summary>
  /// The method name is passed as the property name, and only listeners on this node receive it.
  /// </summary>
  public SectionNode WithTube(Tube newValue)
  {
    Item.WithTube(newValue);

    NotifyPropertyChanged(nameof(WithTube));

    return this;
  }

  /// <summary>
  /// Shifts this item and, recursively, every descendant by the same amount, so the whole subtree
  /// moves together.
  /// </summary>
  public SectionNode WithShift(Length newValue)
  {
    Item.WithShift(newValue);

    if (Children.Any())
      foreach (var child in Children)
        child.WithShift(newValue);

    NotifyPropertyChanged(nameof(WithShift));

    return this;
  }

  /// <summary>
  /// Extends the end by one inch and merges with same-tube nodes at the new end. Children are moved
  /// one inch only when CombineTubes returns true, which means no merged node brought children
  /// along, including the case where nothing merged.
  /// </summary>
  public SectionNode WithExpand()
  {
    if (CanExpand())
    {
      Item.WithInterval(Item.Interval.Copy().Add(lengthToExpandOrContract));

      var potentialCombinators = GetNodesOccupyingSameSpace(Item.Interval.End);

      var ableToCombine = CombineTubes(potentialCombinators);

      if (Children.Any() && ableToCombine)
        foreach (var child in Children)
          child.WithShift(lengthToExpandOrContract);

      NotifyPropertyChanged(nameof(WithExpand));
    }

    return this;
  }

  /// <summary>
  /// Shortens the end by one inch and moves direct children back by one inch; WithShift carries the
  /// move through their subtrees.
  /// </summary>
  public SectionNode WithContract()
  {
    if (CanContract())
    {
      Item.WithInterval(Item.Interval.Copy()
        .Subtract(lengthToExpandOrContract));

      if (Children.Any())
        foreach (var child in Children)
          child.WithShift(-lengthToExpandOrContract);

      NotifyPropertyChanged(nameof(WithContract));
    }

    return this;
  }

  /// <summary>
  /// Moves only this item right by one inch, leaving children where they are, unlike WithShift. It
  /// then merges with nodes at the new end.
  /// </summary>
  public SectionNode WithShiftRight()
  {
    if (CanShiftRight())
    {
      Item.WithShift(lengthToShift);

      var potentialCombinators = GetNodesOccupyingSameSpace(Item.Interval.End);

      CombineTubes(potentialCombinators);

      NotifyPropertyChanged(nameof(WithShiftRight));
    }

    return this;
  }

  /// <summary>
  /// Moves only this item left by one inch, then merges with same-tube nodes found at the new start
  /// point.
  /// </summary>
  public SectionNode WithShiftLeft()
  {
    if (CanShiftLeft())
    {
      Item.WithShift(-lengthToShift);

      var potentialCombinators = GetNodesOccupyingSameSpace(Item.Interval.Start);

      CombineTubes(potentialCombinators);

      NotifyPropertyChanged(nameof(WithShiftLeft));
    }

    return this;
  }

  /// <summary>
  /// Merges each non-zero node with touching descendants or siblings that have an equal tube. A
  /// zero-length or childless root is left unchanged. The loop walks a snapshot of the tree taken
  /// before any merging.
  /// </summary>
  private SectionNode Simplify()
  {
    var length = Item.Interval.Length;
    if (length.CompareTo(Length.Zero) != 0 && Children.Any())
      foreach (var node in this.ToList())
      {
        length = node.Item.Interval.Length;
        if (length.CompareTo(Length.Zero) != 0)
        {
          bool combinedWithNeighbors;
          // Repeats as long as touching equal-tube neighbours are found, because a grown interval
          // can reach further nodes.
          do
          {
            combinedWithNeighbors = false;

            var potentialCombinators = node.SelectDescendants()
              .Where(d => d.Item.Tube.Equals(node.Item.Tube) &&
                          (node.Item.Interval.Touches(d.Item.Interval) ||
                           d.Item.Interval.Touches(node.Item
                             .Interval)))
              .ToList();

            // Siblings from the parent are added too, skipping any already collected as
            // descendants.
            if (node.Parent != null)
              foreach (var sibling in node.Parent.Children.Where(s =>
                           s.Id != node.Id && s.Item.Tube.Equals(node.Item.Tube) &&
                           (node.Item.Interval.Touches(s.Item.Interval) ||
                            s.Item.Interval.Touches(node.Item.Interval)))
                         .ToList())
                if (!potentialCombinators.Contains(sibling))
                  potentialCombinators.Add(sibling);

            if (potentialCombinators.Any())
            {
              node.CombineTubes(potentialCombinators);
              combinedWithNeighbors = true;
            }
          } while (combinedWithNeighbors);
        }
      }

    return this;
  }

  /// <summary>
  /// True when some other node in the same wall space has a tube equal by == to this one. This lets
  /// an otherwise occupied space still count as expandable or shiftable.
  /// </summary>
  private bool CanCombine(Interval futureInterval)
  {
    return GetNodesOccupyingSameSpace(futureInterval).Any(s =>
      s.Item.Tube == Item.Tube && s.Id != Id);
  }

  /// <summary>
  /// The local algorithm value is fixed to TransformMethod, so the transform conversion always
  /// runs.
  /// </summary>
  internal static SectionNode ConvertToMechanicalSections(
    SectionNode section, Length support)
  {
    var algorithm = ConvertToMechanicalSectionsAlgorithm.TransformMethod;
    SectionNode result;
    switch (algorithm)
    {
      case ConvertToMechanicalSectionsAlgorithm.Original:
        result = ConvertToMechanicalSectionsOriginal(section, support);
        break;
      case ConvertToMechanicalSectionsAlgorithm.TransformMethod:
        result = ConvertToMechanicalSectionsTransformMethodWithSectionModularRatio(
          section, support);
        break;
      default:
        result = ConvertToMechanicalSectionsOriginal(section, support);
        break;
    }

    return result;
  }

  /// <summary>
  /// Builds a chain of mechanical nodes, one per mechanical interval, from a simplified deep copy.
  /// For each interval, the start sections give a tube: the lowest-yield tube with the largest X,
  /// the largest Y and the summed thickness. The first interval fills the placeholder head and
  /// later ones attach under the previous node. Components that begin inside an interval may fold
  /// their tube into a node.
  /// </summary>
  internal static SectionNode ConvertToMechanicalSectionsOriginal(
    SectionNode section, Length support)
  {
    var originalSection = DeepCopy(section)
      .Simplify();
    // Placeholder head with an empty tube and a default interval. It is recognized later by still
    // having initialInterval.
    var headMechanicalSection = new Section(
      TubeFactory.Create(Shape.Round, Material.Empty,
        Length.FromInches(0), Length.FromInches(0),
        Length.FromInches(0)),
      new Interval(),
      originalSection.Item.PointLoads
    );
    var initialInterval = headMechanicalSection.Interval;
    var headMechanicalNode = new SectionNode(headMechanicalSection);
    var mechanicalIntervals =
      GetMechanicalIntervals(originalSection, support);

    var mechIntervalParentId =
      headMechanicalNode.First().Id;
    foreach (var currentInterval in mechanicalIntervals)
    {
      var length = currentInterval.Length;

      if (length.CompareTo(Length.Zero) != 0)
      {
        var componentSections = originalSection
          .Where(x => x.Item.Interval.Overlaps(currentInterval) &&
                      x.Item.Interval.Length.CompareTo(Length.Zero) != 0)
          .OrderBy(x => x.Level).ToList();

        if (componentSections.Count > 0)
        {
          // Prefers a section that contains the interval start and falls back to the lowest-level
          // component.
          var firstStartSectionOrTube = componentSections
            .Where(x => x.Item.Interval.Contains(currentInterval.Start))
            .DefaultIfEmpty(componentSections.First())
            .FirstOrDefault();
          var nestedStartSections = componentSections
            .Where(x => x.Item.Interval.Contains(currentInterval.Start))
            .Except(componentSections.Where(x =>
              x.Item.Interval.Contains(currentInterval.Start) &&
              x.Level == componentSections.Min(a => a.Level)))
            .OrderBy(x => x.Level);

          // Count is re-read on each pass, so sections appended during the loop are also checked
          // as parents of later nested sections.
          var startSections = new List<SectionNode> { firstStartSectionOrTube! };

          foreach (var nestedStartSection in nestedStartSections)
            for (var index = 0; index < startSections.Count; index++)
              if (nestedStartSection.Parent == startSections[index])
                startSections.Add(nestedStartSection);

          // determine the yield strength of the component tubes
          // identify the start sections with the least yield strength
          var componentMinimumYieldStrength = startSections.Where(
            t =>
              t.Item.Tube.Material.YieldStrength.CompareTo(startSections.Min(
                  x => x.Item.Tube.Material.YieldStrength)) ==
              0);
          // find the first of the start sections
          var firstComponentMinimumYieldStrength =
            componentMinimumYieldStrength.Select(s => s.Item.Tube).First().Copy();
          // Example: start tubes of 6×6 with 0.25 wall and 5×5 with 0.1875 wall give a 6×6 tube
          // with 0.4375 wall, in the material of the weaker tube.
          var mechanicalTubeDimensionX =
            firstComponentMinimumYieldStrength.WithDimensionX(
              Length.FromInches(startSections
                .Max(x => x.Item.Tube.DimensionX.Inches)));
          var mechanicalTubeDimensionY =
            mechanicalTubeDimensionX.WithDimensionY(
              Length.FromInches(startSections.Max(x =>
                x.Item.Tube.DimensionY.Inches)));
          var mechanicalTubeThickness =
            mechanicalTubeDimensionY.WithThickness(
              Length.FromInches(
                startSections.Sum(x => x.Item.Tube.Thickness.Inches)));

          var mechanicalSection = new Section(mechanicalTubeThickness,
            currentInterval, originalSection.Item.PointLoads);

          // While the head is still the placeholder, it is reused for the first interval instead
          // of adding a child.
          if (headMechanicalNode.Last().IsRoot &&
              headMechanicalNode.Last().Item.Interval == initialInterval)
          {
            headMechanicalNode.Last().Item.WithTube(mechanicalTubeThickness)
              .WithInterval(currentInterval);
            mechIntervalParentId = headMechanicalNode.Last().Id;
          }
          else
          {
            var mechanicalNode = new SectionNode(mechanicalSection);
            headMechanicalNode.Where(x => x.Id == mechIntervalParentId)
              .Select(s => s).First()
              .AttachChild(mechanicalNode);
            mechIntervalParentId = mechanicalNode.Id;
          }

          var mechIntervalChildrenParentId = mechIntervalParentId;

          foreach (var component in componentSections.Where(
                     n => !n.Item.Interval.Contains(currentInterval.Start)))
          {
            var start = currentInterval.Start >
                        component.Item.Interval.Start
              ? currentInterval.Start
              : component.Item.Interval.Start;
            var end = currentInterval.End <
                      component.Item.Interval.End
              ? currentInterval.End
              : component.Item.Interval.End;
            var componentInterval =
              new Interval(start, end, IntervalType.Closed,
                IntervalType.Open);
            var componentNode = headMechanicalNode.Where(x =>
                x.Id == mechIntervalChildrenParentId)
              .Select(s => s).First();
            // When a component clipped to this interval exactly matches the current node, that
            // node is detached, given the combined tube and reattached to the same parent.
            if (componentInterval == componentNode.Item.Interval)
            {
              var detachedParentId = headMechanicalNode
                .Where(s => s.Id == mechIntervalChildrenParentId)
                .Select(s => s).First().Parent!.Id;
              var removedNode = headMechanicalNode.DetachWhere(
                  s => s.Id == mechIntervalChildrenParentId)
                .Select(s => s)
                .First();

              // Keeps the component's tube when its dimensions match the node's tube, otherwise
              // the node's tube; either way the thickness is the sum of both.
              var tube =
                component.Item.Tube.CompareDimensions(
                  componentNode.Item.Tube)
                  ? component.Item.Tube
                  : componentNode.Item.Tube;

              tube = tube.WithThickness(
                component.Item.Tube.Thickness +
                componentNode.Item.Tube.Thickness);

              removedNode = removedNode.WithTube(tube);

              headMechanicalNode.Where(x =>
                  x.Id == detachedParentId).Select(s => s)
                .First()
                .AttachChild(removedNode);
            }
          }
        }
      }
    }

    return headMechanicalNode;
  }

  /// <summary>
  /// Simplifies and re-roots a deep copy, then computes mechanical intervals. Each interval becomes
  /// a copy of the largest-radius section containing its start, carrying the root's point loads and
  /// flagged as mechanical. Other sections at that start are added as component tubes. A section
  /// that began strictly inside the previous interval also puts the weight of its earlier part on
  /// the parent as a point load.
  /// </summary>
  internal static SectionNode ConvertToMechanicalSectionsTransformMethodWithSectionModularRatio(
    SectionNode section, Length support)
  {
    var originalSection = DeepCopy(section)
      .Simplify();
    originalSection = Rebalance(originalSection);
    var mechanicalIntervals =
      GetMechanicalIntervals(originalSection, support);

    var headMechanicalSection = new Section(
      TubeFactory.Create(Shape.Round, Material.Empty,
        Length.FromInches(0), Length.FromInches(0),
        Length.FromInches(0)),
      new Interval(),
      originalSection.Item.PointLoads, true
    );
    var initialInterval = headMechanicalSection.Interval;
    var previousInterval = initialInterval.Copy();
    var headMechanicalNode = new SectionNode(headMechanicalSection);

    // Returns the placeholder unchanged when no interval starts at zero, for example when the tree
    // never reaches the origin.
    if (mechanicalIntervals.IsEmpty() || !mechanicalIntervals.Any(i => i.Start.CompareTo(Length.Zero) == 0))
      return headMechanicalNode;

    var parentId = Guid.Empty;

    foreach (var currentInterval in mechanicalIntervals)
    {
      var length = currentInterval.Length;

      if (length.CompareTo(Length.Zero) != 0)
      {
        var componentSections = originalSection
          .Where(x => x.Item.Interval.Overlaps(currentInterval) &&
                      x.Item.Interval.Length.CompareTo(Length.Zero) != 0).OrderByDescending(x => x.Item.EquivalentRadius).ToList();

        if (componentSections.Count > 0)
        {
          var firstStartSectionOrTube =
            componentSections.Where(x =>
                x.Item.Interval.Contains(currentInterval.Start))
              .FirstOrDefault();

          // An interval whose start lies in no component ends the conversion, returning the chain
          // built so far.
          if (firstStartSectionOrTube is null)
            return headMechanicalNode;

          var mechanicalSection = firstStartSectionOrTube.Item.Copy()
            .WithInterval(currentInterval).WithTube(firstStartSectionOrTube.Item.Tube.Copy()).WithPointLoads(originalSection.Item.PointLoads).WithIsMechanicalSection(true);

          // The untouched placeholder is replaced by the first real section. After that, each
          // section is added under the current last node, which builds a single chain.
          if (!headMechanicalNode.Last().IsRoot ||
              headMechanicalNode.Last().Item.Interval != initialInterval)
            headMechanicalNode.Last()
              .AddChild(mechanicalSection);
          else
            headMechanicalNode = new SectionNode(mechanicalSection);

          componentSections.Where(
                s => s.Id != firstStartSectionOrTube.Id)
            .OrderByDescending(x => x.Item.EquivalentRadius)
            .Where(x => x.Item.Interval.Contains(currentInterval.Start))
            .ToList()
            .ForEach(x =>
              headMechanicalNode.Last().Item.WithComponentTube(x.Item.Tube));

          // Parent of the node just placed, or Guid.Empty for the first one; the point loads below
          // go onto that node.
          parentId = headMechanicalNode.Last().Parent?.Id ?? Guid.Empty;

          // Selects sections containing the current start that began strictly inside the previous
          // interval. On the first pass previousInterval is still the placeholder, so nothing
          // qualifies.
          componentSections.Where(s =>
                s.Item.Interval.Contains(currentInterval.Start) &&
                previousInterval != initialInterval &&
                previousInterval.Contains(s.Item.Interval.Start) &&
                previousInterval.Start != s.Item.Interval.Start).ToList()
            .ForEach(n =>
            {
              var intervalBeforeCurrent = new Interval(
                n.Item.Interval.Start, currentInterval.Start,
                IntervalType.Closed, IntervalType.Open);
              var currentNode = headMechanicalNode.Where(x =>
                x.Id == parentId).Select(s => s).First();

              if (intervalBeforeCurrent != currentNode.Item.Interval)
              {
                // Weight is area × density × length × 9.81 m/s². Its location is the midpoint of
                // the earlier part; for example, [40,60) gives a load at 50.
                var weight =
                  n.Item.Tube.CrossSectionalArea * n.Item.Tube.Material
                    .Density * intervalBeforeCurrent.Length *
                  Acceleration.FromMetersPerSecondSquared(9.81);

                var location = intervalBeforeCurrent.End -
                               intervalBeforeCurrent.Length / 2;
                var pointLoad = new PointLoad(location, weight);

                headMechanicalNode.Where(x =>
                  x.Id == parentId).Select(s => s).First().Item.WithPointLoad(pointLoad);
              }
            });

          previousInterval = currentInterval;
        }
      }
    }

    return headMechanicalNode;
  }

  /// <summary>
  /// Re-roots the tree at the node that starts at zero, or else at the earliest start, preferring
  /// the longest of those. Its former ancestors are chained beneath it in reverse, so the old root
  /// becomes the deepest. Ancestors keep their other children. When that node is already the root,
  /// the input is returned unchanged.
  /// </summary>
  internal static SectionNode Rebalance(SectionNode section)
  {
    ArgumentNullException.ThrowIfNull(section, nameof(section));

    var deepestAndHeaviestNode = section
      .OrderBy(x => x.Item.Interval.Start.CompareTo(Length.Zero) != 0 ? 1 : 0)
      .ThenBy(x => x.Item.Interval.Start.Value)
      .ThenByDescending(x => x.Item.Interval.End.Value)
      .FirstOrDefault();

    if (deepestAndHeaviestNode is null || deepestAndHeaviestNode.IsRoot)
      return section;

    var ancestors = new List<SectionNode>();
    var ancestor = deepestAndHeaviestNode.Parent;

    while (ancestor is not null)
    {
      ancestors.Add(ancestor);
      ancestor = ancestor.Parent;
    }

    // Detaching makes the chosen node a standalone root, so its former ancestors can be attached
    // beneath it. The old root is not detached because it has no parent.
    deepestAndHeaviestNode.Detach();

    var previous = deepestAndHeaviestNode;

    foreach (var a in ancestors)
    {
      if (!a.IsRoot)
        a.Detach();

      previous.AttachChild(a);

      previous = a;
    }

    return deepestAndHeaviestNode;
  }

  /// <summary>
  /// Picks the physical section whose interval overlaps the given section. A single overlap wins
  /// directly. Several are ranked by closest equivalent radius and then lowest start. No overlap
  /// falls back to the last physical section.
  /// </summary>
  internal static SectionNode SelectParentNode(
    Section whoIsMyParentSection, IPhysicalSections sections)
  {
    var possibleParent = sections.PhysicalSections.Where(section =>
      section.Item.Interval.Overlaps(whoIsMyParentSection.Interval)).ToList();

    if (possibleParent.Count == 1) return possibleParent[0];

    if (possibleParent.Count > 1)
      // deepest and receiving section likely has a smaller diameter
      // return least different parent node
      return possibleParent.Select(a =>
          new
          {
            SectionNode = a,
            Distance = Math.Abs(a.Item.Tube.EquivalentRadius
                                  .Value - whoIsMyParentSection.Tube
                                  .EquivalentRadius.Value)
          }).OrderBy(p => p.Distance)
        .ThenBy(x => x.SectionNode.Item.Interval.Start.Value).First().SectionNode; // In the event there is several with the same distance

    return sections.PhysicalSections.Last();
  }

  /// <summary>
  /// Hook the tree library uses to wrap a Section value as a child through the private constructor.
  /// </summary>
  protected override SectionNode Create(Section value, SectionNode parent)
  {
    return new SectionNode(value, parent);
  }

  /// <summary>
  /// Builds the calculator for the configured wind specification and applies it to this Section; a
  /// null prerequisites argument throws first.
  /// </summary>
  internal Force WindLoad(CalculationPrerequisites calculationPrerequisites)
  {
    ArgumentNullException.ThrowIfNull(calculationPrerequisites,
      nameof(calculationPrerequisites));

    var windLoadCalculation = WindLoadCalculationFactory
      .Create(calculationPrerequisites.WindLoadSpecification);

    return windLoadCalculation.WindLoad(Item, calculationPrerequisites);
  }

  /// <summary>
  /// Tip deflection P·L³/(3·EIy) from the descendants' iced weight, with NaN or infinity replaced
  /// by zero. Example: P = 100 lbf, L = 100 in, EIy = 1e8 gives 100·1e6/3e8 ≈ 0.333 in.
  /// </summary>
  internal Length VerticalDeflectionFromEndPointLoad(
    CalculationPrerequisites calculationPrerequisites)
  {
    var loadOnBoom = Force.FromPoundsForce(SelectDescendants()
      .Select(s =>
        s.Weight(calculationPrerequisites.IceThickness).PoundsForce)
      .DefaultIfEmpty(0)
      .Sum());

    var deflection = loadOnBoom.PoundsForce * Math.Pow(Length.Inches, 3) /
                     (3 * Item.EIy);

    return Length.FromInches(
      double.IsNaN(deflection) || double.IsInfinity(deflection) ? 0 : deflection);
  }

  private Length HorizontalDeflectionFromEndPointLoad(
    CalculationPrerequisites calculationPrerequisites)
  {
    // Evaluates the point form at the section's full Length, which gives the tip value.
    return HorizontalDeflectionFromEndPointLoad(calculationPrerequisites, Length);
  }

  /// <summary>
  /// Deflection P·a²·(3L − a)/(6·EIx) at distance a, with P the descendants' wind load. At a = L
  /// this reduces to P·L³/(3·EIx). Example: P = 60 lbf, L = 100 in, a = 50 in, EIx = 1e8 gives
  /// 60·2500·250/6e8 = 0.0625 in.
  /// </summary>
  private Length HorizontalDeflectionFromEndPointLoad(
    CalculationPrerequisites calculationPrerequisites, Length atPoint)
  {
    var loadOfBoom = Force.FromPoundsForce(SelectDescendants()
      .Select(s => s.WindLoad(calculationPrerequisites).PoundsForce)
      .DefaultIfEmpty(0)
      .Sum());

    var deflection = loadOfBoom.PoundsForce * Math.Pow(atPoint.Inches, 2) /
                     (6 * Item.EIx) * (3 * Length.Inches - atPoint.Inches);

    return Length.FromInches(
      double.IsNaN(deflection) || double.IsInfinity(deflection) ? 0 : deflection);
  }

  /// <summary>
  /// True if another node in the tree intersects the interval and its wall band overlaps this
  /// tube's wall in X or Y. Overlap means either the other tube's outer size is at least ours with
  /// its inner size below our outer, or its outer is at most ours and above our inner. Example:
  /// ours 6 in with 0.25 wall; a 5.75 in tube counts, a 5 in tube does not. It throws if any node
  /// in this subtree has several component tubes.
  /// </summary>
  internal bool SpaceAlreadyOccupied(Interval futureInterval)
  {
    if (this.Any(s => s.Item.HasMultipleComponentTubes))
      throw new InvalidOperationException(
        "A PhysicalSections should only have a single component tube");

    return HeadNode.ToList().Any(x =>
      x.Id != Id &&
      x.Item.IntervalIntersects(futureInterval) &&
      ((x.Item.Tube.DimensionX >=
        Item.Tube.DimensionX &&
        x.Item.Tube.DimensionX -
        2 * x.Item.Tube.Thickness <
        Item.Tube.DimensionX) ||
       (x.Item.Tube.DimensionY >=
        Item.Tube.DimensionY &&
        x.Item.Tube.DimensionY -
        2 * x.Item.Tube.Thickness <
        Item.Tube.DimensionY) ||
       (x.Item.Tube.DimensionX <=
        Item.Tube.DimensionX &&
        x.Item.Tube.DimensionX >
        Item.Tube.DimensionX -
        2 * Item.Tube.Thickness) ||
       (x.Item.Tube.DimensionY <=
        Item.Tube.DimensionY &&
        x.Item.Tube.DimensionY >
        Item.Tube.DimensionY -
        2 * Item.Tube.Thickness)));
  }

  /// <summary>
  /// Same wall-overlap test as SpaceAlreadyOccupied, but it returns the matching nodes as a lazy
  /// query over the tree.
  /// </summary>
  private IEnumerable<SectionNode> GetNodesOccupyingSameSpace(
    Interval futureInterval)
  {
    if (this.Any(s => s.Item.HasMultipleComponentTubes))
      throw new InvalidOperationException(
        "A PhysicalSections should only have a single component tube");

    return HeadNode.Where(x =>
      x.Id != Id &&
      x.Item.IntervalIntersects(futureInterval) &&
      ((x.Item.Tube.DimensionX >=
        Item.Tube.DimensionX &&
        x.Item.Tube.DimensionX -
        2 * x.Item.Tube.Thickness <
        Item.Tube.DimensionX) ||
       (x.Item.Tube.DimensionY >=
        Item.Tube.DimensionY &&
        x.Item.Tube.DimensionY -
        2 * x.Item.Tube.Thickness <
        Item.Tube.DimensionY) ||
       (x.Item.Tube.DimensionX <=
        Item.Tube.DimensionX &&
        x.Item.Tube.DimensionX >
        Item.Tube.DimensionX -
        2 * Item.Tube.Thickness) ||
       (x.Item.Tube.DimensionY <=
        Item.Tube.DimensionY &&
        x.Item.Tube.DimensionY >
        Item.Tube.DimensionY -
        2 * Item.Tube.Thickness)));
  }

  /// <summary>
  /// Point version using a closed copy of each interval, so a node whose end equals the point
  /// counts. The component-tube check here covers the whole tree rather than this subtree.
  /// </summary>
  private IEnumerable<SectionNode> GetNodesOccupyingSameSpace(Length point)
  {
    if (HeadNode.Any(s => s.Item.HasMultipleComponentTubes))
      throw new InvalidOperationException(
        "A PhysicalSections should only have a single component tube");

    return HeadNode.Where(x =>
      x.Id != Id && x.Item.Interval.CopyAsClosedInterval().Contains(point) &&
      ((x.Item.Tube.DimensionX >= Item.Tube.DimensionX &&
        x.Item.Tube.DimensionX - 2 * x.Item.Tube.Thickness <
        Item.Tube.DimensionX) ||
       (x.Item.Tube.DimensionY >= Item.Tube.DimensionY &&
        x.Item.Tube.DimensionY - 2 * x.Item.Tube.Thickness <
        Item.Tube.DimensionY) ||
       (x.Item.Tube.DimensionX <= Item.Tube.DimensionX &&
        x.Item.Tube.DimensionX > Item.Tube.DimensionX - 2 * Item.Tube.Thickness) ||
       (x.Item.Tube.DimensionY <= Item.Tube.DimensionY &&
        x.Item.Tube.DimensionY >
        Item.Tube.DimensionY - 2 * Item.Tube.Thickness)));
  }

  /// <summary>
  /// Merges each candidate that touches this interval and has an == equal tube: the intervals are
  /// joined and its children adopted. Merged nodes are detached and disposed only after the loop,
  /// so candidateNodes, which may be a lazy query over the tree, does not change while enumerated.
  /// Returns false if any child was adopted.
  /// </summary>
  private bool CombineTubes(
    IEnumerable<SectionNode> candidateNodes)
  {
    var result = true;
    var combinedNodes = new List<SectionNode>();

    foreach (var node in candidateNodes)
    {
      if (node is not null &&
          node != this &&
          Item.Interval.Touches(node.Item.Interval) &&
          Item.Tube == node.Item.Tube)
      {
        Item.WithInterval(Item.Interval.Join(node.Item.Interval));

        foreach (var child in node.DetachChildren())
        {
          AttachChild(child);
          result = false;
        }

        combinedNodes.Add(node);
      }
    }

    foreach (var combinedNode in combinedNodes)
    {
      combinedNode.Detach();
      combinedNode?.Dispose();
    }

    return result;
  }

  /// <summary>
  /// Non-root nodes forward to the root, so a single PropertyChanged named SectionNode reports an
  /// item change anywhere in a subscribed tree.
  /// </summary>
  private void ItemPropertyChangedHandler(object? sender,
    PropertyChangedEventArgs e)
  {
    if (!IsRoot)
    {
      Root.ItemPropertyChangedHandler(sender, e);
      return;
    }

    NotifyPropertyChanged(nameof(SectionNode));
  }

  /// <summary>
  /// CallerMemberName fills the name with the calling member when none is passed.
  /// </summary>
  private void NotifyPropertyChanged(
    [CallerMemberName] string propertyName = "")
  {
    PropertyChanged?.Invoke(this,
      new PropertyChangedEventArgs(propertyName));
  }

  /// <summary>
  /// Copies the root item into a new root, then recursively copies and attaches each child's item.
  /// The new root's HeadNode is the clone itself.
  /// </summary>
  internal static SectionNode DeepCopy(SectionNode source)
  {
    var rootClone = source.Copy();

    RecursivelyAddSections(source, rootClone.HeadNode);

    return rootClone;
  }

  private static void RecursivelyAddSections(SectionNode source,
    SectionNode destination)
  {
    foreach (var child in source.Children)
    {
      var clone = child.Copy();

      destination.AttachChild(clone);

      RecursivelyAddSections(child, clone);
    }
  }

  private Torque MomentFromIntermediatePointLoads(Length support)
  {
    // Only this section's own point loads: those beyond it reach BendingMomentVertical through
    // the child's bending moment.
    return Item.VerticalMomentFromIntermediatePointLoadsLeft(support);
  }

  #region IDisposable Support

  /// <summary>
  /// Standard dispose pattern. The finalizer is suppressed because all cleanup happens in the
  /// managed branch.
  /// </summary>
  public void Dispose()
  {
    Dispose(true);
    GC.SuppressFinalize(this);
  }

  /// <summary>
  /// On first managed disposal it unsubscribes from the item, disposes the children from a ToList
  /// copy recursively down the subtree, and then disposes the item.
  /// </summary>
  protected virtual void Dispose(bool disposing)
  {
    if (!disposed)
    {
      if (disposing)
      {
        if (Item != null)
          Item.PropertyChanged -=
            ItemPropertyChangedHandler;

        if (Children != null)
          foreach (var child in Children.ToList())
            child?.Dispose();
        Item?.Dispose();
      }

      disposed = true;
    }
  }

  #endregion IDisposable Support
}
