using System;
using System.Reflection;

namespace commerce.Infrastructure
{
	[Obfuscation(Exclude=true)]
	public class Tuple<T1>
	{
		public Tuple()
		{
		}

		public Tuple(T1 Item1)
		{
			this.Item1 = Item1;
		}

		public T1 Item1 { get; set; }

		/// <summary>
		/// Determines whether the specified <see cref="object"/> is equal to the current <see cref="commerce.Infrastructure.Tuple+Tuple+Tuple+Tuple+Tuple+Tuple+Tuple+Tuple+Tuple+Tuple"/>.
		/// </summary>
		/// <returns><c>true</c> if the specified <see cref="object"/> is equal to the current
		/// <see cref="commerce.Infrastructure.Tuple+Tuple+Tuple+Tuple+Tuple+Tuple+Tuple+Tuple+Tuple+Tuple"/>; otherwise, <c>false</c>.</returns>
		/// <param name="obj">The <see cref="object"/> to compare with the current <see cref="commerce.Infrastructure.Tuple+Tuple+Tuple+Tuple+Tuple+Tuple+Tuple+Tuple+Tuple+Tuple"/>.</param>
		public override bool Equals(object obj)
		{
			// A null obj fails the 'is' test, so Equals(null) is false.
			if (obj is Tuple<T1>)
			{
				var t = (Tuple<T1>)obj;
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
			// A null Item1 hashes as 0, which matches Equals treating two null items as equal.
			if (Item1 == null)
			{
				return 0;
			}
			return Item1.GetHashCode();
		}

		public static bool operator ==(Tuple<T1> left, Tuple<T1> right)
		{
			// The cast to object avoids calling this operator again. Two nulls are equal, and null
			// against non-null is not.
			if ((object)left == null)
			{
				if ((object)right == null)
				{
					return true;
				}
				return false;
			}
			// A null right reaches Equals, which returns false.
			return left.Equals(right);
		}

		public static bool operator !=(Tuple<T1> left, Tuple<T1> right)
		{
			return !(left == right);
		}
	}

	[Obfuscation(Exclude=true)]
	public class Tuple<T1,T2>
	{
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
			if (obj is Tuple<T1,T2>)
			{
				var t = (Tuple<T1, T2>)obj;
				return object.Equals(Item1, t.Item1) &&
					object.Equals(Item2, t.Item2);
			}
			return false;
		}

		public override int GetHashCode()
		{
			return (Item1 != null ? Item1.GetHashCode() : 0) ^
				(Item2 != null ? Item2.GetHashCode() : 0);
		}

		public static bool operator ==(Tuple<T1,T2> left, Tuple<T1,T2> right)
		{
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
	[Obfuscation(Exclude=true)]
	public class Tuple<T1,T2,T3>
	{
		public Tuple()
		{
		}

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
				return object.Equals(Item1, t.Item1) &&
					object.Equals(Item2, t.Item2) &&
					object.Equals(Item3, t.Item3);
			}
			return false;
		}

		public override int GetHashCode()
		{
			return (Item1 != null ? Item1.GetHashCode() : 0) ^
				(Item2 != null ? Item2.GetHashCode() : 0) ^
				(Item3 != null ? Item3.GetHashCode() : 0);
		}

		public static bool operator ==(Tuple<T1,T2,T3> left, Tuple<T1,T2,T3> right)
		{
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
	[Obfuscation(Exclude=true)]
	public class Tuple<T1,T2,T3,T4>
	{
		public Tuple()
		{
		}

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
				return object.Equals(Item1, t.Item1) &&
					object.Equals(Item2, t.Item2) &&
					object.Equals(Item3, t.Item3) &&
					object.Equals(Item4, t.Item4);
			}
			return false;
		}

		public override int GetHashCode()
		{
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
			return left.Equals(right);
		}

		public static bool operator !=(Tuple<T1,T2,T3,T4> left, Tuple<T1,T2,T3,T4> right)
		{
			return !(left == right);
		}
	}
	[Obfuscation(Exclude=true)]
	public class Tuple<T1,T2,T3,T4,T5>
	{
		public Tuple()
		{
		}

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
			return left.Equals(right);
		}

		public static bool operator !=(Tuple<T1,T2,T3,T4,T5> left, Tuple<T1,T2,T3,T4,T5> right)
		{
			return !(left == right);
		}
	}
	[Obfuscation(Exclude=true)]
	public class Tuple<T1,T2,T3,T4,T5,T6>
	{
		public Tuple()
		{
		}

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
			return left.Equals(right);
		}

		public static bool operator !=(Tuple<T1,T2,T3,T4,T5,T6> left, Tuple<T1,T2,T3,T4,T5,T6> right)
		{
			return !(left == right);
		}
	}
	[Obfuscation(Exclude=true)]
	public class Tuple<T1,T2,T3,T4,T5,T6,T7>
	{
		public Tuple()
		{
		}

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
			return left.Equals(right);
		}

		public static bool operator !=(Tuple<T1,T2,T3,T4,T5,T6,T7> left, Tuple<T1,T2,T3,T4,T5,T6,T7> right)
		{
			return !(left == right);
		}
	}
	/// <summary>
	/// Compares by content like Tuple&lt;T1&gt;, but over all eight items.
	/// </summary>
	[Obfuscation(Exclude=true)]
	public class Tuple<T1,T2,T3,T4,T5,T6,T7,T8>
	{
		/// <summary>
		/// Items can still be set after construction. Changing one while the tuple is a dictionary
		/// key or set member changes its hash and strands the entry.
		/// </summary>
		public Tuple()
		{
		}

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
			// All eight items must match, checked in order. The check stops at the first
			// difference.
			if (obj is Tuple<T1,T2,T3,T4,T5,T6,T7,T8>)
			{
				var t = (Tuple<T1, T2, T3, T4, T5, T6, T7, T8>)obj;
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
			// The XOR hash ignores position, so swapping equal-typed items gives the same hash.
			// Equal items cancel: with Item1 = 5, Item2 = 5 and the rest null, the hash is 5 ^ 5 =
			// 0, the same as an all-null tuple.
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
			// Same null rules as the one-item operator. The cast to object prevents recursion.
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

		public static bool operator !=(Tuple<T1,T2,T3,T4,T5,T6,T7,T8> left, Tuple<T1,T2,T3,T4,T5,T6,T7,T8> right)
		{
			return !(left == right);
		}
	}
}
