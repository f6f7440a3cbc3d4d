// The order session (A.S) keeps the short name S in every file that also imports
// commerce.Resources; the messages page reads this class as res:S and its own alias.
global using S = A.S;

namespace commerce.Resources
{
    /// <summary>
    /// Names the messages page reads through x:Static (binding paths, setting keys, icons, texts)
    /// and its code-behind reads too. Each reads only its own cache slot; the slots are never
    /// filled, so each fails at run time as the aka.bje accessors do. The page reads i for a
    /// FontSize (a double), so it is typed object, which XamlC hands on unconverted.
    /// </summary>
    static class S
    {
        static string[] eqy;
        public static string cW => eqy[0];
        public static string Oa => eqy[1];
        public static string OB => eqy[2];
        public static string Ob => eqy[3];
        public static string OC => eqy[4];
        public static string Oc => eqy[5];
        public static string cK => eqy[6];
        public static string MostrarExcluirPedido => eqy[7];
        public static string OD => eqy[8];
        public static string Od => eqy[9];
        public static string OE => eqy[10];
        public static string fM => eqy[11];
        public static string Oe => eqy[12];
        public static string OF => eqy[13];
        public static string Of => eqy[14];
        public static string OG => eqy[15];
        public static string Og => eqy[16];
        public static string OH => eqy[17];
        public static string Iv => eqy[18];
        public static string aCF => eqy[19];
        public static string aCf => eqy[20];
        public static string aCG => eqy[21];
        public static string H => eqy[22];
        public static string h => eqy[23];
        public static string aCg => eqy[24];
        public static object i => eqy[25];
        public static string k => eqy[26];
        public static string L => eqy[27];
        public static string l => eqy[28];
        public static string Oh => eqy[29];
        public static string OI => eqy[30];
        public static string Oi => eqy[31];
        public static string OJ => eqy[32];
        public static string gn => eqy[33];
        public static string Oj => eqy[34];
        public static string OK => eqy[35];
        public static string Ok => eqy[36];
        public static string OL => eqy[37];
        public static string Ol => eqy[38];
        public static string OM => eqy[39];
        public static string Om => eqy[40];
        public static string ON => eqy[41];
        public static string aCH => eqy[42];
        public static string MostrarCancelarPedido => eqy[43];
        public static string setcor => eqy[44];
        public static string M => eqy[45];
    }
}
