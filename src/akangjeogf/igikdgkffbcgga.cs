/*
 * Exposes thirty string values, each read by a fixed index from the shared array eqy. The class
 * holds no logic of its own: a call returns whatever the array holds at that moment.
 */
namespace akangjeogf
{
	/// <summary>
	/// Holds string literals hidden in a byte table that the code never fills, as aka.bje does.
	/// Each accessor reads only its own cache slot, so each fails at run time until the table is
	/// assigned.
	/// </summary>
	internal static class igikdgkffbcgga
	{
		/// <summary>
		/// The field is internal and not readonly, so code elsewhere in the assembly can assign it.
		/// The accessors use indices 0 through 29, so the array needs at least thirty entries; a
		/// shorter one throws IndexOutOfRangeException for the higher slots.
		/// </summary>
		internal static string[] eqy;

		/// <summary>
		/// Each accessor maps to one index in declaration order, 0 here up to 29 for the last. None
		/// checks for null or bounds, and an element is returned as stored, null included.
		/// </summary>
		public static string appcollclgojkjitacdaaacfaafai() => eqy[0];
		public static string appcollclgojkjitadbe() => eqy[1];
		public static string appcollclgojkjitahbfbf() => eqy[2];
		public static string appcollclgojkjitbaaeea() => eqy[3];
		public static string appcollclgojkjitbfey() => eqy[4];
		public static string appcollclgojkjitcacd() => eqy[5];
		public static string appcollclgojkjitcdbgahicbje() => eqy[6];
		public static string appcollclgojkjitcdbgahiccba() => eqy[7];
		public static string appcollclgojkjitcffd() => eqy[8];
		public static string appcollclgojkjitcgedccekadfai() => eqy[9];
		public static string appcollclgojkjitcgedccekadfba() => eqy[10];
		public static string appcollclgojkjitcggb() => eqy[11];
		public static string appcollclgojkjitcggjcj() => eqy[12];
		public static string appcollclgojkjitdccf() => eqy[13];
		public static string appcollclgojkjitddbg() => eqy[14];
		public static string appcollclgojkjitddga() => eqy[15];
		public static string appcollclgojkjitdffa() => eqy[16];
		public static string appcollclgojkjitegac() => eqy[17];
		public static string appcollclgojkjitegga() => eqy[18];
		public static string appcollclgojkjitegggbdcgfi() => eqy[19];
		public static string appcollclgojkjitegggbeegii() => eqy[20];
		public static string appcollclgojkjitehbf() => eqy[21];
		public static string appcollclgojkjitehbh() => eqy[22];
		public static string appcollclgojkjitfajd() => eqy[23];
		public static string appcollclgojkjitfbfa() => eqy[24];
		public static string appcollclgojkjitfbfb() => eqy[25];
		public static string appcollclgojkjitfbfe() => eqy[26];
		public static string appcollclgojkjitfbff() => eqy[27];
		public static string appcollclgojkjitfbfh() => eqy[28];
		public static string appcollclgojkjitgaja() => eqy[29];
	}
}
