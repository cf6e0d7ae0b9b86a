/*
 * Keeps a tree of section nodes, exposed as PhysicalSections and rooted at a head node, and edits
 * it through fluent methods that return this and raise a notification named after the method.
 * Changes raised by the current root are passed on as a PhysicalSections change, so every path
 * that replaces the root moves the subscription from the old root to the new one, and Dispose
 * removes it. SpaceAlreadyOccupied guards the add paths. Sag and displacement at a point are read
 * from MechanicalSections using CalculationPrerequisites and Support. Displacement is computed on
 * a temporary Sections filled by Copy.
 */
using System;
using System.ComponentModel;
using System.Linq;
using TreeCollections;
using UnitsNet;

namespace FenneMex.Models
{
    public class Sections : SectionsBase, IPhysicalSections, IEquatable<Sections>, IDisposable
    {
        #region Constructors
        /// <summary>
        /// The root built by the base constructor is subscribed here, so edits to its nodes surface
        /// as a PhysicalSections change.
        /// </summary>
        public Sections(SectionNode headSection, CalculationPrerequisites calculationPrerequisites) : base(headSection, calculationPrerequisites)
            => PhysicalSections.Root.PropertyChanged += SectionNodePropertyChangedHandler;
        #endregion

        #region Operators
        /// <summary>
        /// Two nulls are equal. A null left with a non-null right is not. Otherwise the result
        /// comes from Equals(Sections).
        /// </summary>
        public static bool operator==(Sections left, Sections right)
            => left is null && right is null || left is not null && left.Equals(right);

        public static bool operator!=(Sections left, Sections right)
            => !(left==right);
        #endregion

        #region Methods
        /// <summary>
        /// Throws if newNode overlaps an existing tube, then finds the live node by Id; Single
        /// throws on zero or several matches. The root takes newNode as a child, and any other node
        /// gets it as the next sibling.
        /// </summary>
        public virtual Sections WithSibling(SectionNode existingNode, SectionNode newNode)
        {
            if (SpaceAlreadyOccupied(newNode))
                throw new InvalidOperationException(Properties.Resources.AnotherSectionAlreadyExists);

            var originalNode = PhysicalSections.Single(s => s.Id==existingNode.Id);

            if (originalNode.IsRoot)
            {
                originalNode.AttachChild(newNode);
            }
            else
            {
                originalNode.AttachAtPositionAfter(newNode);
            }

            NotifyPropertyChanged(nameof(WithSibling));

            return this;
        }

        /// <summary>
        /// Unlike WithSibling, existingNode is used as passed, with no Id lookup in
        /// PhysicalSections.
        /// </summary>
        public Sections WithChild(SectionNode existingNode, SectionNode newNode)
        {
            ArgumentNullException.ThrowIfNull(existingNode);

            if (SpaceAlreadyOccupied(newNode))
                throw new InvalidOperationException(Properties.Resources.AnotherSectionAlreadyExists);

            existingNode.AttachChild(newNode);
            NotifyPropertyChanged(nameof(WithChild));

            return this;
        }

        /// <summary>
        /// Removing the root when it has children promotes its first child to the new root. Any
        /// other removal first rehomes the removed node's children and then detaches it.
        /// </summary>
        public virtual Sections WithoutSection(SectionNode removalValue)
        {
            ArgumentNullException.ThrowIfNull(removalValue);

            if (removalValue.IsRoot && removalValue.Children.Any())
            {
                var first = removalValue.Children.ToList().First();
                first.Detach();

                // The new root is moved back to start at zero: a first child starting at 10 is
                // shifted by -10, so it starts at 0.
                if (first.Item.Interval.Start.CompareTo(Length.Zero)!=0)
                    first.WithShift(- first.Item.Interval.Start);

                WithPhysicalSections(first);
            }
            else
            {
                if (removalValue.Children.Any())
                {
                    // The children are snapshotted because each move changes removalValue.Children
                    // during the loop.
                    var childrenNodes = removalValue.Children.ToList();
                    foreach (var childNode in childrenNodes)
                    {
                        // Each child goes before the previous sibling if one exists, else after
                        // the next sibling, else under the parent.
                        if (removalValue.PreviousSibling is not null)
                        {
                            childNode.MoveToPositionBefore(removalValue.PreviousSibling.Id);
                        }
                        else if (removalValue.NextSibling is not null)
                        {
                            childNode.MoveToPositionAfter(removalValue.NextSibling.Id);
                        }
                        else
                        {
                            childNode.MoveToParent(removalValue.Parent.Id);
                        }
                    }
                }

                removalValue.Detach();
            }

            NotifyPropertyChanged(nameof(WithoutSection));

            return this;
        }

        #region AppLogic Methods
        /// <summary>
        /// True when some node's interval overlaps and the two tubes' walls collide in both X and
        /// Y. One tube's outer size is at least the other's, while its inner size (outer minus
        /// twice the thickness) is below the other's outer size. Example: an existing 4×4 tube with
        /// a 0.25 wall has a 3.5 inner size. A new 3.75 tube gives 4 ≥ 3.75 and 3.5 &lt; 3.75, so
        /// it is occupied. A new 3.25 tube fails 3.5 &lt; 3.25, so it is not.
        /// </summary>
        public bool SpaceAlreadyOccupied(SectionNode newValue)
            => PhysicalSections.Any(x => x.Item.Interval.Overlaps(newValue.Item.Interval) && 
                                    (x.Item.Tube.DimensionX >= newValue.Item.Tube.DimensionX && x.Item.Tube.DimensionX - 2 * x.Item.Tube.Thickness < newValue.Item.Tube.DimensionX && x.Item.Tube.DimensionY >= newValue.Item.Tube.DimensionY && x.Item.Tube.DimensionY - 2 * x.Item.Tube.Thickness < newValue.Item.Tube.DimensionY ||
                                     x.Item.Tube.DimensionX <= newValue.Item.Tube.DimensionX && x.Item.Tube.DimensionX > newValue.Item.Tube.DimensionX - 2 * newValue.Item.Tube.Thickness && x.Item.Tube.DimensionY <= newValue.Item.Tube.DimensionY && x.Item.Tube.DimensionY > newValue.Item.Tube.DimensionY - 2 * newValue.Item.Tube.Thickness));

        /// <summary>
        /// Detaches and disposes the last node in PhysicalSections order. Last throws if the
        /// sequence is empty.
        /// </summary>
        internal virtual Sections WithShiftSectionsUp()
        {
            var section = PhysicalSections.Last();
            PhysicalSections.Last().Detach();
            section?.Dispose();

            NotifyPropertyChanged(nameof(WithShiftSectionsUp));

            return this;
        }

        internal virtual Sections WithShiftSectionsDown()
        {
            // A last node that is the root with zero length means the tree is one empty section.
            // It is replaced as head rather than given a child.
            if (PhysicalSections.Last().IsRoot && PhysicalSections.Last().Length.CompareTo(Length.Zero)==0)
            {
                WithHeadSection(new SectionNode(new Section()));
            }
            else
            {
                PhysicalSections.Last()
                                .AttachChild(new SectionNode(new Section()));
            }

            NotifyPropertyChanged(nameof(WithShiftSectionsDown));

            return this;
        }

        /// <summary>
        /// Finds the node by its item's Id (First throws if none) and puts a node holding a copy of
        /// section in its place, with the found node as its child. For the root, the whole old head
        /// tree goes under the new node, which becomes the root.
        /// </summary>
        internal virtual Sections WithInsertNewSection(Section section)
        {
            var foundSection = PhysicalSections.Where(s => s.Item.Id==section.Id).First();
            var newSection = new SectionNode(section.Copy());
            if (foundSection.IsRoot)
            {
                newSection.AttachChild(HeadNode);
                WithPhysicalSections(newSection);
            }
            else
            {
                foundSection.AttachAtPositionBefore(newSection);
                foundSection.Detach();
                newSection.AttachChild(foundSection);
            }

            NotifyPropertyChanged(nameof(WithInsertNewSection));

            return this;
        }

        /// <summary>
        /// Returns zero outside Support..ExposedLength. Otherwise it uses the first mechanical
        /// section that contains the point or ends exactly at it, falling back to the first
        /// section.
        /// </summary>
        internal virtual Length SagAtPoint(Length point)
        {
            Length sag = Length.FromInches(0);

            if (Support<=point && point<=ExposedLength)
            {
                sag = MechanicalSections.Where(s => s.Item.Interval.Contains(point) || s.Item.Interval.End.CompareTo(point)==0)
                                        .DefaultIfEmpty(MechanicalSections.First())
                                        .First()
                                        .DeflectionVertical(CalculationPrerequisites, Support, point);
            }

            return sag;
        }

        /// <summary>
        /// Works on a temporary copy, which is disposed at scope end along with its root
        /// subscription. The covering section is picked the same way as in SagAtPoint.
        /// </summary>
        internal virtual Length DisplacementAtPoint(Length point)
        {
            Length displacement = Length.FromInches(0);

            if (Support<=point && point<=ExposedLength)
            {
                using var temporarySections = new Sections(new SectionNode(MechanicalSections.First().Item.Copy()), CalculationPrerequisites)
                                                .Copy(this);

                var foundNode = temporarySections.MechanicalSections
                                                 .Where(s => s.Item.Interval.Contains(point) ||
                                                                    s.Item.Interval.End.CompareTo(point)==0)
                                                 .DefaultIfEmpty(temporarySections.MechanicalSections.First())
                                                 .First();

                // Example: an interval 0–10 split at 6 gives 0–6 and 6–10. The second part's
                // length 4 is above zero, so WithEnd is called with 6. A point at the interval's
                // end leaves a zero-length second part and no call.
                var splittedInterval = foundNode.Item.Interval.SplitAt(point);

                if (splittedInterval.Item2.Length > Length.Zero)
                    foundNode.Item.Interval.WithEnd(splittedInterval.Item2.Start);

                displacement = foundNode.TotalDeflectionHorizontal(CalculationPrerequisites, Support);
            }

            return displacement;
        }

        /// <summary>
        /// Replaces this head with a copy of the source head, then rebuilds the source's children
        /// under it.
        /// </summary>
        internal Sections Copy(Sections source)
        {
            CopyHeadSection(source.HeadNode);
            RecursivelyAddSections(source.HeadNode, HeadNode);
            return this;
        }

        internal void CopyHeadSection(SectionNode source)
        {
            var newSection = source.Copy();
            WithHeadSection(newSection);
        }

        /// <summary>
        /// Depth-first. Each copied child goes through WithSection and so WithChild, passing the
        /// overlap check and raising a notification per node.
        /// </summary>
        internal void RecursivelyAddSections(SectionNode source, SectionNode destination)
        {
            foreach (var childSection in source.Children)
            {
                var newSection = childSection.Copy();
                WithSection(destination, newSection);
                RecursivelyAddSections(childSection, newSection);
            }
        }
        #endregion

        #region SECTION-PARENTED METHODS
        /// <summary>
        /// Unhooks the old root, leaves newValue as the head's only child, and then removes the
        /// head with WithoutSection. That promotes newValue to root, starting at zero, through
        /// WithPhysicalSections.
        /// </summary>
        public virtual Sections WithHeadSection(SectionNode newValue)
        {
            var oldRoot = PhysicalSections?.Root;
            if (oldRoot is not null)
                oldRoot.PropertyChanged -= SectionNodePropertyChangedHandler;

            var headNode = HeadNode;
            headNode.Children.Any().Switch(() => headNode.Children.ToList()!.ForEach(c => c.Detach()));
            headNode.AttachChild(newValue);
            WithoutSection(headNode);

            var newRoot = PhysicalSections?.Root;
            if (newRoot is not null)
            {
                // WithoutSection has already added it through WithPhysicalSections.
                newRoot.PropertyChanged -= SectionNodePropertyChangedHandler;
                // Removing before adding keeps the handler from being attached twice to the same
                // root.
                newRoot.PropertyChanged += SectionNodePropertyChangedHandler;
            }

            return this;
        }

        /// <summary>
        /// The base call replaces the root, so the handler is moved across it.
        /// </summary>
        public override Sections WithPhysicalSections(SectionNode newValue)
        {
            var oldRoot = PhysicalSections?.Root;
            if (oldRoot is not null)
                oldRoot.PropertyChanged -= SectionNodePropertyChangedHandler;

            base.WithPhysicalSections(newValue);

            var newRoot = PhysicalSections?.Root;
            if (newRoot is not null)
                newRoot.PropertyChanged += SectionNodePropertyChangedHandler;

            return this;
        }

        internal virtual Sections WithSection(SectionNode existingNode, SectionNode newNode)
        {
            WithChild(existingNode, newNode);
            return this;
        }
        #endregion
        #endregion

        #region Overrides

        #region Equality and Comparison
        public override bool Equals(object? other)
            => other is Sections otherSections && Equals(otherSections);

        /// <summary>
        /// Equal only when head node, prerequisites and Support all match.
        /// </summary>
        public bool Equals(Sections? other)
            => other is not null && HeadNode.Equals(other.HeadNode) && CalculationPrerequisites.Equals(other.CalculationPrerequisites) && Support.CompareTo(other.Support)==0;
        #endregion
        /// <summary>
        /// Each part's hash is multiplied by 421 and the three results are XORed.
        /// </summary>
        public override int GetHashCode()
        => HeadNode.GetHashCode() * 421 ^ 
           CalculationPrerequisites.GetHashCode() * 421 ^ 
           Support.GetHashCode() * 421;
        #endregion

        #region Event Modifiers
        /// <summary>
        /// Any property change on the root, whatever its name in e, is reported as a
        /// PhysicalSections change.
        /// </summary>
        private void SectionNodePropertyChangedHandler(object? sender, PropertyChangedEventArgs e)
            => OnPropertyChanged(nameof(PhysicalSections));
        #endregion

        #region IDispose
        private bool disposed;
        /// <summary>
        /// The disposed flag removes the root handler at most once, while base.Dispose is still
        /// called on every call.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (!disposed)
            {
                if (disposing)
                {
                    if (PhysicalSections?.Root is not null)
                        PhysicalSections.Root.PropertyChanged -= SectionNodePropertyChangedHandler;
                }

                disposed = true;
            }

            base.Dispose(disposing);
        }
        #endregion
    }
}
