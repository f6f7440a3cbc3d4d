/*
 * Serves a fixed table of strings that are stored together as one UTF-8 byte array and turned into
 * text only on first request, then kept in a parallel string cache. Each public accessor owns one
 * cache slot and one byte range. It returns the cached string when its slot is non-null, and
 * otherwise calls DecodeAndCache, which decodes that range, stores the text in the slot and hands
 * it back. Both static arrays are shared by every accessor and must be assigned before the first
 * call. The byte ranges are laid end to end in slot order, so each offset equals the previous
 * offset plus the previous length.
 */
namespace aka
{
	using System.Runtime.InteropServices;
	[StructLayout(LayoutKind.Auto, CharSet = CharSet.Auto)]
	partial class bje                                        {
		/// <summary>
		/// Holds the encoded bytes for every slot; nothing here writes to it. The last accessor
		/// reads up to offset 7631 plus 18, so an array shorter than 7649 bytes makes the later
		/// accessors throw ArgumentOutOfRangeException from GetString, while accessors whose ranges
		/// still fit keep working. If the field is null, the first accessor that reaches
		/// DecodeAndCache throws ArgumentNullException from GetString, but slots that already hold
		/// text are still returned.
		/// </summary>
		internal static byte[]   eqx;
		/// <summary>
		/// Per-slot cache indexed 0 through 354, one slot per accessor, so it needs at least 355
		/// elements or the last accessors throw IndexOutOfRangeException. A null entry means the
		/// slot is not decoded yet. If the array itself is null, every accessor throws
		/// NullReferenceException before any decoding. A string written into a slot from elsewhere
		/// is returned by the matching accessor as is, without eqx being read.
		/// </summary>
		internal static string[] eqy;
		/// <summary>
		/// Decodes length bytes of eqx starting at offset as UTF-8, records the text in slot index
		/// and returns it, so the accessor can use it as the result of its ?? expression. The
		/// caller picks both the slot and the range, and nothing here checks that they belong
		/// together: a mismatched pair stores text under another accessor's slot. If two threads
		/// reach the same null slot at once, both decode the same bytes and the later store
		/// overwrites the earlier one with equal text.
		/// </summary>
		static string DecodeAndCache (int index, int offset, int length)
		{
			// The count is in bytes, not characters, so multi-byte sequences give fewer characters
			// than length. Malformed or cut-off sequences become U+FFFD replacement characters
			// under the default UTF8 encoding instead of throwing, and a length of zero gives an
			// empty string.
			string text = System.Text.Encoding.UTF8.GetString (eqx, offset, length);
			// Storing before returning is what lets later calls for this slot skip GetString. An
			// empty string is non-null, so it is cached as well, and even a zero-length range is
			// decoded only once.
			eqy [index] = text;
			// The object returned here is the same one left in the slot, so the first caller and
			// later callers get one string instance unless the slot is overwritten.
			return text;
		}
		/// <summary>
		/// Slot 0 covers bytes 0 to 83, and its length of 84 sets the next start: 0 + 84 = 84, the
		/// offset that a() uses. Every accessor below follows this pattern, and the ?? operator
		/// evaluates DecodeAndCache only when the slot reads null.
		/// </summary>
		public static string A()
		=> eqy[0]??DecodeAndCache(0, 0, 84);

		/// <summary>
		/// Covers bytes 84 through 169, so 84 + 86 = 170 is where B() starts. Changing any length
		/// here means shifting every later offset by the same amount, so the ranges stay end to end
		/// and no bytes are read twice or skipped.
		/// </summary>
		public static string a()
		=> eqy[1]??DecodeAndCache(1, 84, 86);

		public static string B()
		=> eqy[2]??DecodeAndCache(2, 170, 8);

		public static string b()
		=> eqy[3]??DecodeAndCache(3, 178, 5);

		public static string C()
		=> eqy[4]??DecodeAndCache(4, 183, 4);

		public static string c()
		=> eqy[5]??DecodeAndCache(5, 187, 5);

		public static string D()
		=> eqy[6]??DecodeAndCache(6, 192, 10);

		public static string d()
		=> eqy[7]??DecodeAndCache(7, 202, 60);

		public static string E()
		=> eqy[8]??DecodeAndCache(8, 262, 2);

		public static string e()
		=> eqy[9]??DecodeAndCache(9, 264, 20);

		public static string F()
		=> eqy[10]??DecodeAndCache(10, 284, 4);

		public static string f()
		=> eqy[11]??DecodeAndCache(11, 288, 13);

		/// <summary>
		/// Length zero at offset 301: GetString reads no bytes and returns an empty string, which
		/// is then cached. g() starts at the same offset 301 because nothing was consumed.
		/// </summary>
		public static string G()
		=> eqy[12]??DecodeAndCache(12, 301, 0);

		/// <summary>
		/// Starts at 301, where G() would have ended, and takes 38 bytes, giving 339 as the start
		/// used by H().
		/// </summary>
		public static string g()
		=> eqy[13]??DecodeAndCache(13, 301, 38);

		public static string H()
		=> eqy[14]??DecodeAndCache(14, 339, 4);

		public static string h()
		=> eqy[15]??DecodeAndCache(15, 343, 13);

		public static string I()
		=> eqy[16]??DecodeAndCache(16, 356, 13);

		public static string i()
		=> eqy[17]??DecodeAndCache(17, 369, 5);

		public static string J()
		=> eqy[18]??DecodeAndCache(18, 374, 37);

		/// <summary>
		/// A one-byte range at 411 yields one character when that byte is below 0x80, and a
		/// replacement character otherwise. 411 + 1 = 412 is where K() starts.
		/// </summary>
		public static string j()
		=> eqy[19]??DecodeAndCache(19, 411, 1);

		public static string K()
		=> eqy[20]??DecodeAndCache(20, 412, 44);

		public static string k()
		=> eqy[21]??DecodeAndCache(21, 456, 4);

		public static string L()
		=> eqy[22]??DecodeAndCache(22, 460, 14);

		public static string l()
		=> eqy[23]??DecodeAndCache(23, 474, 4);

		public static string M()
		=> eqy[24]??DecodeAndCache(24, 478, 1);

		public static string m()
		=> eqy[25]??DecodeAndCache(25, 479, 33);

		public static string N()
		=> eqy[26]??DecodeAndCache(26, 512, 16);

		public static string n()
		=> eqy[27]??DecodeAndCache(27, 528, 8);

		public static string O()
		=> eqy[28]??DecodeAndCache(28, 536, 7);

		public static string o()
		=> eqy[29]??DecodeAndCache(29, 543, 36);

		public static string P()
		=> eqy[30]??DecodeAndCache(30, 579, 8);

		public static string p()
		=> eqy[31]??DecodeAndCache(31, 587, 31);

		public static string Q()
		=> eqy[32]??DecodeAndCache(32, 618, 7);

		public static string q()
		=> eqy[33]??DecodeAndCache(33, 625, 13);

		public static string R()
		=> eqy[34]??DecodeAndCache(34, 638, 13);

		public static string r()
		=> eqy[35]??DecodeAndCache(35, 651, 5);

		public static string S()
		=> eqy[36]??DecodeAndCache(36, 656, 5);

		public static string s()
		=> eqy[37]??DecodeAndCache(37, 661, 42);

		public static string T()
		=> eqy[38]??DecodeAndCache(38, 703, 14);

		public static string t()
		=> eqy[39]??DecodeAndCache(39, 717, 8);

		public static string U()
		=> eqy[40]??DecodeAndCache(40, 725, 4);

		public static string u()
		=> eqy[41]??DecodeAndCache(41, 729, 32);

		public static string V()
		=> eqy[42]??DecodeAndCache(42, 761, 51);

		public static string v()
		=> eqy[43]??DecodeAndCache(43, 812, 9);

		public static string W()
		=> eqy[44]??DecodeAndCache(44, 821, 16);

		public static string w()
		=> eqy[45]??DecodeAndCache(45, 837, 17);

		public static string X()
		=> eqy[46]??DecodeAndCache(46, 854, 19);

		public static string x()
		=> eqy[47]??DecodeAndCache(47, 873, 20);

		public static string Y()
		=> eqy[48]??DecodeAndCache(48, 893, 38);

		public static string y()
		=> eqy[49]??DecodeAndCache(49, 931, 23);

		public static string Z()
		=> eqy[50]??DecodeAndCache(50, 954, 13);

		public static string z()
		=> eqy[51]??DecodeAndCache(51, 967, 12);

		public static string aA()
		=> eqy[52]??DecodeAndCache(52, 979, 16);

		public static string aa()
		=> eqy[53]??DecodeAndCache(53, 995, 12);

		public static string aB()
		=> eqy[54]??DecodeAndCache(54, 1007, 11);

		public static string ab()
		=> eqy[55]??DecodeAndCache(55, 1018, 13);

		public static string aC()
		=> eqy[56]??DecodeAndCache(56, 1031, 16);

		public static string ac()
		=> eqy[57]??DecodeAndCache(57, 1047, 14);

		public static string aD()
		=> eqy[58]??DecodeAndCache(58, 1061, 8);

		public static string ad()
		=> eqy[59]??DecodeAndCache(59, 1069, 15);

		/// <summary>
		/// A two-byte range at 1084 may decode to one or two characters depending on whether the
		/// bytes form a single UTF-8 sequence. 1084 + 2 = 1086 starts ae().
		/// </summary>
		public static string aE()
		=> eqy[60]??DecodeAndCache(60, 1084, 2);

		public static string ae()
		=> eqy[61]??DecodeAndCache(61, 1086, 9);

		public static string aF()
		=> eqy[62]??DecodeAndCache(62, 1095, 14);

		public static string af()
		=> eqy[63]??DecodeAndCache(63, 1109, 9);

		public static string aG()
		=> eqy[64]??DecodeAndCache(64, 1118, 4);

		public static string ag()
		=> eqy[65]??DecodeAndCache(65, 1122, 7);

		public static string aH()
		=> eqy[66]??DecodeAndCache(66, 1129, 8);

		public static string ah()
		=> eqy[67]??DecodeAndCache(67, 1137, 5);

		public static string aI()
		=> eqy[68]??DecodeAndCache(68, 1142, 5);

		public static string ai()
		=> eqy[69]??DecodeAndCache(69, 1147, 8);

		public static string aJ()
		=> eqy[70]??DecodeAndCache(70, 1155, 9);

		public static string aj()
		=> eqy[71]??DecodeAndCache(71, 1164, 5);

		public static string aK()
		=> eqy[72]??DecodeAndCache(72, 1169, 5);

		public static string ak()
		=> eqy[73]??DecodeAndCache(73, 1174, 11);

		public static string aL()
		=> eqy[74]??DecodeAndCache(74, 1185, 8);

		public static string al()
		=> eqy[75]??DecodeAndCache(75, 1193, 10);

		public static string aM()
		=> eqy[76]??DecodeAndCache(76, 1203, 11);

		public static string am()
		=> eqy[77]??DecodeAndCache(77, 1214, 24);

		public static string aN()
		=> eqy[78]??DecodeAndCache(78, 1238, 22);

		public static string an()
		=> eqy[79]??DecodeAndCache(79, 1260, 24);

		public static string aO()
		=> eqy[80]??DecodeAndCache(80, 1284, 23);

		public static string ao()
		=> eqy[81]??DecodeAndCache(81, 1307, 21);

		public static string aP()
		=> eqy[82]??DecodeAndCache(82, 1328, 19);

		public static string ap()
		=> eqy[83]??DecodeAndCache(83, 1347, 21);

		public static string aQ()
		=> eqy[84]??DecodeAndCache(84, 1368, 49);

		public static string aq()
		=> eqy[85]??DecodeAndCache(85, 1417, 7);

		public static string aR()
		=> eqy[86]??DecodeAndCache(86, 1424, 24);

		public static string ar()
		=> eqy[87]??DecodeAndCache(87, 1448, 3);

		public static string aS()
		=> eqy[88]??DecodeAndCache(88, 1451, 40);

		public static string @as()
		=> eqy[89]??DecodeAndCache(89, 1491, 8);

		public static string aT()
		=> eqy[90]??DecodeAndCache(90, 1499, 45);

		public static string at()
		=> eqy[91]??DecodeAndCache(91, 1544, 40);

		public static string aU()
		=> eqy[92]??DecodeAndCache(92, 1584, 19);

		public static string au()
		=> eqy[93]??DecodeAndCache(93, 1603, 15);

		public static string aV()
		=> eqy[94]??DecodeAndCache(94, 1618, 8);

		public static string av()
		=> eqy[95]??DecodeAndCache(95, 1626, 6);

		public static string aW()
		=> eqy[96]??DecodeAndCache(96, 1632, 6);

		public static string aw()
		=> eqy[97]??DecodeAndCache(97, 1638, 25);

		public static string aX()
		=> eqy[98]??DecodeAndCache(98, 1663, 10);

		public static string ax()
		=> eqy[99]??DecodeAndCache(99, 1673, 10);

		public static string aY()
		=> eqy[100]??DecodeAndCache(100, 1683, 4);

		public static string ay()
		=> eqy[101]??DecodeAndCache(101, 1687, 4);

		public static string aZ()
		=> eqy[102]??DecodeAndCache(102, 1691, 4);

		public static string az()
		=> eqy[103]??DecodeAndCache(103, 1695, 8);

		/// <summary>
		/// Slot 104 starts at 1703 and takes 10 bytes, so Ba() begins at 1713. Slot numbers rise by
		/// one per accessor in declaration order, which is how a slot can be matched to its method.
		/// </summary>
		public static string BA()
		=> eqy[104]??DecodeAndCache(104, 1703, 10);

		public static string Ba()
		=> eqy[105]??DecodeAndCache(105, 1713, 13);

		public static string BB()
		=> eqy[106]??DecodeAndCache(106, 1726, 7);

		public static string Bb()
		=> eqy[107]??DecodeAndCache(107, 1733, 11);

		public static string BC()
		=> eqy[108]??DecodeAndCache(108, 1744, 5);

		public static string Bc()
		=> eqy[109]??DecodeAndCache(109, 1749, 10);

		public static string BD()
		=> eqy[110]??DecodeAndCache(110, 1759, 8);

		public static string Bd()
		=> eqy[111]??DecodeAndCache(111, 1767, 13);

		public static string BE()
		=> eqy[112]??DecodeAndCache(112, 1780, 8);

		public static string Be()
		=> eqy[113]??DecodeAndCache(113, 1788, 15);

		public static string BF()
		=> eqy[114]??DecodeAndCache(114, 1803, 5);

		public static string Bf()
		=> eqy[115]??DecodeAndCache(115, 1808, 10);

		public static string BG()
		=> eqy[116]??DecodeAndCache(116, 1818, 6);

		public static string Bg()
		=> eqy[117]??DecodeAndCache(117, 1824, 15);

		public static string BH()
		=> eqy[118]??DecodeAndCache(118, 1839, 5);

		public static string Bh()
		=> eqy[119]??DecodeAndCache(119, 1844, 14);

		public static string BI()
		=> eqy[120]??DecodeAndCache(120, 1858, 7);

		public static string Bi()
		=> eqy[121]??DecodeAndCache(121, 1865, 16);

		public static string BJ()
		=> eqy[122]??DecodeAndCache(122, 1881, 3);

		public static string Bj()
		=> eqy[123]??DecodeAndCache(123, 1884, 4);

		public static string BK()
		=> eqy[124]??DecodeAndCache(124, 1888, 13);

		public static string Bk()
		=> eqy[125]??DecodeAndCache(125, 1901, 4);

		public static string BL()
		=> eqy[126]??DecodeAndCache(126, 1905, 13);

		public static string Bl()
		=> eqy[127]??DecodeAndCache(127, 1918, 7);

		public static string BM()
		=> eqy[128]??DecodeAndCache(128, 1925, 13);

		public static string Bm()
		=> eqy[129]??DecodeAndCache(129, 1938, 6);

		public static string BN()
		=> eqy[130]??DecodeAndCache(130, 1944, 13);

		public static string Bn()
		=> eqy[131]??DecodeAndCache(131, 1957, 8);

		public static string BO()
		=> eqy[132]??DecodeAndCache(132, 1965, 6);

		public static string Bo()
		=> eqy[133]??DecodeAndCache(133, 1971, 18);

		public static string BP()
		=> eqy[134]??DecodeAndCache(134, 1989, 3);

		public static string Bp()
		=> eqy[135]??DecodeAndCache(135, 1992, 3);

		public static string BQ()
		=> eqy[136]??DecodeAndCache(136, 1995, 4);

		public static string Bq()
		=> eqy[137]??DecodeAndCache(137, 1999, 4);

		public static string BR()
		=> eqy[138]??DecodeAndCache(138, 2003, 3);

		public static string Br()
		=> eqy[139]??DecodeAndCache(139, 2006, 3);

		public static string BS()
		=> eqy[140]??DecodeAndCache(140, 2009, 3);

		public static string Bs()
		=> eqy[141]??DecodeAndCache(141, 2012, 13);

		public static string BT()
		=> eqy[142]??DecodeAndCache(142, 2025, 15);

		public static string Bt()
		=> eqy[143]??DecodeAndCache(143, 2040, 9);

		public static string BU()
		=> eqy[144]??DecodeAndCache(144, 2049, 9);

		public static string Bu()
		=> eqy[145]??DecodeAndCache(145, 2058, 4);

		public static string BV()
		=> eqy[146]??DecodeAndCache(146, 2062, 14);

		public static string Bv()
		=> eqy[147]??DecodeAndCache(147, 2076, 4);

		public static string BW()
		=> eqy[148]??DecodeAndCache(148, 2080, 6);

		public static string Bw()
		=> eqy[149]??DecodeAndCache(149, 2086, 6);

		public static string BX()
		=> eqy[150]??DecodeAndCache(150, 2092, 11);

		public static string Bx()
		=> eqy[151]??DecodeAndCache(151, 2103, 11);

		public static string BY()
		=> eqy[152]??DecodeAndCache(152, 2114, 12);

		public static string By()
		=> eqy[153]??DecodeAndCache(153, 2126, 12);

		public static string BZ()
		=> eqy[154]??DecodeAndCache(154, 2138, 18);

		public static string Bz()
		=> eqy[155]??DecodeAndCache(155, 2156, 9);

		public static string bA()
		=> eqy[156]??DecodeAndCache(156, 2165, 10);

		public static string ba()
		=> eqy[157]??DecodeAndCache(157, 2175, 15);

		public static string bB()
		=> eqy[158]??DecodeAndCache(158, 2190, 5);

		public static string bb()
		=> eqy[159]??DecodeAndCache(159, 2195, 9);

		public static string bC()
		=> eqy[160]??DecodeAndCache(160, 2204, 6);

		public static string bc()
		=> eqy[161]??DecodeAndCache(161, 2210, 13);

		public static string bD()
		=> eqy[162]??DecodeAndCache(162, 2223, 21);

		public static string bd()
		=> eqy[163]??DecodeAndCache(163, 2244, 14);

		public static string bE()
		=> eqy[164]??DecodeAndCache(164, 2258, 11);

		public static string be()
		=> eqy[165]??DecodeAndCache(165, 2269, 3);

		public static string bF()
		=> eqy[166]??DecodeAndCache(166, 2272, 13);

		/// <summary>
		/// The largest range in the table, 1252 bytes from offset 2285, is decoded in a single
		/// GetString call on first use. The result may hold fewer than 1252 characters if
		/// multi-byte sequences occur. 2285 + 1252 = 3537, the start of bG().
		/// </summary>
		public static string bf()
		=> eqy[167]??DecodeAndCache(167, 2285, 1252);

		public static string bG()
		=> eqy[168]??DecodeAndCache(168, 3537, 7);

		public static string bg()
		=> eqy[169]??DecodeAndCache(169, 3544, 4);

		public static string bH()
		=> eqy[170]??DecodeAndCache(170, 3548, 8);

		public static string bh()
		=> eqy[171]??DecodeAndCache(171, 3556, 40);

		public static string bI()
		=> eqy[172]??DecodeAndCache(172, 3596, 18);

		public static string bi()
		=> eqy[173]??DecodeAndCache(173, 3614, 24);

		public static string bJ()
		=> eqy[174]??DecodeAndCache(174, 3638, 8);

		public static string bj()
		=> eqy[175]??DecodeAndCache(175, 3646, 49);

		public static string bK()
		=> eqy[176]??DecodeAndCache(176, 3695, 10);

		/// <summary>
		/// 80 bytes from 3705, so bL() begins at 3705 + 80 = 3785.
		/// </summary>
		public static string bk()
		=> eqy[177]??DecodeAndCache(177, 3705, 80);

		public static string bL()
		=> eqy[178]??DecodeAndCache(178, 3785, 14);

		public static string bl()
		=> eqy[179]??DecodeAndCache(179, 3799, 5);

		public static string bM()
		=> eqy[180]??DecodeAndCache(180, 3804, 9);

		public static string bm()
		=> eqy[181]??DecodeAndCache(181, 3813, 5);

		public static string bN()
		=> eqy[182]??DecodeAndCache(182, 3818, 10);

		public static string bn()
		=> eqy[183]??DecodeAndCache(183, 3828, 6);

		public static string bO()
		=> eqy[184]??DecodeAndCache(184, 3834, 23);

		public static string bo()
		=> eqy[185]??DecodeAndCache(185, 3857, 1);

		public static string bP()
		=> eqy[186]??DecodeAndCache(186, 3858, 8);

		public static string bp()
		=> eqy[187]??DecodeAndCache(187, 3866, 1);

		public static string bQ()
		=> eqy[188]??DecodeAndCache(188, 3867, 15);

		public static string bq()
		=> eqy[189]??DecodeAndCache(189, 3882, 5);

		public static string bR()
		=> eqy[190]??DecodeAndCache(190, 3887, 1);

		public static string br()
		=> eqy[191]??DecodeAndCache(191, 3888, 5);

		public static string bS()
		=> eqy[192]??DecodeAndCache(192, 3893, 12);

		public static string bs()
		=> eqy[193]??DecodeAndCache(193, 3905, 11);

		public static string bT()
		=> eqy[194]??DecodeAndCache(194, 3916, 7);

		public static string bt()
		=> eqy[195]??DecodeAndCache(195, 3923, 22);

		public static string bU()
		=> eqy[196]??DecodeAndCache(196, 3945, 11);

		public static string bu()
		=> eqy[197]??DecodeAndCache(197, 3956, 13);

		public static string bV()
		=> eqy[198]??DecodeAndCache(198, 3969, 12);

		public static string bv()
		=> eqy[199]??DecodeAndCache(199, 3981, 1);

		public static string bW()
		=> eqy[200]??DecodeAndCache(200, 3982, 16);

		public static string bw()
		=> eqy[201]??DecodeAndCache(201, 3998, 13);

		public static string bX()
		=> eqy[202]??DecodeAndCache(202, 4011, 18);

		public static string bx()
		=> eqy[203]??DecodeAndCache(203, 4029, 15);

		public static string bY()
		=> eqy[204]??DecodeAndCache(204, 4044, 24);

		public static string by()
		=> eqy[205]??DecodeAndCache(205, 4068, 12);

		public static string bZ()
		=> eqy[206]??DecodeAndCache(206, 4080, 34);

		public static string bz()
		=> eqy[207]??DecodeAndCache(207, 4114, 23);

		/// <summary>
		/// 69 bytes from 4137, ending at 4205, so Ca() starts at 4206.
		/// </summary>
		public static string CA()
		=> eqy[208]??DecodeAndCache(208, 4137, 69);

		public static string Ca()
		=> eqy[209]??DecodeAndCache(209, 4206, 27);

		public static string CB()
		=> eqy[210]??DecodeAndCache(210, 4233, 30);

		public static string Cb()
		=> eqy[211]??DecodeAndCache(211, 4263, 30);

		public static string CC()
		=> eqy[212]??DecodeAndCache(212, 4293, 22);

		public static string Cc()
		=> eqy[213]??DecodeAndCache(213, 4315, 26);

		public static string CD()
		=> eqy[214]??DecodeAndCache(214, 4341, 20);

		public static string Cd()
		=> eqy[215]??DecodeAndCache(215, 4361, 11);

		public static string CE()
		=> eqy[216]??DecodeAndCache(216, 4372, 37);

		public static string Ce()
		=> eqy[217]??DecodeAndCache(217, 4409, 18);

		public static string CF()
		=> eqy[218]??DecodeAndCache(218, 4427, 14);

		public static string Cf()
		=> eqy[219]??DecodeAndCache(219, 4441, 22);

		public static string CG()
		=> eqy[220]??DecodeAndCache(220, 4463, 1);

		public static string Cg()
		=> eqy[221]??DecodeAndCache(221, 4464, 9);

		public static string CH()
		=> eqy[222]??DecodeAndCache(222, 4473, 1);

		public static string Ch()
		=> eqy[223]??DecodeAndCache(223, 4474, 9);

		public static string CI()
		=> eqy[224]??DecodeAndCache(224, 4483, 9);

		public static string Ci()
		=> eqy[225]??DecodeAndCache(225, 4492, 16);

		public static string CJ()
		=> eqy[226]??DecodeAndCache(226, 4508, 20);

		public static string Cj()
		=> eqy[227]??DecodeAndCache(227, 4528, 22);

		public static string CK()
		=> eqy[228]??DecodeAndCache(228, 4550, 12);

		public static string Ck()
		=> eqy[229]??DecodeAndCache(229, 4562, 11);

		public static string CL()
		=> eqy[230]??DecodeAndCache(230, 4573, 13);

		public static string Cl()
		=> eqy[231]??DecodeAndCache(231, 4586, 10);

		public static string CM()
		=> eqy[232]??DecodeAndCache(232, 4596, 9);

		public static string Cm()
		=> eqy[233]??DecodeAndCache(233, 4605, 7);

		public static string CN()
		=> eqy[234]??DecodeAndCache(234, 4612, 1);

		public static string Cn()
		=> eqy[235]??DecodeAndCache(235, 4613, 12);

		public static string CO()
		=> eqy[236]??DecodeAndCache(236, 4625, 12);

		public static string Co()
		=> eqy[237]??DecodeAndCache(237, 4637, 28);

		public static string CP()
		=> eqy[238]??DecodeAndCache(238, 4665, 29);

		public static string Cp()
		=> eqy[239]??DecodeAndCache(239, 4694, 31);

		public static string CQ()
		=> eqy[240]??DecodeAndCache(240, 4725, 29);

		public static string Cq()
		=> eqy[241]??DecodeAndCache(241, 4754, 32);

		public static string CR()
		=> eqy[242]??DecodeAndCache(242, 4786, 141);

		/// <summary>
		/// Two long ranges sit back to back here: 4927 + 399 = 5326 is the start of CS(), and 5326
		/// + 435 = 5761 is the start of Cs(). Until each is first called, only its bytes are held,
		/// not a decoded string.
		/// </summary>
		public static string Cr()
		=> eqy[243]??DecodeAndCache(243, 4927, 399);

		public static string CS()
		=> eqy[244]??DecodeAndCache(244, 5326, 435);

		public static string Cs()
		=> eqy[245]??DecodeAndCache(245, 5761, 17);

		public static string CT()
		=> eqy[246]??DecodeAndCache(246, 5778, 7);

		public static string Ct()
		=> eqy[247]??DecodeAndCache(247, 5785, 17);

		public static string CU()
		=> eqy[248]??DecodeAndCache(248, 5802, 3);

		/// <summary>
		/// Another single-byte range, at 5805. CV() then begins at 5806.
		/// </summary>
		public static string Cu()
		=> eqy[249]??DecodeAndCache(249, 5805, 1);

		public static string CV()
		=> eqy[250]??DecodeAndCache(250, 5806, 26);

		public static string Cv()
		=> eqy[251]??DecodeAndCache(251, 5832, 26);

		public static string CW()
		=> eqy[252]??DecodeAndCache(252, 5858, 29);

		public static string Cw()
		=> eqy[253]??DecodeAndCache(253, 5887, 29);

		public static string CX()
		=> eqy[254]??DecodeAndCache(254, 5916, 20);

		public static string Cx()
		=> eqy[255]??DecodeAndCache(255, 5936, 20);

		public static string CY()
		=> eqy[256]??DecodeAndCache(256, 5956, 25);

		public static string Cy()
		=> eqy[257]??DecodeAndCache(257, 5981, 20);

		public static string CZ()
		=> eqy[258]??DecodeAndCache(258, 6001, 20);

		public static string Cz()
		=> eqy[259]??DecodeAndCache(259, 6021, 7);

		public static string cA()
		=> eqy[260]??DecodeAndCache(260, 6028, 3);

		public static string ca()
		=> eqy[261]??DecodeAndCache(261, 6031, 21);

		public static string cB()
		=> eqy[262]??DecodeAndCache(262, 6052, 17);

		public static string cb()
		=> eqy[263]??DecodeAndCache(263, 6069, 2);

		public static string cC()
		=> eqy[264]??DecodeAndCache(264, 6071, 21);

		public static string cc()
		=> eqy[265]??DecodeAndCache(265, 6092, 19);

		public static string cD()
		=> eqy[266]??DecodeAndCache(266, 6111, 14);

		public static string cd()
		=> eqy[267]??DecodeAndCache(267, 6125, 1);

		public static string cE()
		=> eqy[268]??DecodeAndCache(268, 6126, 7);

		public static string ce()
		=> eqy[269]??DecodeAndCache(269, 6133, 13);

		public static string cF()
		=> eqy[270]??DecodeAndCache(270, 6146, 19);

		public static string cf()
		=> eqy[271]??DecodeAndCache(271, 6165, 16);

		/// <summary>
		/// 73 bytes from 6181, so cg() starts at 6254. After the first call the slot is non-null,
		/// and the bytes are not read again for this accessor.
		/// </summary>
		public static string cG()
		=> eqy[272]??DecodeAndCache(272, 6181, 73);

		public static string cg()
		=> eqy[273]??DecodeAndCache(273, 6254, 37);

		public static string cH()
		=> eqy[274]??DecodeAndCache(274, 6291, 43);

		public static string ch()
		=> eqy[275]??DecodeAndCache(275, 6334, 53);

		public static string cI()
		=> eqy[276]??DecodeAndCache(276, 6387, 47);

		public static string ci()
		=> eqy[277]??DecodeAndCache(277, 6434, 47);

		public static string cJ()
		=> eqy[278]??DecodeAndCache(278, 6481, 43);

		public static string cj()
		=> eqy[279]??DecodeAndCache(279, 6524, 8);

		public static string cK()
		=> eqy[280]??DecodeAndCache(280, 6532, 1);

		public static string ck()
		=> eqy[281]??DecodeAndCache(281, 6533, 12);

		public static string cL()
		=> eqy[282]??DecodeAndCache(282, 6545, 6);

		public static string cl()
		=> eqy[283]??DecodeAndCache(283, 6551, 6);

		public static string cM()
		=> eqy[284]??DecodeAndCache(284, 6557, 12);

		public static string cm()
		=> eqy[285]??DecodeAndCache(285, 6569, 14);

		public static string cN()
		=> eqy[286]??DecodeAndCache(286, 6583, 27);

		public static string cn()
		=> eqy[287]??DecodeAndCache(287, 6610, 21);

		public static string cO()
		=> eqy[288]??DecodeAndCache(288, 6631, 1);

		public static string co()
		=> eqy[289]??DecodeAndCache(289, 6632, 21);

		public static string cP()
		=> eqy[290]??DecodeAndCache(290, 6653, 23);

		public static string cp()
		=> eqy[291]??DecodeAndCache(291, 6676, 21);

		public static string cQ()
		=> eqy[292]??DecodeAndCache(292, 6697, 27);

		public static string cq()
		=> eqy[293]??DecodeAndCache(293, 6724, 26);

		public static string cR()
		=> eqy[294]??DecodeAndCache(294, 6750, 35);

		public static string cr()
		=> eqy[295]??DecodeAndCache(295, 6785, 29);

		public static string cS()
		=> eqy[296]??DecodeAndCache(296, 6814, 28);

		public static string cs()
		=> eqy[297]??DecodeAndCache(297, 6842, 28);

		public static string cT()
		=> eqy[298]??DecodeAndCache(298, 6870, 16);

		public static string ct()
		=> eqy[299]??DecodeAndCache(299, 6886, 16);

		public static string cU()
		=> eqy[300]??DecodeAndCache(300, 6902, 25);

		public static string cu()
		=> eqy[301]??DecodeAndCache(301, 6927, 4);

		public static string cV()
		=> eqy[302]??DecodeAndCache(302, 6931, 2);

		public static string cv()
		=> eqy[303]??DecodeAndCache(303, 6933, 5);

		public static string cW()
		=> eqy[304]??DecodeAndCache(304, 6938, 5);

		public static string cw()
		=> eqy[305]??DecodeAndCache(305, 6943, 6);

		public static string cX()
		=> eqy[306]??DecodeAndCache(306, 6949, 1);

		public static string cx()
		=> eqy[307]??DecodeAndCache(307, 6950, 41);

		public static string cY()
		=> eqy[308]??DecodeAndCache(308, 6991, 9);

		public static string cy()
		=> eqy[309]??DecodeAndCache(309, 7000, 5);

		public static string cZ()
		=> eqy[310]??DecodeAndCache(310, 7005, 28);

		/// <summary>
		/// 74 bytes from 7033, ending at 7106, so DA() starts at 7107.
		/// </summary>
		public static string cz()
		=> eqy[311]??DecodeAndCache(311, 7033, 74);

		public static string DA()
		=> eqy[312]??DecodeAndCache(312, 7107, 14);

		public static string Da()
		=> eqy[313]??DecodeAndCache(313, 7121, 1);

		public static string DB()
		=> eqy[314]??DecodeAndCache(314, 7122, 8);

		public static string Db()
		=> eqy[315]??DecodeAndCache(315, 7130, 19);

		public static string DC()
		=> eqy[316]??DecodeAndCache(316, 7149, 15);

		public static string Dc()
		=> eqy[317]??DecodeAndCache(317, 7164, 6);

		public static string DD()
		=> eqy[318]??DecodeAndCache(318, 7170, 12);

		public static string Dd()
		=> eqy[319]??DecodeAndCache(319, 7182, 8);

		public static string DE()
		=> eqy[320]??DecodeAndCache(320, 7190, 15);

		public static string De()
		=> eqy[321]??DecodeAndCache(321, 7205, 7);

		public static string DF()
		=> eqy[322]??DecodeAndCache(322, 7212, 14);

		public static string Df()
		=> eqy[323]??DecodeAndCache(323, 7226, 8);

		public static string DG()
		=> eqy[324]??DecodeAndCache(324, 7234, 17);

		public static string Dg()
		=> eqy[325]??DecodeAndCache(325, 7251, 10);

		public static string DH()
		=> eqy[326]??DecodeAndCache(326, 7261, 17);

		public static string Dh()
		=> eqy[327]??DecodeAndCache(327, 7278, 9);

		public static string DI()
		=> eqy[328]??DecodeAndCache(328, 7287, 20);

		public static string Di()
		=> eqy[329]??DecodeAndCache(329, 7307, 11);

		public static string DJ()
		=> eqy[330]??DecodeAndCache(330, 7318, 15);

		public static string Dj()
		=> eqy[331]??DecodeAndCache(331, 7333, 17);

		public static string DK()
		=> eqy[332]??DecodeAndCache(332, 7350, 10);

		public static string Dk()
		=> eqy[333]??DecodeAndCache(333, 7360, 16);

		public static string DL()
		=> eqy[334]??DecodeAndCache(334, 7376, 19);

		public static string Dl()
		=> eqy[335]??DecodeAndCache(335, 7395, 13);

		public static string DM()
		=> eqy[336]??DecodeAndCache(336, 7408, 20);

		public static string Dm()
		=> eqy[337]??DecodeAndCache(337, 7428, 10);

		public static string DN()
		=> eqy[338]??DecodeAndCache(338, 7438, 22);

		public static string Dn()
		=> eqy[339]??DecodeAndCache(339, 7460, 5);

		public static string DO()
		=> eqy[340]??DecodeAndCache(340, 7465, 12);

		public static string Do()
		=> eqy[341]??DecodeAndCache(341, 7477, 11);

		public static string DP()
		=> eqy[342]??DecodeAndCache(342, 7488, 14);

		/// <summary>
		/// Two bytes at 7502, with DQ() following at 7504.
		/// </summary>
		public static string Dp()
		=> eqy[343]??DecodeAndCache(343, 7502, 2);

		public static string DQ()
		=> eqy[344]??DecodeAndCache(344, 7504, 9);

		public static string Dq()
		=> eqy[345]??DecodeAndCache(345, 7513, 13);

		public static string DR()
		=> eqy[346]??DecodeAndCache(346, 7526, 15);

		public static string Dr()
		=> eqy[347]??DecodeAndCache(347, 7541, 11);

		public static string DS()
		=> eqy[348]??DecodeAndCache(348, 7552, 15);

		public static string Ds()
		=> eqy[349]??DecodeAndCache(349, 7567, 11);

		public static string DT()
		=> eqy[350]??DecodeAndCache(350, 7578, 17);

		public static string Dt()
		=> eqy[351]??DecodeAndCache(351, 7595, 9);

		public static string DU()
		=> eqy[352]??DecodeAndCache(352, 7604, 16);

		public static string Du()
		=> eqy[353]??DecodeAndCache(353, 7620, 11);

		/// <summary>
		/// Last slot, 354, and last range, bytes 7631 through 7648. This accessor sets the minimum
		/// sizes of both arrays at 355 slots and 7649 bytes. A string appended after it would take
		/// slot 355 and offset 7649, and eqy would then need at least 356 elements and eqx at least
		/// 7649 plus that string's byte length.
		/// </summary>
		public static string DV()
		=> eqy[354]??DecodeAndCache(354, 7631, 18);
	}
}
