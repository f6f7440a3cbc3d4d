/*
 * Provides tuples of one to eight items and one of nineteen items, as classes whose items compare
 * by content rather than by reference. Each class keeps its items in public read-write properties,
 * filled by a constructor or left at their defaults. Equals requires a tuple of the same type
 * arguments and compares items position by position through object.Equals. GetHashCode XORs the
 * item hashes, with null counted as 0; == handles null operands before calling Equals, and !=
 * negates ==.
 */
using System;
using System.Reflection;

namespace commerce.Infrastructure
{
	/// <summary>
	/// Wraps one value so it compares by content. A Tuple&lt;int&gt; and a Tuple&lt;object&gt;
	/// holding the same number are never equal, because the type test in Equals needs the same type
	/// argument.
	/// </summary>
	[Obfuscation(Exclude=true)]
	public class Tuple<T1>
	{
		/// <summary>
		/// Item1 stays at default(T1), which is null for a reference type and 0 for an int; either
		/// way the hash is 0, and two such tuples of one type are equal.
		/// </summary>
		public Tuple()
		{
		}

		public Tuple(T1 Item1)
		{
			this.Item1 = Item1;
		}

		/// <summary>
		/// Can be set after construction. Changing it while the tuple is a dictionary key or set
		/// member changes its hash, and lookups then miss the entry.
		/// </summary>
		public T1 Item1 { get; set; }

		/// <summary>
		/// Determines whether the specified <see cref="object"/> is equal to the current <see cref="commerce.Infrastructure.Tuple+Tuple+Tuple+Tuple+Tuple+Tuple+Tuple+Tuple+Tuple+Tuple"/>.
		/// </summary>
		/// <returns><c>true</c> if the specified <see cref="object"/> is equal to the current
		/// <see cref="commerce.Infrastructure.Tuple+Tuple+Tuple+Tuple+Tuple+Tuple+Tuple+Tuple+Tuple+Tuple"/>; otherwise, <c>false</c>.</returns>
		/// <param name="obj">The <see cref="object"/> to compare with the current <see cref="commerce.Infrastructure.Tuple+Tuple+Tuple+Tuple+Tuple+Tuple+Tuple+Tuple+Tuple+Tuple"/>.</param>
		public override bool Equals(object obj)
		{
			// A null obj fails this type test and gives false.
			if (obj is Tuple<T1>)
			{
				var t = (Tuple<T1>)obj;
				// object.Equals gives true when both items are null and false when only one is;
				// otherwise it calls Item1.Equals. For example, two Tuple<string> holding separate
				// "ab" strings are equal.
				return object.Equals(Item1, t.Item1);
			}
			return false;
		}

		/// <summary>
		/// Serves as a hash function for a <see cref="commerce.Infrastructure.Tuple+Tuple+Tuple+Tuple+Tuple+Tuple+Tuple+Tuple+Tuple+Tuple"/> object.
		/// </summary>
		/// <returns>A hash code for this instance that is suitable for use in hashing algorithms and data structures such as a hash table.</returns>
		public override int GetHashCode()
		{
			// Null maps to 0 so that two null items, which Equals treats as equal, also hash
			// alike. For a value-type T1 this test is false, and an int 42 hashes to 42.
			if (Item1 == null)
			{
				return 0;
			}
			return Item1.GetHashCode();
		}

		public static bool operator ==(Tuple<T1> left, Tuple<T1> right)
		{
			// The casts make this a reference test against null; comparing the tuples directly
			// would call this operator again and recurse without end.
			if ((object)left == null)
			{
				if ((object)right == null)
				{
					return true;
				}
				return false;
			}
			// left is non-null here; a null right fails the type test in Equals and gives false.
			return left.Equals(right);
		}

		public static bool operator !=(Tuple<T1> left, Tuple<T1> right)
		{
			// Defined through == so the two operators agree in every case, nulls included.
			return !(left == right);
		}
	}

	/// <summary>
	/// Pairs two items in order, so (1, 2) and (2, 1) are different tuples under Equals.
	/// </summary>
	[Obfuscation(Exclude=true)]
	public class Tuple<T1,T2>
	{
		/// <summary>
		/// Both items start at their defaults and can be filled through the setters afterwards.
		/// </summary>
		public Tuple()
		{
		}

		public Tuple(T1 Item1, T2 Item2)
		{
			this.Item1 = Item1;
			this.Item2 = Item2;
		}

		public T1 Item1 { get; set; }
		public T2 Item2 { get; set; }

		public override bool Equals(object obj)
		{
			// The type arguments must match: a Tuple<int,string> never equals a
			// Tuple<long,string>, whatever the values.
			if (obj is Tuple<T1,T2>)
			{
				var t = (Tuple<T1, T2>)obj;
				// The && chain stops at the first position that differs, so Item2 is compared only
				// when Item1 already matched.
				return object.Equals(Item1, t.Item1) &&
					object.Equals(Item2, t.Item2);
			}
			return false;
		}

		public override int GetHashCode()
		{
			// For int items, (3, 5) hashes to 3 ^ 5 = 6 and (5, 3) also to 6, so swapped pairs
			// share a hash and only Equals tells them apart. (7, 7) gives 7 ^ 7 = 0, the hash of a
			// pair of nulls.
			return (Item1 != null ? Item1.GetHashCode() : 0) ^
				(Item2 != null ? Item2.GetHashCode() : 0);
		}

		public static bool operator ==(Tuple<T1,T2> left, Tuple<T1,T2> right)
		{
			// Two null references are equal; a null left and a non-null right are not.
			if ((object)left == null)
			{
				if ((object)right == null)
				{
					return true;
				}
				return false;
			}
			return left.Equals(right);
		}

		public static bool operator !=(Tuple<T1,T2> left, Tuple<T1,T2> right)
		{
			return !(left == right);
		}
	}
	/// <summary>
	/// Holds three items and works like the smaller tuples, with one more term in Equals and in the
	/// hash.
	/// </summary>
	[Obfuscation(Exclude=true)]
	public class Tuple<T1,T2,T3>
	{
		public Tuple()
		{
		}

		/// <summary>
		/// Arguments are stored in the order given; that order decides which positions Equals
		/// compares against each other.
		/// </summary>
		public Tuple(T1 Item1, T2 Item2, T3 Item3)
		{
			this.Item1 = Item1;
			this.Item2 = Item2;
			this.Item3 = Item3;
		}

		public T1 Item1 { get; set; }
		public T2 Item2 { get; set; }
		public T3 Item3 { get; set; }

		public override bool Equals(object obj)
		{
			if (obj is Tuple<T1,T2,T3>)
			{
				var t = (Tuple<T1, T2, T3>)obj;
				// All three positions must match; one differing item makes the tuples unequal,
				// whatever the other two hold.
				return object.Equals(Item1, t.Item1) &&
					object.Equals(Item2, t.Item2) &&
					object.Equals(Item3, t.Item3);
			}
			return false;
		}

		public override int GetHashCode()
		{
			// For int items (1, 2, 3): 1 ^ 2 = 3, then 3 ^ 3 = 0. So the hash is 0, the same as
			// for (0, 0, 0), and Equals separates the two.
			return (Item1 != null ? Item1.GetHashCode() : 0) ^
				(Item2 != null ? Item2.GetHashCode() : 0) ^
				(Item3 != null ? Item3.GetHashCode() : 0);
		}

		public static bool operator ==(Tuple<T1,T2,T3> left, Tuple<T1,T2,T3> right)
		{
			// The null checks go through object to avoid calling this operator again.
			if ((object)left == null)
			{
				if ((object)right == null)
				{
					return true;
				}
				return false;
			}
			return left.Equals(right);
		}

		public static bool operator !=(Tuple<T1,T2,T3> left, Tuple<T1,T2,T3> right)
		{
			return !(left == right);
		}
	}
	/// <summary>
	/// Holds four items compared position by position.
	/// </summary>
	[Obfuscation(Exclude=true)]
	public class Tuple<T1,T2,T3,T4>
	{
		public Tuple()
		{
		}

		/// <summary>
		/// Nothing is checked or copied here; each item keeps whatever value or reference the
		/// caller passed.
		/// </summary>
		public Tuple(T1 Item1, T2 Item2, T3 Item3, T4 Item4)
		{
			this.Item1 = Item1;
			this.Item2 = Item2;
			this.Item3 = Item3;
			this.Item4 = Item4;
		}

		public T1 Item1 { get; set; }
		public T2 Item2 { get; set; }
		public T3 Item3 { get; set; }
		public T4 Item4 { get; set; }

		public override bool Equals(object obj)
		{
			if (obj is Tuple<T1,T2,T3,T4>)
			{
				var t = (Tuple<T1, T2, T3, T4>)obj;
				// Each position uses its own type's equality. A reference type that does not
				// override Equals matches only the same instance, while strings and boxed numbers
				// match by value.
				return object.Equals(Item1, t.Item1) &&
					object.Equals(Item2, t.Item2) &&
					object.Equals(Item3, t.Item3) &&
					object.Equals(Item4, t.Item4);
			}
			return false;
		}

		public override int GetHashCode()
		{
			// Any item hash that occurs an even number of times cancels out. For int items (1, 1,
			// 2, 2): 1 ^ 1 = 0 and 2 ^ 2 = 0, so the hash is 0.
			return (Item1 != null ? Item1.GetHashCode() : 0) ^
				(Item2 != null ? Item2.GetHashCode() : 0) ^
				(Item3 != null ? Item3.GetHashCode() : 0) ^
				(Item4 != null ? Item4.GetHashCode() : 0);
		}

		public static bool operator ==(Tuple<T1,T2,T3,T4> left, Tuple<T1,T2,T3,T4> right)
		{
			if ((object)left == null)
			{
				if ((object)right == null)
				{
					return true;
				}
				return false;
			}
			// Reached only with a non-null left; the result then rests on Equals.
			return left.Equals(right);
		}

		public static bool operator !=(Tuple<T1,T2,T3,T4> left, Tuple<T1,T2,T3,T4> right)
		{
			return !(left == right);
		}
	}
	/// <summary>
	/// Holds five items compared position by position.
	/// </summary>
	[Obfuscation(Exclude=true)]
	public class Tuple<T1,T2,T3,T4,T5>
	{
		public Tuple()
		{
		}

		/// <summary>
		/// Each parameter goes to the property of the same position.
		/// </summary>
		public Tuple(T1 Item1, T2 Item2, T3 Item3, T4 Item4, T5 Item5)
		{
			this.Item1 = Item1;
			this.Item2 = Item2;
			this.Item3 = Item3;
			this.Item4 = Item4;
			this.Item5 = Item5;
		}

		public T1 Item1 { get; set; }
		public T2 Item2 { get; set; }
		public T3 Item3 { get; set; }
		public T4 Item4 { get; set; }
		public T5 Item5 { get; set; }

		public override bool Equals(object obj)
		{
			if (obj is Tuple<T1,T2,T3,T4,T5>)
			{
				var t = (Tuple<T1, T2, T3, T4, T5>)obj;
				// An item that is null on one side and non-null on the other fails its
				// object.Equals check.
				return object.Equals(Item1, t.Item1) &&
					object.Equals(Item2, t.Item2) &&
					object.Equals(Item3, t.Item3) &&
					object.Equals(Item4, t.Item4) &&
					object.Equals(Item5, t.Item5);
			}
			return false;
		}

		public override int GetHashCode()
		{
			// Null items add 0 to the XOR, so with string items, (null, null, null, null, "x")
			// hashes the same as "x" alone.
			return (Item1 != null ? Item1.GetHashCode() : 0) ^
				(Item2 != null ? Item2.GetHashCode() : 0) ^
				(Item3 != null ? Item3.GetHashCode() : 0) ^
				(Item4 != null ? Item4.GetHashCode() : 0) ^
				(Item5 != null ? Item5.GetHashCode() : 0);
		}

		public static bool operator ==(Tuple<T1,T2,T3,T4,T5> left, Tuple<T1,T2,T3,T4,T5> right)
		{
			if ((object)left == null)
			{
				if ((object)right == null)
				{
					return true;
				}
				return false;
			}
			// left is non-null here, so Equals runs its type and item checks against right.
			return left.Equals(right);
		}

		public static bool operator !=(Tuple<T1,T2,T3,T4,T5> left, Tuple<T1,T2,T3,T4,T5> right)
		{
			return !(left == right);
		}
	}
	/// <summary>
	/// Holds six items compared position by position.
	/// </summary>
	[Obfuscation(Exclude=true)]
	public class Tuple<T1,T2,T3,T4,T5,T6>
	{
		public Tuple()
		{
		}

		/// <summary>
		/// Fills all six items; the parameterless constructor is the other way to create one, with
		/// every item at its default.
		/// </summary>
		public Tuple(T1 Item1, T2 Item2, T3 Item3, T4 Item4, T5 Item5, T6 Item6)
		{
			this.Item1 = Item1;
			this.Item2 = Item2;
			this.Item3 = Item3;
			this.Item4 = Item4;
			this.Item5 = Item5;
			this.Item6 = Item6;
		}

		public T1 Item1 { get; set; }
		public T2 Item2 { get; set; }
		public T3 Item3 { get; set; }
		public T4 Item4 { get; set; }
		public T5 Item5 { get; set; }
		public T6 Item6 { get; set; }

		public override bool Equals(object obj)
		{
			if (obj is Tuple<T1,T2,T3,T4,T5,T6>)
			{
				var t = (Tuple<T1, T2, T3, T4, T5, T6>)obj;
				// The comparison runs from Item1 to Item6 and stops at the first mismatch.
				return object.Equals(Item1, t.Item1) &&
					object.Equals(Item2, t.Item2) &&
					object.Equals(Item3, t.Item3) &&
					object.Equals(Item4, t.Item4) &&
					object.Equals(Item5, t.Item5) &&
					object.Equals(Item6, t.Item6);
			}
			return false;
		}

		public override int GetHashCode()
		{
			// The hash depends only on the item values: two tuples whose items are equal and hash
			// alike get the same result, as the type's equality needs.
			return (Item1 != null ? Item1.GetHashCode() : 0) ^
				(Item2 != null ? Item2.GetHashCode() : 0) ^
				(Item3 != null ? Item3.GetHashCode() : 0) ^
				(Item4 != null ? Item4.GetHashCode() : 0) ^
				(Item5 != null ? Item5.GetHashCode() : 0) ^
				(Item6 != null ? Item6.GetHashCode() : 0);
		}

		public static bool operator ==(Tuple<T1,T2,T3,T4,T5,T6> left, Tuple<T1,T2,T3,T4,T5,T6> right)
		{
			if ((object)left == null)
			{
				if ((object)right == null)
				{
					return true;
				}
				return false;
			}
			// Two tuples are equal here when Equals finds all six positions matching.
			return left.Equals(right);
		}

		public static bool operator !=(Tuple<T1,T2,T3,T4,T5,T6> left, Tuple<T1,T2,T3,T4,T5,T6> right)
		{
			return !(left == right);
		}
	}
	/// <summary>
	/// Holds seven items compared position by position.
	/// </summary>
	[Obfuscation(Exclude=true)]
	public class Tuple<T1,T2,T3,T4,T5,T6,T7>
	{
		public Tuple()
		{
		}

		/// <summary>
		/// Every item is set here; none is validated.
		/// </summary>
		public Tuple(T1 Item1, T2 Item2, T3 Item3, T4 Item4, T5 Item5, T6 Item6, T7 Item7)
		{
			this.Item1 = Item1;
			this.Item2 = Item2;
			this.Item3 = Item3;
			this.Item4 = Item4;
			this.Item5 = Item5;
			this.Item6 = Item6;
			this.Item7 = Item7;
		}

		public T1 Item1 { get; set; }
		public T2 Item2 { get; set; }
		public T3 Item3 { get; set; }
		public T4 Item4 { get; set; }
		public T5 Item5 { get; set; }
		public T6 Item6 { get; set; }
		public T7 Item7 { get; set; }

		public override bool Equals(object obj)
		{
			if (obj is Tuple<T1,T2,T3,T4,T5,T6,T7>)
			{
				var t = (Tuple<T1, T2, T3, T4, T5, T6, T7>)obj;
				// Seven object.Equals checks in order; any false one ends the chain.
				return object.Equals(Item1, t.Item1) &&
					object.Equals(Item2, t.Item2) &&
					object.Equals(Item3, t.Item3) &&
					object.Equals(Item4, t.Item4) &&
					object.Equals(Item5, t.Item5) &&
					object.Equals(Item6, t.Item6) &&
					object.Equals(Item7, t.Item7);
			}
			return false;
		}

		public override int GetHashCode()
		{
			// XOR does not depend on order, so tuples holding the same values in different
			// positions hash alike, though Equals tells them apart.
			return (Item1 != null ? Item1.GetHashCode() : 0) ^
				(Item2 != null ? Item2.GetHashCode() : 0) ^
				(Item3 != null ? Item3.GetHashCode() : 0) ^
				(Item4 != null ? Item4.GetHashCode() : 0) ^
				(Item5 != null ? Item5.GetHashCode() : 0) ^
				(Item6 != null ? Item6.GetHashCode() : 0) ^
				(Item7 != null ? Item7.GetHashCode() : 0);
		}

		public static bool operator ==(Tuple<T1,T2,T3,T4,T5,T6,T7> left, Tuple<T1,T2,T3,T4,T5,T6,T7> right)
		{
			if ((object)left == null)
			{
				if ((object)right == null)
				{
					return true;
				}
				return false;
			}
			// Reached only with a non-null left; Equals returns false for a null or differently
			// typed right.
			return left.Equals(right);
		}

		public static bool operator !=(Tuple<T1,T2,T3,T4,T5,T6,T7> left, Tuple<T1,T2,T3,T4,T5,T6,T7> right)
		{
			return !(left == right);
		}
	}
	/// <summary>
	/// Holds eight items compared position by position.
	/// </summary>
	[Obfuscation(Exclude=true)]
	public class Tuple<T1,T2,T3,T4,T5,T6,T7,T8>
	{
		public Tuple()
		{
		}

		/// <summary>
		/// Any item can be reassigned later through its setter, which also changes the hash.
		/// </summary>
		public Tuple(T1 Item1, T2 Item2, T3 Item3, T4 Item4, T5 Item5, T6 Item6, T7 Item7, T8 Item8)
		{
			this.Item1 = Item1;
			this.Item2 = Item2;
			this.Item3 = Item3;
			this.Item4 = Item4;
			this.Item5 = Item5;
			this.Item6 = Item6;
			this.Item7 = Item7;
			this.Item8 = Item8;
		}

		public T1 Item1 { get; set; }
		public T2 Item2 { get; set; }
		public T3 Item3 { get; set; }
		public T4 Item4 { get; set; }
		public T5 Item5 { get; set; }
		public T6 Item6 { get; set; }
		public T7 Item7 { get; set; }
		public T8 Item8 { get; set; }

		/// <summary>
		/// Determines whether the specified <see cref="object"/> is equal to the current <see cref="commerce.Infrastructure.Tuple+Tuple+Tuple+Tuple+Tuple+Tuple+Tuple+Tuple+Tuple+Tuple"/>.
		/// </summary>
		/// <returns><c>true</c> if the specified <see cref="object"/> is equal to the current
		/// <see cref="commerce.Infrastructure.Tuple+Tuple+Tuple+Tuple+Tuple+Tuple+Tuple+Tuple+Tuple+Tuple"/>; otherwise, <c>false</c>.</returns>
		/// <param name="obj">The <see cref="object"/> to compare with the current <see cref="commerce.Infrastructure.Tuple+Tuple+Tuple+Tuple+Tuple+Tuple+Tuple+Tuple+Tuple+Tuple"/>.</param>
		public override bool Equals(object obj)
		{
			// A null obj, or a tuple with any different type argument, fails this test and gives
			// false.
			if (obj is Tuple<T1,T2,T3,T4,T5,T6,T7,T8>)
			{
				var t = (Tuple<T1, T2, T3, T4, T5, T6, T7, T8>)obj;
				// Each pair goes through object.Equals, so a pair of nulls counts as a match.
				return object.Equals(Item1, t.Item1) &&
					object.Equals(Item2, t.Item2) &&
					object.Equals(Item3, t.Item3) &&
					object.Equals(Item4, t.Item4) &&
					object.Equals(Item5, t.Item5) &&
					object.Equals(Item6, t.Item6) &&
					object.Equals(Item7, t.Item7) &&
					object.Equals(Item8, t.Item8);
			}
			return false;
		}

		/// <summary>
		/// Serves as a hash function for a <see cref="commerce.Infrastructure.Tuple+Tuple+Tuple+Tuple+Tuple+Tuple+Tuple+Tuple+Tuple+Tuple"/> object.
		/// </summary>
		/// <returns>A hash code for this instance that is suitable for use in hashing algorithms and data structures such as a hash table.</returns>
		public override int GetHashCode()
		{
			// A tuple of eight null items, or of eight zero ints, hashes to 0.
			return (Item1 != null ? Item1.GetHashCode() : 0) ^
				(Item2 != null ? Item2.GetHashCode() : 0) ^
				(Item3 != null ? Item3.GetHashCode() : 0) ^
				(Item4 != null ? Item4.GetHashCode() : 0) ^
				(Item5 != null ? Item5.GetHashCode() : 0) ^
				(Item6 != null ? Item6.GetHashCode() : 0) ^
				(Item7 != null ? Item7.GetHashCode() : 0) ^
				(Item8 != null ? Item8.GetHashCode() : 0);
		}

		public static bool operator ==(Tuple<T1,T2,T3,T4,T5,T6,T7,T8> left, Tuple<T1,T2,T3,T4,T5,T6,T7,T8> right)
		{
			if ((object)left == null)
			{
				if ((object)right == null)
				{
					return true;
				}
				return false;
			}
			// left is non-null here; Equals decides.
			return left.Equals(right);
		}

		public static bool operator !=(Tuple<T1,T2,T3,T4,T5,T6,T7,T8> left, Tuple<T1,T2,T3,T4,T5,T6,T7,T8> right)
		{
			return !(left == right);
		}
	}
	/// <summary>
	/// Nineteen items, compared by content like the others; used where a row travels as one positional tuple.
	/// </summary>
	public class Tuple<T1,T2,T3,T4,T5,T6,T7,T8,T9,T10,T11,T12,T13,T14,T15,T16,T17,T18,T19>
	{
		/// <summary>
		/// Leaves all nineteen items at their defaults; they can be set one by one afterwards.
		/// </summary>
		public Tuple()
		{
		}

		/// <summary>
		/// Nineteen positional arguments, each stored in the property of the same number.
		/// </summary>
		public Tuple(T1 Item1, T2 Item2, T3 Item3, T4 Item4, T5 Item5, T6 Item6, T7 Item7, T8 Item8, T9 Item9, T10 Item10, T11 Item11, T12 Item12, T13 Item13, T14 Item14, T15 Item15, T16 Item16, T17 Item17, T18 Item18, T19 Item19)
		{
			this.Item1 = Item1;
			this.Item2 = Item2;
			this.Item3 = Item3;
			this.Item4 = Item4;
			this.Item5 = Item5;
			this.Item6 = Item6;
			this.Item7 = Item7;
			this.Item8 = Item8;
			this.Item9 = Item9;
			this.Item10 = Item10;
			this.Item11 = Item11;
			this.Item12 = Item12;
			this.Item13 = Item13;
			this.Item14 = Item14;
			this.Item15 = Item15;
			this.Item16 = Item16;
			this.Item17 = Item17;
			this.Item18 = Item18;
			this.Item19 = Item19;
		}

		/// <summary>
		/// Like the smaller tuples, every item has a public setter, so the tuple's content, and
		/// thus its hash, can change after it is stored.
		/// </summary>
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
		public T19 Item19 { get; set; }

		public override bool Equals(object obj)
		{
			// Needs all nineteen type arguments to match; otherwise the result is false.
			if (obj is Tuple<T1,T2,T3,T4,T5,T6,T7,T8,T9,T10,T11,T12,T13,T14,T15,T16,T17,T18,T19>)
			{
				var t = (Tuple<T1, T2, T3, T4, T5, T6, T7, T8, T9, T10, T11, T12, T13, T14, T15, T16, T17, T18, T19>)obj;
				// Compares the nineteen positions in order and stops at the first mismatch, so an
				// early difference skips the rest of the checks.
				return object.Equals(Item1, t.Item1) &&
					object.Equals(Item2, t.Item2) &&
					object.Equals(Item3, t.Item3) &&
					object.Equals(Item4, t.Item4) &&
					object.Equals(Item5, t.Item5) &&
					object.Equals(Item6, t.Item6) &&
					object.Equals(Item7, t.Item7) &&
					object.Equals(Item8, t.Item8) &&
					object.Equals(Item9, t.Item9) &&
					object.Equals(Item10, t.Item10) &&
					object.Equals(Item11, t.Item11) &&
					object.Equals(Item12, t.Item12) &&
					object.Equals(Item13, t.Item13) &&
					object.Equals(Item14, t.Item14) &&
					object.Equals(Item15, t.Item15) &&
					object.Equals(Item16, t.Item16) &&
					object.Equals(Item17, t.Item17) &&
					object.Equals(Item18, t.Item18) &&
					object.Equals(Item19, t.Item19);
			}
			return false;
		}

		public override int GetHashCode()
		{
			// XOR of nineteen item hashes with nulls as 0. For int items 1 through 19, the hash is
			// 1 ^ 2 ^ … ^ 19 = 19 ^ 1 = 18, since the XOR of 0 through 19 is 19 ^ 1 = 18 by the
			// four-step pattern.
			return (Item1 != null ? Item1.GetHashCode() : 0) ^
				(Item2 != null ? Item2.GetHashCode() : 0) ^
				(Item3 != null ? Item3.GetHashCode() : 0) ^
				(Item4 != null ? Item4.GetHashCode() : 0) ^
				(Item5 != null ? Item5.GetHashCode() : 0) ^
				(Item6 != null ? Item6.GetHashCode() : 0) ^
				(Item7 != null ? Item7.GetHashCode() : 0) ^
				(Item8 != null ? Item8.GetHashCode() : 0) ^
				(Item9 != null ? Item9.GetHashCode() : 0) ^
				(Item10 != null ? Item10.GetHashCode() : 0) ^
				(Item11 != null ? Item11.GetHashCode() : 0) ^
				(Item12 != null ? Item12.GetHashCode() : 0) ^
				(Item13 != null ? Item13.GetHashCode() : 0) ^
				(Item14 != null ? Item14.GetHashCode() : 0) ^
				(Item15 != null ? Item15.GetHashCode() : 0) ^
				(Item16 != null ? Item16.GetHashCode() : 0) ^
				(Item17 != null ? Item17.GetHashCode() : 0) ^
				(Item18 != null ? Item18.GetHashCode() : 0) ^
				(Item19 != null ? Item19.GetHashCode() : 0);
		}

		public static bool operator ==(Tuple<T1,T2,T3,T4,T5,T6,T7,T8,T9,T10,T11,T12,T13,T14,T15,T16,T17,T18,T19> left, Tuple<T1,T2,T3,T4,T5,T6,T7,T8,T9,T10,T11,T12,T13,T14,T15,T16,T17,T18,T19> right)
		{
			// The casts make these reference tests against null and keep this operator from
			// calling itself.
			if ((object)left == null)
			{
				// With a null left, the result is true only if right is null too.
				return (object)right == null;
			}
			return left.Equals(right);
		}

		public static bool operator !=(Tuple<T1,T2,T3,T4,T5,T6,T7,T8,T9,T10,T11,T12,T13,T14,T15,T16,T17,T18,T19> left, Tuple<T1,T2,T3,T4,T5,T6,T7,T8,T9,T10,T11,T12,T13,T14,T15,T16,T17,T18,T19> right)
		{
			// Negates ==, so this is true when exactly one side is null or Equals finds a
			// differing item.
			return !(left == right);
		}
	}
}
