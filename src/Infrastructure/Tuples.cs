/*
 * Builds tuple types of nine to seventeen items as a chain: each type inherits the previous one
 * and adds one settable property, so a seventeen-item row also has Item1 to Item16. Only the ten-
 * and eleven-item forms take values in a constructor, and the others are filled through their
 * properties. None of them overrides Equals, so two rows holding the same items are still
 * different objects, unlike the eighteen-item tuple, which does not belong to this chain.
 */
namespace commerce.Infrastructure
{
	/// <summary>
	/// Report rows of nine to seventeen items; sqlite-net fills them by the ItemN column names and
	/// the report grids read them by the same names.
	/// </summary>
	public class Tuple<T1, T2, T3, T4, T5, T6, T7, T8, T9>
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
	}

	/// <summary>
	/// Adds Item10, so an instance can be passed wherever the nine-item type is expected.
	/// </summary>
	public class Tuple<T1, T2, T3, T4, T5, T6, T7, T8, T9, T10> : Tuple<T1, T2, T3, T4, T5, T6, T7, T8, T9>
	{
		/// <summary>
		/// The implicit parameterless constructors from the eleven-item type upward chain down to
		/// this one, so removing it would break every larger type.
		/// </summary>
		public Tuple() { }

		/// <summary>
		/// Sets the inherited Item1 to Item9 directly, because the nine-item type has no
		/// constructor that takes values.
		/// </summary>
		public Tuple(T1 item1, T2 item2, T3 item3, T4 item4, T5 item5, T6 item6, T7 item7, T8 item8, T9 item9, T10 item10)
		{
			Item1 = item1;
			Item2 = item2;
			Item3 = item3;
			Item4 = item4;
			Item5 = item5;
			Item6 = item6;
			Item7 = item7;
			Item8 = item8;
			Item9 = item9;
			Item10 = item10;
		}

		public T10 Item10 { get; set; }
	}

	public class Tuple<T1, T2, T3, T4, T5, T6, T7, T8, T9, T10, T11> : Tuple<T1, T2, T3, T4, T5, T6, T7, T8, T9, T10>
	{
		public Tuple() { }

		/// <summary>
		/// Passes the first ten values to the ten-item constructor, which runs before Item11 is
		/// set.
		/// </summary>
		public Tuple(T1 item1, T2 item2, T3 item3, T4 item4, T5 item5, T6 item6, T7 item7, T8 item8, T9 item9, T10 item10, T11 item11) : base(item1, item2, item3, item4, item5, item6, item7, item8, item9, item10) => Item11 = item11;

		public T11 Item11 { get; set; }
	}

	public class Tuple<T1, T2, T3, T4, T5, T6, T7, T8, T9, T10, T11, T12> : Tuple<T1, T2, T3, T4, T5, T6, T7, T8, T9, T10, T11>
	{
		/// <summary>
		/// From this type upward no constructor takes values. A new instance starts with every item
		/// at its default (null or zero), and each item is then set by name.
		/// </summary>
		public T12 Item12 { get; set; }
	}

	public class Tuple<T1, T2, T3, T4, T5, T6, T7, T8, T9, T10, T11, T12, T13> : Tuple<T1, T2, T3, T4, T5, T6, T7, T8, T9, T10, T11, T12>
	{
		public T13 Item13 { get; set; }
	}

	public class Tuple<T1, T2, T3, T4, T5, T6, T7, T8, T9, T10, T11, T12, T13, T14> : Tuple<T1, T2, T3, T4, T5, T6, T7, T8, T9, T10, T11, T12, T13>
	{
		public T14 Item14 { get; set; }
	}

	public class Tuple<T1, T2, T3, T4, T5, T6, T7, T8, T9, T10, T11, T12, T13, T14, T15> : Tuple<T1, T2, T3, T4, T5, T6, T7, T8, T9, T10, T11, T12, T13, T14>
	{
		public T15 Item15 { get; set; }
	}

	public class Tuple<T1, T2, T3, T4, T5, T6, T7, T8, T9, T10, T11, T12, T13, T14, T15, T16> : Tuple<T1, T2, T3, T4, T5, T6, T7, T8, T9, T10, T11, T12, T13, T14, T15>
	{
		public T16 Item16 { get; set; }
	}

	public class Tuple<T1, T2, T3, T4, T5, T6, T7, T8, T9, T10, T11, T12, T13, T14, T15, T16, T17> : Tuple<T1, T2, T3, T4, T5, T6, T7, T8, T9, T10, T11, T12, T13, T14, T15, T16>
	{
		public T17 Item17 { get; set; }
	}
}
