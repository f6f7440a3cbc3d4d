using System.Linq;
using commerce.DB;

namespace commerce.ViewModels.Pedidos
{
    /// <summary>
    /// After an order or quote is saved and its session released: the visit it was taken in (the
    /// ID_VISITA grava wrote on the header of the order or quote saved last) records the saved
    /// order, as the visit and order lists expect.
    /// </summary>
    internal static class PosGravacao
    {
        internal static void Executar()
        {
            var conn = Util.Database.GetConnection();
            using (conn.Lock())
            {
                const string sql = "SELECT * FROM {0} WHERE __ATTRIB__ <> ? ORDER BY DATA DESC LIMIT 1";
                PEDIDO pedido = new PEDIDO[] { conn.Query<PEDIDO>(string.Format(sql, nameof(PEDIDO)), SQLiteObject.enuAttrib.Removed).FirstOrDefault(),
                    conn.Query<ORCAMENT>(string.Format(sql, nameof(ORCAMENT)), SQLiteObject.enuAttrib.Removed).FirstOrDefault() }
                    .Where(p => p != null).OrderByDescending(p => p.DATA).FirstOrDefault();
                var visita = pedido == null ? null : conn.Find<VISITA>(pedido.ID_VISITA);
                if (visita == null)
                    return;
                visita.ID_PEDIDO = pedido.PEDIDO_ID;
                conn.InsertOrReplace(visita);
            }
        }
    }
}
