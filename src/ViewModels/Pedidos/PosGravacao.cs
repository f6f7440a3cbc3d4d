using System.Linq;
using commerce.DB;
using commerce.ViewModels.Rotas;

namespace commerce.ViewModels.Pedidos
{
    /// <summary>
    /// After an order or quote is saved and its session released: the visit it was taken in (the
    /// one Atendimento handed to the session) records the saved order, as the visit and order
    /// lists expect, and no further order belongs to that visit.
    /// </summary>
    internal static class PosGravacao
    {
        internal static void Executar()
        {
            var visita = Atendimento.Instance.Visita;
            Atendimento.Instance.Visita = null;
            if (visita == null)
                return;
            var conn = Util.Database.GetConnection();
            using (conn.Lock())
            {
                const string sql = "SELECT * FROM {0} WHERE ID_VISITA = ? AND __ATTRIB__ <> ?";
                PEDIDO pedido = conn.Query<PEDIDO>(string.Format(sql, nameof(PEDIDO)), visita.VISITA_ID, SQLiteObject.enuAttrib.Removed).FirstOrDefault()
                    ?? conn.Query<ORCAMENT>(string.Format(sql, nameof(ORCAMENT)), visita.VISITA_ID, SQLiteObject.enuAttrib.Removed).FirstOrDefault();
                if (pedido == null)
                    return;
                visita.ID_PEDIDO = pedido.PEDIDO_ID;
                conn.InsertOrReplace(visita);
            }
        }
    }
}
