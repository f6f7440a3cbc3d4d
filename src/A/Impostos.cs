/*
 * Reads the COFINS and PIS rates from the IMPOSTO table the first time either property is read,
 * then returns the cached values on later reads.
 */
using commerce.DB;
using commerce.Util;

namespace A
{
    internal class Impostos
    {
        private decimal cofins;
        public decimal COFINS
        {
            get
            {
                Carregar();
                return cofins;
            }
            private set { cofins = value; }
        }

        private decimal pis;
        public decimal PIS
        {
            get
            {
                Carregar();
                return pis;
            }
            private set { pis = value; }
        }

        private bool carregado;

        internal void Carregar()
        {
            if (carregado) return;

            // The flag is set before the query runs, so a load that fails is not tried again and
            // both rates stay 0.
            carregado = true;

            var db = Database.GetConnection(false);
            using (db.Lock(aka.bje.MT()))
            {
                foreach (var item in db.Table<IMPOSTO>())
                {
                    // Rows that match neither name are ignored. If several rows match one name,
                    // the last row read wins.
                    if (item.NOME == aka.bje.Mt())
                        COFINS = item.VALOR;
                    else if (item.NOME == aka.bje.MU())
                        PIS = item.VALOR;
                }
            }
        }
    }
}
