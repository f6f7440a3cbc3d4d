/*
 * Holds eighteen settable values and compares rows by content. Equals and == treat two rows as
 * equal when every item matches the other's item in the same position, and GetHashCode combines
 * the item hashes so that equal rows hash alike.
 */
using System.Linq;
using System.Reflection;

namespace commerce.Infrastructure
{
	/// <summary>
	/// Eighteen items (a product query row of the product view model); compares by content like
	/// the smaller tuples.
	/// </summary>
	[Obfuscation(Exclude=true)]
	public class Tuple<T1,T2,T3,T4,T5,T6,T7,T8,T9,T10,T11,T12,T13,T14,T15,T16,T17,T18>
	{
		public T1 Item1 { get; set; }
		public T2 Item2 { get; set; }
		public T3 Item3 { get; set; }
		public T4 Item4 { get; set; }
		public T5 Item5 { get; set; }
		public T6 Item6 { get; set; }
		public T7 Item7 { get; set; }
		public T8 Item8 { get; set; }
		public T9 Item9 { get; set; }
		public T10 Item10 { get; set; }
		public T11 Item11 { get; set; }
		public T12 Item12 { get; set; }
		public T13 Item13 { get; set; }
		public T14 Item14 { get; set; }
		public T15 Item15 { get; set; }
		public T16 Item16 { get; set; }
		public T17 Item17 { get; set; }
		public T18 Item18 { get; set; }

		/// <summary>
		/// Boxes the items into a new array on every read, in order from Item1 to Item18, and both
		/// Equals and GetHashCode depend on that order.
		/// </summary>
		private object[] Items => new object[] { Item1, Item2, Item3, Item4, Item5, Item6, Item7, Item8, Item9, Item10, Item11, Item12, Item13, Item14, Item15, Item16, Item17, Item18 };

		/// <summary>
		/// Only an instance with the same eighteen type arguments can match, and null never does.
		/// SequenceEqual then compares position by position with each item's own Equals, and two
		/// nulls count as equal.
		/// </summary>
		public override bool Equals(object obj) => obj is Tuple<T1,T2,T3,T4,T5,T6,T7,T8,T9,T10,T11,T12,T13,T14,T15,T16,T17,T18> t && Items.SequenceEqual(t.Items);

		/// <summary>
		/// The hash is the XOR of the item hashes, with null counting as 0. For int items 1 and 2
		/// the result is 3 whichever position holds which, and two equal items cancel to 0.
		/// </summary>
		public override int GetHashCode() => Items.Aggregate(0, (h, i) => h ^ (i != null ? i.GetHashCode() : 0));

		/// <summary>
		/// The casts to object keep the null check from calling this operator again. Two nulls are
		/// equal, and a null and a non-null are not.
		/// </summary>
		public static bool operator ==(Tuple<T1,T2,T3,T4,T5,T6,T7,T8,T9,T10,T11,T12,T13,T14,T15,T16,T17,T18> left, Tuple<T1,T2,T3,T4,T5,T6,T7,T8,T9,T10,T11,T12,T13,T14,T15,T16,T17,T18> right) => (object)left == null ? (object)right == null : left.Equals(right);

		public static bool operator !=(Tuple<T1,T2,T3,T4,T5,T6,T7,T8,T9,T10,T11,T12,T13,T14,T15,T16,T17,T18> left, Tuple<T1,T2,T3,T4,T5,T6,T7,T8,T9,T10,T11,T12,T13,T14,T15,T16,T17,T18> right) => !(left == right);
	}
}
