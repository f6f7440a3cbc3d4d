/*
 * Lazy string lookup: each StringNNNN method reads slot NNNN of the shared eqy array and, on the
 * first call that finds it null, fills it with the result of eqz, so later calls return the stored
 * string. eqz always takes the slot number followed by two integers. Across these methods the
 * second integer equals the previous method's second plus its third, for example 101243 + 28 =
 * 101271 for String3735. The method name, the array index and the first eqz argument must stay the
 * same number, or a method would read or fill another method's slot.
 */
namespace commerce.Strings
{
	internal partial class StringTable
	{
		/// <summary>
		/// Slot 3734 and the first eqz argument are the same number, so this method only touches
		/// its own entry.
		/// </summary>
		public static string String3734()
		{
			// Reading the slot first lets every call after the first skip eqz entirely.
			string text = StringTable.eqy[3734];
			// Null marks an unfilled slot; if eqz itself returned null, the slot would stay null
			// and eqz would run again on the next call.
			if (text == null)
			{
				// The assignment expression stores into eqy[3734] and hands the same value to text
				// in one step.
				text = (StringTable.eqy[3734] = StringTable.eqz(3734, 101243, 28));
			}
			return text;
		}

		/// <summary>
		/// Here 101271 equals 101243 plus 28 from String3734.
		/// </summary>
		public static string String3735()
		{
			string text = StringTable.eqy[3735];
			if (text == null)
			{
				text = (StringTable.eqy[3735] = StringTable.eqz(3735, 101271, 14));
			}
			return text;
		}

		/// <summary>
		/// Here 101285 equals 101271 plus 14.
		/// </summary>
		public static string String3736()
		{
			string text = StringTable.eqy[3736];
			if (text == null)
			{
				text = (StringTable.eqy[3736] = StringTable.eqz(3736, 101285, 18));
			}
			return text;
		}

		/// <summary>
		/// Here 101303 equals 101285 plus 18.
		/// </summary>
		public static string String3737()
		{
			string text = StringTable.eqy[3737];
			if (text == null)
			{
				text = (StringTable.eqy[3737] = StringTable.eqz(3737, 101303, 12));
			}
			return text;
		}

		/// <summary>
		/// Here 101315 equals 101303 plus 12.
		/// </summary>
		public static string String3738()
		{
			string text = StringTable.eqy[3738];
			if (text == null)
			{
				text = (StringTable.eqy[3738] = StringTable.eqz(3738, 101315, 12));
			}
			return text;
		}

		/// <summary>
		/// Here 101327 equals 101315 plus 12.
		/// </summary>
		public static string String3739()
		{
			string text = StringTable.eqy[3739];
			if (text == null)
			{
				text = (StringTable.eqy[3739] = StringTable.eqz(3739, 101327, 7));
			}
			return text;
		}

		/// <summary>
		/// Here 101334 equals 101327 plus 7.
		/// </summary>
		public static string String3740()
		{
			string text = StringTable.eqy[3740];
			if (text == null)
			{
				text = (StringTable.eqy[3740] = StringTable.eqz(3740, 101334, 7));
			}
			return text;
		}

		/// <summary>
		/// Here 101341 equals 101334 plus 7.
		/// </summary>
		public static string String3741()
		{
			string text = StringTable.eqy[3741];
			if (text == null)
			{
				text = (StringTable.eqy[3741] = StringTable.eqz(3741, 101341, 102));
			}
			return text;
		}

		/// <summary>
		/// Here 101443 equals 101341 plus 102.
		/// </summary>
		public static string String3742()
		{
			string text = StringTable.eqy[3742];
			if (text == null)
			{
				text = (StringTable.eqy[3742] = StringTable.eqz(3742, 101443, 106));
			}
			return text;
		}

		/// <summary>
		/// Here 101549 equals 101443 plus 106.
		/// </summary>
		public static string String3743()
		{
			string text = StringTable.eqy[3743];
			if (text == null)
			{
				text = (StringTable.eqy[3743] = StringTable.eqz(3743, 101549, 7));
			}
			return text;
		}

		/// <summary>
		/// Here 101556 equals 101549 plus 7.
		/// </summary>
		public static string String3744()
		{
			string text = StringTable.eqy[3744];
			if (text == null)
			{
				text = (StringTable.eqy[3744] = StringTable.eqz(3744, 101556, 8));
			}
			return text;
		}

		/// <summary>
		/// Here 101564 equals 101556 plus 8.
		/// </summary>
		public static string String3745()
		{
			string text = StringTable.eqy[3745];
			if (text == null)
			{
				text = (StringTable.eqy[3745] = StringTable.eqz(3745, 101564, 10));
			}
			return text;
		}

		/// <summary>
		/// Here 101574 equals 101564 plus 10.
		/// </summary>
		public static string String3746()
		{
			string text = StringTable.eqy[3746];
			if (text == null)
			{
				text = (StringTable.eqy[3746] = StringTable.eqz(3746, 101574, 12));
			}
			return text;
		}

		/// <summary>
		/// Here 101586 equals 101574 plus 12.
		/// </summary>
		public static string String3747()
		{
			string text = StringTable.eqy[3747];
			if (text == null)
			{
				text = (StringTable.eqy[3747] = StringTable.eqz(3747, 101586, 16));
			}
			return text;
		}

		/// <summary>
		/// Here 101602 equals 101586 plus 16.
		/// </summary>
		public static string String3748()
		{
			string text = StringTable.eqy[3748];
			if (text == null)
			{
				text = (StringTable.eqy[3748] = StringTable.eqz(3748, 101602, 13));
			}
			return text;
		}

		/// <summary>
		/// Here 101615 equals 101602 plus 13.
		/// </summary>
		public static string String3749()
		{
			string text = StringTable.eqy[3749];
			if (text == null)
			{
				text = (StringTable.eqy[3749] = StringTable.eqz(3749, 101615, 26));
			}
			return text;
		}

		/// <summary>
		/// Here 101641 equals 101615 plus 26.
		/// </summary>
		public static string String3750()
		{
			string text = StringTable.eqy[3750];
			if (text == null)
			{
				text = (StringTable.eqy[3750] = StringTable.eqz(3750, 101641, 26));
			}
			return text;
		}

		/// <summary>
		/// Here 101667 equals 101641 plus 26.
		/// </summary>
		public static string String3751()
		{
			string text = StringTable.eqy[3751];
			if (text == null)
			{
				text = (StringTable.eqy[3751] = StringTable.eqz(3751, 101667, 22));
			}
			return text;
		}

		/// <summary>
		/// Here 101689 equals 101667 plus 22.
		/// </summary>
		public static string String3752()
		{
			string text = StringTable.eqy[3752];
			if (text == null)
			{
				text = (StringTable.eqy[3752] = StringTable.eqz(3752, 101689, 22));
			}
			return text;
		}

		/// <summary>
		/// Here 101711 equals 101689 plus 22.
		/// </summary>
		public static string String3753()
		{
			string text = StringTable.eqy[3753];
			if (text == null)
			{
				text = (StringTable.eqy[3753] = StringTable.eqz(3753, 101711, 7));
			}
			return text;
		}

		/// <summary>
		/// Here 101718 equals 101711 plus 7.
		/// </summary>
		public static string String3754()
		{
			string text = StringTable.eqy[3754];
			if (text == null)
			{
				text = (StringTable.eqy[3754] = StringTable.eqz(3754, 101718, 7));
			}
			return text;
		}

		/// <summary>
		/// Here 101725 equals 101718 plus 7.
		/// </summary>
		public static string String3755()
		{
			string text = StringTable.eqy[3755];
			if (text == null)
			{
				text = (StringTable.eqy[3755] = StringTable.eqz(3755, 101725, 7));
			}
			return text;
		}

		/// <summary>
		/// Here 101732 equals 101725 plus 7.
		/// </summary>
		public static string String3756()
		{
			string text = StringTable.eqy[3756];
			if (text == null)
			{
				text = (StringTable.eqy[3756] = StringTable.eqz(3756, 101732, 5));
			}
			return text;
		}

		/// <summary>
		/// Here 101737 equals 101732 plus 5.
		/// </summary>
		public static string String3757()
		{
			string text = StringTable.eqy[3757];
			if (text == null)
			{
				text = (StringTable.eqy[3757] = StringTable.eqz(3757, 101737, 6));
			}
			return text;
		}

		/// <summary>
		/// Here 101743 equals 101737 plus 6.
		/// </summary>
		public static string String3758()
		{
			string text = StringTable.eqy[3758];
			if (text == null)
			{
				text = (StringTable.eqy[3758] = StringTable.eqz(3758, 101743, 38));
			}
			return text;
		}

		/// <summary>
		/// Here 101781 equals 101743 plus 38.
		/// </summary>
		public static string String3759()
		{
			string text = StringTable.eqy[3759];
			if (text == null)
			{
				text = (StringTable.eqy[3759] = StringTable.eqz(3759, 101781, 47));
			}
			return text;
		}

		/// <summary>
		/// Here 101828 equals 101781 plus 47.
		/// </summary>
		public static string String3760()
		{
			string text = StringTable.eqy[3760];
			if (text == null)
			{
				text = (StringTable.eqy[3760] = StringTable.eqz(3760, 101828, 26));
			}
			return text;
		}

		/// <summary>
		/// Here 101854 equals 101828 plus 26.
		/// </summary>
		public static string String3761()
		{
			string text = StringTable.eqy[3761];
			if (text == null)
			{
				text = (StringTable.eqy[3761] = StringTable.eqz(3761, 101854, 38));
			}
			return text;
		}

		/// <summary>
		/// Here 101892 equals 101854 plus 38.
		/// </summary>
		public static string String3762()
		{
			string text = StringTable.eqy[3762];
			if (text == null)
			{
				text = (StringTable.eqy[3762] = StringTable.eqz(3762, 101892, 4384));
			}
			return text;
		}

		/// <summary>
		/// Here 106276 equals 101892 plus 4384 from String3762.
		/// </summary>
		public static string String3763()
		{
			string text = StringTable.eqy[3763];
			if (text == null)
			{
				text = (StringTable.eqy[3763] = StringTable.eqz(3763, 106276, 1832));
			}
			return text;
		}

		/// <summary>
		/// Here 108108 equals 106276 plus 1832.
		/// </summary>
		public static string String3764()
		{
			string text = StringTable.eqy[3764];
			if (text == null)
			{
				text = (StringTable.eqy[3764] = StringTable.eqz(3764, 108108, 1631));
			}
			return text;
		}

		/// <summary>
		/// Here 109739 equals 108108 plus 1631.
		/// </summary>
		public static string String3765()
		{
			string text = StringTable.eqy[3765];
			if (text == null)
			{
				text = (StringTable.eqy[3765] = StringTable.eqz(3765, 109739, 17));
			}
			return text;
		}

		/// <summary>
		/// Here 109756 equals 109739 plus 17.
		/// </summary>
		public static string String3766()
		{
			string text = StringTable.eqy[3766];
			if (text == null)
			{
				text = (StringTable.eqy[3766] = StringTable.eqz(3766, 109756, 281));
			}
			return text;
		}

		/// <summary>
		/// Here 110037 equals 109756 plus 281.
		/// </summary>
		public static string String3767()
		{
			string text = StringTable.eqy[3767];
			if (text == null)
			{
				text = (StringTable.eqy[3767] = StringTable.eqz(3767, 110037, 3));
			}
			return text;
		}

		/// <summary>
		/// Here 110040 equals 110037 plus 3.
		/// </summary>
		public static string String3768()
		{
			string text = StringTable.eqy[3768];
			if (text == null)
			{
				text = (StringTable.eqy[3768] = StringTable.eqz(3768, 110040, 5));
			}
			return text;
		}

		/// <summary>
		/// Here 110045 equals 110040 plus 5, the last link of the chain.
		/// </summary>
		public static string String3769()
		{
			string text = StringTable.eqy[3769];
			if (text == null)
			{
				text = (StringTable.eqy[3769] = StringTable.eqz(3769, 110045, 307));
			}
			return text;
		}
	}
}
