/*
 * Reads a product's stock quantity from the local database, either as a decimal or as text cut to
 * the terminal's configured number of quantity decimals.
 */
using System;
using System.Linq;
using commerce.DB;
using commerce.Infrastructure.SQLite;
using Nextdata.Extensions;
using commerce.Terminal;

namespace commerce.Util
{
    class Estoque
    {
        public static string leEstoqueStr(Guid produtoid)
        {
            // The digit count comes from the terminal parameters, so the text follows the quantity
            // precision set for this terminal.
            int digits = TerminalParams.Instance.getInt(Configurations.QUANTITY_DECIMAL);
            return leEstoque(produtoid).TruncateDigits(digits).ToString();
        }
        #region leEstoque
        /// <summary>
        /// Retorna o valor do estoque do produto selecionado.
        /// </summary>
        /// <param name="produtoid"></param>
        /// <returns></returns>
        public static decimal leEstoque(Guid produtoid)
        {
            SQLiteConnectionWithLock conn = Database.GetConnection(false);
            using (conn.Lock())
            {
                // The shared connection lock is held for the query. With several rows for the
                // product the first one returned is used, and with none the result is 0.
                var res = conn.Table<ESTOQUE>().Where(x => x.ID_PRODUTO == produtoid).ToList();
                if (res.Count > 0)
                {
                    return res[0].QUANT;
                }
                return 0;
            }

        }
        #endregion
    }
}
