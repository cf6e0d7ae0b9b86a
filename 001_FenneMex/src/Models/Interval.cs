/*
 * Models a range of lengths between two endpoints, each bound either open or closed, with both
 * endpoints held in inches. The constructor puts the endpoints in ascending order. The With
 * methods change this instance in place and raise PropertyChanged, while Add, Shift, SplitAt,
 * Subtract and the rest hand back new intervals or, when nothing applies, this same instance.
 * Contains, Overlaps, CompareToPoint and CompareTo let the bound types settle cases where
 * endpoints coincide. Intersects and Join reuse Overlaps on open or closed copies.
 */
using System;
using System.ComponentModel;
using System.Linq;
using System.Runtime.CompilerServices;
using FenneMex.Enumerations;
using FenneMex.Extensions;
using UnitsNet;

namespace FenneMex.Models
{
	/// <summary>
	/// The Interval class is defined as an end-capped range of positive numbered values.
	/// </summary>
	public sealed class Interval : IComparable<Interval>, IEquatable<Interval>, INotifyPropertyChanged
	{

		#region ConstructionDestruction

		/// <summary>
		/// Builds the closed, zero-length interval [0, 0].
		/// </summary>
		public Interval()
		{
			Start = Length.FromInches(0);
			End = Length.FromInches(0);
			LowerBoundIntervalType = IntervalType.Closed;
			UpperBoundIntervalType = IntervalType.Closed;
		}

		/// <summary>
		/// Interval Constructor.
		/// </summary>
		/// <param name="start">The start position.</param>
		/// <param name="end">The end position.</param>
		public Interval(Length start, Length end, IntervalType lowerboundIntervalType = IntervalType.Closed, IntervalType upperboundIntervalType = IntervalType.Closed)
		{
			Length temp_start = start;
			Length temp_end = end;

			// Swaps reversed endpoints so Start does not exceed End here; for example (8 in, 3 in)
			// is stored as [3, 8]. The bound types are not swapped along with the endpoints.
			if (temp_start.CompareTo(temp_end) > 0) // If they sent us end first then start last then reverse the order.
			{
				temp_start = end;
				temp_end = start;
			}

			// Converts each endpoint to inches when it is given in another unit, so 1 ft is stored
			// as 12 in.
			Start = temp_start.Unit.Equals(UnitsNet.Units.LengthUnit.Inch) ? temp_start : Length.FromInches(temp_start.Inches);
			End = temp_end.Unit.Equals(UnitsNet.Units.LengthUnit.Inch) ? temp_end : Length.FromInches(temp_end.Inches);

			LowerBoundIntervalType = lowerboundIntervalType;
			UpperBoundIntervalType = upperboundIntervalType;
		}
		#endregion ConstructionDestruction

		#region Properties
		public event PropertyChangedEventHandler PropertyChanged;

		public Length Start
		{
			get { return start; }
			// Re-applies the inch conversion because the With methods reach this setter without
			// going through the constructor; the value is not checked against End.
			private set
			{
				start = value.Unit.Equals(UnitsNet.Units.LengthUnit.Inch) ? value : Length.FromInches(value.Inches);
				NotifyPropertyChanged("Start");
			}
		}
		private Length start;

		public Length End
		{
			get { return end; }
			private set
			{
				end = value.Unit.Equals(UnitsNet.Units.LengthUnit.Inch) ? value : Length.FromInches(value.Inches);
				NotifyPropertyChanged("End");
			}
		}
		private Length end;

		public IntervalType LowerBoundIntervalType
		{
			get
			{
				return lowerBoundIntervalType;
			}

			private set
			{
				lowerBoundIntervalType = value;
				NotifyPropertyChanged("LowerBoundIntervalType");
			}
		}

		private IntervalType lowerBoundIntervalType;

		public IntervalType UpperBoundIntervalType
		{
			get
			{
				return upperBoundIntervalType;
			}

			private set
			{
				upperBoundIntervalType = value;
				NotifyPropertyChanged("UpperBoundIntervalType");
			}
		}

		private IntervalType upperBoundIntervalType;

		/// <summary>
		/// Derived from the endpoints on each read rather than stored, so it follows any With
		/// change. Bound types play no part, so (2, 5) and [2, 5] both give 3 in.
		/// </summary>
		public Length Length
		{
			get
			{
				return End - Start;
			}
		}
		#endregion Properties

		#region Operators

		public static bool operator ==(Interval left, Interval right)
		{
			// The casts to object force a reference null check instead of re-entering this
			// operator.
			if ((object)left == null)
			{
				return (object)right == null;
			}

			return left.Equals(right);
		}

		public static bool operator !=(Interval left, Interval right)
		{
			return !(left == right);
		}

		/// <summary>
		/// Determines whether this interval contains the other interval.
		/// </summary>
		/// <param name="other"></param>
		/// <returns></returns>
		public bool Contains(Interval other)
		{
			// Tests whether every point of other lies within this interval. For example, [0, 5]
			// contains [2, 5) because the shared upper end is closed here, but [0, 5) does not
			// contain [2, 5], since its open end cannot hold the other's closed one.
			ArgumentNullException.ThrowIfNull(other);

			if (Start.GetType() != typeof(Length) || End.GetType() != typeof(Length))
				throw new ArgumentException("Type mismatch", "other");

			// Handle equality first to avoid Open/Closed bound logic failing in edge cases.
			if (Equals(other))
			{
				return true;
			}

			// When no endpoint is shared, position alone decides and bound types are ignored, so
			// [1, 9) contains (2, 8].
			bool startsAtOrBeforeOther = Start.CompareTo(other.Start) <= 0;
			bool endsAtOrAfterOther = End.CompareTo(other.End) >= 0;

			// Where an endpoint is shared, the bound types decide it. A closed bound here contains
			// the other's bound; an open one contains only an open one.
			if (Start.CompareTo(other.Start) == 0 || End.CompareTo(other.End) == 0)
			{
				// A bound whose position differs from the other's passes at once. At a shared
				// position it passes when it is closed here, or when both bounds are open.
				bool lowerBoundContainsOther = (Start.CompareTo(other.Start) != 0) || (LowerBoundIntervalType == IntervalType.Closed) || ((LowerBoundIntervalType == other.LowerBoundIntervalType) && (LowerBoundIntervalType == IntervalType.Open));
				bool upperBoundContainsOther = (End.CompareTo(other.End) != 0) || (UpperBoundIntervalType == IntervalType.Closed) || ((UpperBoundIntervalType == other.UpperBoundIntervalType) && (UpperBoundIntervalType == IntervalType.Open));

				return (startsAtOrBeforeOther && endsAtOrAfterOther && lowerBoundContainsOther && upperBoundContainsOther);
			}

			return (startsAtOrBeforeOther && endsAtOrAfterOther);
		}

		/// <summary>
		/// Determines whether the value lies within this interval, honouring open and closed bounds.
		/// </summary>
		/// <param name="val"></param>
		/// <returns></returns>
		public bool Contains(Length val)
		{
			// A closed bound admits the endpoint itself; for [2, 5) the value 2 is inside but 5 is
			// not.
			bool afterLowerBound = (LowerBoundIntervalType == IntervalType.Closed) ? (Start.CompareTo(val) <= 0) : Start.CompareTo(val) < 0;
			bool beforeUpperBound = (UpperBoundIntervalType == IntervalType.Closed) ? (End.CompareTo(val) >= 0) : End.CompareTo(val) > 0;

			return afterLowerBound && beforeUpperBound;
		}

		public bool Overlaps(Interval other)
		{
			ArgumentNullException.ThrowIfNull(other);

			if (Start.GetType() != typeof(Length) || End.GetType() != typeof(Length))
				throw new ArgumentException("Type mismatch", "other");

			// These use only this interval's bound types and decide the result only when no
			// endpoint meets the other's opposite one; for example, [0, 3] and [5, 8] fail on End
			// against other.Start.
			bool startNotAfterOtherEnd = (LowerBoundIntervalType == IntervalType.Closed) ? (Start.CompareTo(other.End) <= 0) : Start.CompareTo(other.End) < 0;
			bool endNotBeforeOtherStart = (UpperBoundIntervalType == IntervalType.Closed) ? (End.CompareTo(other.Start) >= 0) : End.CompareTo(other.Start) > 0;

			if (!(Start.CompareTo(other.End) == 0 || End.CompareTo(other.Start) == 0))
			{
				return (startNotAfterOtherEnd && endNotBeforeOtherStart);
			}

			// Where an endpoint meets the other's opposite endpoint, the intervals share that
			// point only if both bounds there are closed. So [0, 3] and [3, 6] overlap, but [0, 3)
			// and [3, 6] do not, and neither do (0, 3) and (3, 6).
			bool startMeetsWithMixedBounds = Start.CompareTo(other.End) == 0 && (LowerBoundIntervalType != other.UpperBoundIntervalType);
			bool startMeetsWithBothOpen = Start.CompareTo(other.End) == 0 && LowerBoundIntervalType.Equals(IntervalType.Open) && other.UpperBoundIntervalType.Equals(IntervalType.Open);
			bool endMeetsWithMixedBounds = End.CompareTo(other.Start) == 0 && (UpperBoundIntervalType != other.LowerBoundIntervalType);
			bool endMeetsWithBothOpen = End.CompareTo(other.Start) == 0 && UpperBoundIntervalType.Equals(IntervalType.Open) && other.LowerBoundIntervalType.Equals(IntervalType.Open);

			bool overlapsAtStart = ((startMeetsWithMixedBounds == false) && (startMeetsWithBothOpen == false));
			bool overlapsAtEnd = ((endMeetsWithMixedBounds == false) && (endMeetsWithBothOpen == false));

			// If both pairs of ends meet, the start-side result is the one returned.
			return (Start.CompareTo(other.End) == 0 ? (overlapsAtStart) : (overlapsAtEnd));
		}

		/// <summary>
		/// Determines whether this interval, taken as open, overlaps the specified other interval.
		/// </summary>
		/// <param name="otherInterval">The other interval.</param>
		/// <returns>
		///   <c>true</c> if the intervals intersect; otherwise, <c>false</c>.
		/// </returns>
		public bool Intersects(Interval otherInterval)
		{
			// Because the copy has open bounds, intervals whose endpoints merely touch never
			// count; [0, 3] and [3, 6] overlap but do not intersect.
			return this.CopyAsOpenInterval().Overlaps(otherInterval);
		}

		public bool Touches(Interval otherInterval)
		{
			// Bound types are ignored, and a zero-length interval on either side never touches. So
			// [0, 3) and [3, 6] touch, but [3, 3] and [3, 6] do not.
			if (this.Length > Length.Zero && otherInterval.Length > Length.Zero)
			{
				return (this.End.CompareTo(otherInterval.Start) == 0 || this.Start.CompareTo(otherInterval.End) == 0);
			}

			return false;
		}

		public int CompareToPoint(Length val)
		{
			// Returns -1 when the whole interval lies above val, 1 when it lies below, and 0 when
			// val is inside. For [2, 5), val 1 gives -1, val 2 gives 0, and val 5 gives 1 because
			// the upper bound is open.
			var less_than_part = (this.Start.CompareTo(val) >= 0 && this.LowerBoundIntervalType == IntervalType.Open) ||
													 (this.Start.CompareTo(val) > 0 && this.LowerBoundIntervalType == IntervalType.Closed);
			if (less_than_part)
				return -1;

			var greater_than_part = (this.End.CompareTo(val) <= 0 && this.UpperBoundIntervalType == IntervalType.Open) ||
															(this.End.CompareTo(val) < 0 && this.UpperBoundIntervalType == IntervalType.Closed);
			if (greater_than_part)
				return 1;

			return 0;
		}

		public int CompareTo(Interval other)
		{
			// Orders by Start, then by End. At equal Starts a closed lower bound sorts before an
			// open one; at equal Ends an open upper bound sorts before a closed one. So [2, 5) <
			// [2, 5] < (2, 5].
			ArgumentNullException.ThrowIfNull(other);

			// If both intervals have the same lower and upper bound types, then we can simply compare the start and end points.
			if (this.LowerBoundIntervalType == other.LowerBoundIntervalType && this.UpperBoundIntervalType == other.UpperBoundIntervalType)
			{
				if (Start.CompareTo(other.Start) == -1)
				{
					return -1;
				}
				else if (Start.CompareTo(other.Start) == 1)
				{
					return 1;
				}
				else
				{
					return End.CompareTo(other.End);
				}
			}
			else if (this.LowerBoundIntervalType != other.LowerBoundIntervalType && this.UpperBoundIntervalType == other.UpperBoundIntervalType)
			{
				// When the lower types differ, equal Starts are settled by the lower bound alone,
				// before End is looked at; so [2, 9] sorts before (2, 4].
				if (this.LowerBoundIntervalType == IntervalType.Open && other.LowerBoundIntervalType == IntervalType.Closed && Start.CompareTo(other.Start) == 0)
				{
					return 1;
				}
				else if (this.LowerBoundIntervalType == IntervalType.Closed && other.LowerBoundIntervalType == IntervalType.Open && Start.CompareTo(other.Start) == 0)
				{
					return -1;
				}
				else if (Start.CompareTo(other.Start) == -1)
				{
					return -1;
				}
				else if (Start.CompareTo(other.Start) == 1)
				{
					return 1;
				}
				else
				{
					return End.CompareTo(other.End);
				}
			}
			else if (this.LowerBoundIntervalType == other.LowerBoundIntervalType && this.UpperBoundIntervalType != other.UpperBoundIntervalType)
			{
				if (Start.CompareTo(other.Start) == -1)
				{
					return -1;
				}
				else if (Start.CompareTo(other.Start) == 1)
				{
					return 1;
				}
				else
				{
					// The upper bound type settles only equal Ends; otherwise End order holds, so
					// [2, 4] sorts before [2, 6).
					if (this.UpperBoundIntervalType == IntervalType.Open && other.UpperBoundIntervalType == IntervalType.Closed && End.CompareTo(other.End) == 0)
					{
						return -1;
					}
					else if (this.UpperBoundIntervalType == IntervalType.Closed && other.UpperBoundIntervalType == IntervalType.Open && End.CompareTo(other.End) == 0)
					{
						return 1;
					}
					else
					{
						return End.CompareTo(other.End);
					}
				}
			}
			else if (this.LowerBoundIntervalType != other.LowerBoundIntervalType && this.UpperBoundIntervalType != other.UpperBoundIntervalType)
			{
				if (this.LowerBoundIntervalType == IntervalType.Open && other.LowerBoundIntervalType == IntervalType.Closed && Start.CompareTo(other.Start) == 0)
				{
					return 1;
				}
				else if (this.LowerBoundIntervalType == IntervalType.Closed && other.LowerBoundIntervalType == IntervalType.Open && Start.CompareTo(other.Start) == 0)
				{
					return -1;
				}
				else if (Start.CompareTo(other.Start) == -1)
				{
					return -1;
				}
				else if (Start.CompareTo(other.Start) == 1)
				{
					return 1;
				}
				else
				{
					if (this.UpperBoundIntervalType == IntervalType.Open && other.UpperBoundIntervalType == IntervalType.Closed && End.CompareTo(other.End) == 0)
					{
						return -1;
					}
					else if (this.UpperBoundIntervalType == IntervalType.Closed && other.UpperBoundIntervalType == IntervalType.Open && End.CompareTo(other.End) == 0)
					{
						return 1;
					}
					else
					{
						return this.End.CompareTo(other.End);
					}
				}
			}

			return 0;
		}

		#endregion Operators

		#region PublicMethods

		public override string ToString()
		{
			// Closed bounds print as square brackets and open ones as parentheses, so a closed
			// start with an open end reads like [a, b).
			return (this.LowerBoundIntervalType.Equals(IntervalType.Open) ? $"(" : $"[") + $"{Start.ToOutputString(3)}, {End.ToOutputString(3)}" + (this.UpperBoundIntervalType.Equals(IntervalType.Open) ? $")" : $"]");
		}

		/// <summary>
		/// Mutates this instance and returns it for chaining. Unlike the constructor, this does not
		/// reorder the new value against End.
		/// </summary>
		public Interval WithStart(Length newValue)
		{
			Start = newValue;
			return this;
		}

		public Interval WithEnd(Length newValue)
		{
			End = newValue;
			return this;
		}

		/// <summary>
		/// Mutates this instance in place. CopyAsClosedInterval and CopyAsOpenInterval call these
		/// on a fresh copy, so the source keeps its own bounds.
		/// </summary>
		public Interval WithLowerBoundIntervalType(IntervalType newValue)
		{
			LowerBoundIntervalType = newValue;
			return this;
		}

		public Interval WithUpperBoundIntervalType(IntervalType newValue)
		{
			UpperBoundIntervalType = newValue;
			return this;
		}

		public Interval Add(Interval other)
		{
			ArgumentNullException.ThrowIfNull(other);

			// Input that does not overlap gets back this same instance, not a copy.
			if (!Overlaps(other))
			{
				return this;
			}

			// The result runs from this Start to other.End, with this lower bound type and other's
			// upper one; for example, [0, 4] added to (3, 6) gives [0, 6). The constructor
			// reorders the ends if other.End lies below Start.
			return new Interval(Start, other.End, LowerBoundIntervalType, other.UpperBoundIntervalType);
		}

		public Interval Add(Length amount)
		{
			// Moves only End, so [2, 5] plus 2 in gives [2, 7]. An End at or below zero is taken
			// as an absolute value from 0, so plus -7 in gives [0, 2]. An End between 0 and Start
			// is swapped by the constructor, so plus -4 in gives [1, 2].
			Length temp_end = End + amount;
			if (temp_end <= Length.Zero)
			{
				temp_end = Length.FromInches(Math.Abs(temp_end.Inches));
				return new Interval(Length.FromInches(0), temp_end, LowerBoundIntervalType, UpperBoundIntervalType);
			}

			return new Interval(Start, temp_end, LowerBoundIntervalType, UpperBoundIntervalType);
		}

		public Interval Join(Interval other)
		{
			ArgumentNullException.ThrowIfNull(other);

			// Both sides are tested as closed copies, so intervals that only share an endpoint can
			// be joined whatever their bounds.
			if (!(CopyAsClosedInterval().Overlaps(other.CopyAsClosedInterval())))
			{
				throw new InvalidOperationException("The intervals must be touching");
			}

			// Spans the smallest start to the largest end and keeps this instance's bound types;
			// for example, [0, 3) joined with (3, 6] gives [0, 6).
			Length start = Length.FromInches(Math.Min(Start.Inches, other.Start.Inches));
			Length end = Length.FromInches(Math.Max(End.Inches, other.End.Inches));
			return new Interval(start, end, LowerBoundIntervalType, UpperBoundIntervalType);
		}

		public Interval Subtract(Interval other)
		{
			ArgumentNullException.ThrowIfNull(other);

			// max_start and min_end are the ends of the part the two intervals share.
			Length max_start = Start > other.Start ? Start : other.Start;
			Length min_end = End > other.End ? other.End : End;

			if (!Overlaps(other))
			{
				return this;
			}

			// When this starts at or after other, the shared front is cut off: [4, 10] minus [0,
			// 6] gives [6, 10]. When this ends at or before other, the back is cut: [0, 10] minus
			// [6, 12] gives [0, 6]. Either way the upper bound type comes from other. If other
			// lies strictly inside, this is returned unchanged.
			if (Start.CompareTo(max_start) == 0)
			{
				return new Interval(min_end, End, LowerBoundIntervalType, other.UpperBoundIntervalType);
			}
			else if (End.CompareTo(min_end) == 0)
			{
				return new Interval(Start, max_start, LowerBoundIntervalType, other.UpperBoundIntervalType);
			}

			return this;
		}

		public Interval Subtract(Length amount)
		{
			// The sign of amount is dropped, so 3 in and -3 in both shorten End by 3 in through
			// Add.
			return Add(-Length.FromInches(Math.Abs(amount.Inches)));
		}

		public Tuple<Interval, Interval> SplitAt(Length location)
		{
			// A point outside the interval gives a zero-length interval at the nearer end, paired
			// with this same instance. For [2, 5], 1 in gives ([2, 2], this) and 7 in gives (this,
			// [5, 5]). An excluded open endpoint takes the same path.
			if (!Contains(location))
			{
				if (location < Start)
				{
					return new Tuple<Interval, Interval>(new Interval(Start, Start, LowerBoundIntervalType, UpperBoundIntervalType), this);
				}
				else
				{
					return new Tuple<Interval, Interval>(this, new Interval(End, End, LowerBoundIntervalType, UpperBoundIntervalType));
				}
			}

			// Both halves share location and copy both bound types from this interval, so [0, 10]
			// split at 4 in gives [0, 4] and [4, 10].
			Interval left = new Interval(Start, location, LowerBoundIntervalType, UpperBoundIntervalType);
			Interval right = new Interval(location, End, LowerBoundIntervalType, UpperBoundIntervalType);

			return new Tuple<Interval, Interval>(left, right);
		}

		public Interval Shift(Length amount)
		{
			// Each endpoint is clamped at zero on its own: [1, 3] shifted by -2 in gives [0, 1],
			// and by -5 in gives [0, 0].
			Length temp_start = ((Start + amount) > Length.Zero) ? (Start + amount) : Length.FromInches(0);
			Length temp_end = ((End + amount) > Length.Zero) ? (End + amount) : Length.FromInches(0);
			return new Interval(temp_start, temp_end, LowerBoundIntervalType, UpperBoundIntervalType);
		}

		public Interval Invert(Length amount)
		{
			// Mirrors the interval about amount. For [2, 5] with 10 in, the differences -8 and -5
			// are negated to 8 and 5, which the constructor orders as [5, 8]. Bound types stay
			// where they were, and a zero difference becomes Length.Zero instead of being negated.
			Length temp_start = Start - amount;
			Length temp_end = End - amount;

			return new Interval(temp_start.CompareTo(Length.Zero) == 0 ? Length.Zero : -temp_start, temp_end.CompareTo(Length.Zero) == 0 ? Length.Zero : -temp_end, LowerBoundIntervalType, UpperBoundIntervalType);
		}

		public Interval Copy()
		{
			// Builds a new instance, so subscribers to this one's PropertyChanged are not carried
			// over.
			return new Interval(Start, End, LowerBoundIntervalType, UpperBoundIntervalType);
		}

		public Interval CopyAsClosedInterval()
		{
			return (Copy().WithLowerBoundIntervalType(IntervalType.Closed).WithUpperBoundIntervalType(IntervalType.Closed));
		}

		public Interval CopyAsOpenInterval()
		{
			return (Copy().WithLowerBoundIntervalType(IntervalType.Open).WithUpperBoundIntervalType(IntervalType.Open));
		}

		public Tuple<Interval, Interval> OriginAt(Length location)
		{
			// A point inside yields two intervals from 0: one as long as the distance from Start
			// to location, one as long as the distance from location to End. For [2, 10] at 5 in
			// this gives ([0, 3], [0, 5]).
			if (Contains(location))
			{
				Length right_length = Length.FromInches(Math.Abs(location.Inches - Start.Inches));
				Length left_length = Length.FromInches(Math.Abs(End.Inches - location.Inches));

				Interval original_interval = new Interval(Length.FromInches(0), right_length, LowerBoundIntervalType, UpperBoundIntervalType);
				Interval new_interval = new Interval(Length.FromInches(0), left_length, LowerBoundIntervalType, UpperBoundIntervalType);

				return new Tuple<Interval, Interval>(original_interval, new_interval);
			}
			else
			{
				if (location < Start)
				{
					// A point below Start re-bases this interval so that location becomes zero;
					// [4, 10] at 1 in gives ([0, 0], [1, 7]).
					Length amount = Start - location;
					return new Tuple<Interval, Interval>(new Interval(Length.FromInches(0), Length.FromInches(0), LowerBoundIntervalType, UpperBoundIntervalType), Shift(-amount));
				}
				else
				{
					// The whole interval lies before location: a new [0, Length], this instance unchanged.
					return new Tuple<Interval, Interval>(new Interval(Length.FromInches(0), Length, LowerBoundIntervalType, UpperBoundIntervalType), new Interval(Length.FromInches(0), Length.FromInches(0), LowerBoundIntervalType, UpperBoundIntervalType));
				}
			}
		}


		public Tuple<Interval, Interval> Transfer(Interval other, Length amount)
		{
			ArgumentNullException.ThrowIfNull(other);

			// Throws when amount exceeds this interval's Length. Otherwise it shortens this End
			// and lengthens other's End by amount, returning both as new intervals; [0, 10] and
			// [0, 2] with 4 in give [0, 6] and [0, 6].
			if (amount > Length)
			{
				throw new InvalidOperationException("Transfer amount is greater than the length of the source");
			}

			return new Tuple<Interval, Interval>(Subtract(amount), other.Add(amount));
		}

		public Length Overlap(Interval other)
		{
			ArgumentNullException.ThrowIfNull(other);

			// Returns the shared length, using Overlaps to decide whether there is any; [0, 6] and
			// [4, 10] share 2 in.
			if (!Overlaps(other))
			{
				return Length.FromInches(0);
			}

			// CompareTo picks which interval comes first. The first one's End minus the second's
			// Start is capped at the second's Length, so [0, 10] with [2, 4] gives 2 in, not 8 in.
			// Equal ordering returns this Length.
			int compareResult = this.CompareTo(other);

			if (compareResult == 0)
			{
				return Length;
			}
			else if (compareResult == -1)
			{
				return (End - other.Start > other.Length) ? other.Length : End - other.Start;
			}
			else
			{
				return (other.End - Start > Length) ? Length : other.End - Start;
			}
		}

		public override bool Equals(object other)
		{
			// Null or a non-Interval gives false; otherwise the typed Equals decides.
			var item = other as Interval;
			return (item != null) && Equals(item);
		}

		public bool Equals(Interval other)
		{
			if (other is Interval)
			{
				// Endpoints compare by value and both bound types must match, so [2, 5) and [2, 5]
				// are not equal.
				return this.Start.CompareTo(other.Start) == 0 && this.End.CompareTo(other.End) == 0 && LowerBoundIntervalType.Equals(other.LowerBoundIntervalType) && UpperBoundIntervalType.Equals(other.UpperBoundIntervalType);
			}
			return false;
		}

		public override int GetHashCode()
		{
			// Each part is scaled by 421 and XORed, and unchecked lets the products wrap.
			// Endpoints are stored in inches, so equal intervals hash alike.
			unchecked
			{
				int hashCode = Start.GetHashCode() * 421;

				hashCode ^= End.GetHashCode() * 421;
				hashCode ^= LowerBoundIntervalType.GetHashCode() * 421;
				hashCode ^= UpperBoundIntervalType.GetHashCode() * 421;

				return hashCode;
			}
		}

		#endregion PublicMethods

		#region PrivateMethods

		private void NotifyPropertyChanged([CallerMemberName] string propertyName = "")
		{
			// The event is raised only when it has subscribers. Callers pass property names
			// explicitly rather than relying on CallerMemberName.
			if (PropertyChanged != null)
			{
				PropertyChanged.Invoke(this, new PropertyChangedEventArgs(propertyName));
			}
		}

		#endregion PrivateMethods
	}
}
