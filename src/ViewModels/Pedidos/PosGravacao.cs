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
                PEDIDO pedido = conn.Table<PEDIDO>().Where(p => p.ID_VISITA == visita.VISITA_ID).FirstOrDefault()
                    ?? conn.Table<ORCAMENT>().Where(p => p.ID_VISITA == visita.VISITA_ID).FirstOrDefault();
                if (pedido == null)
                    return;
                visita.ID_PEDIDO = pedido.PEDIDO_ID;
                conn.InsertOrReplace(visita);
            }
        }
    }
}
