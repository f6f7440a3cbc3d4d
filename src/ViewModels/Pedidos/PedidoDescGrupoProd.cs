/*
 * Builds an editable list of discount or surcharge values, one per product group and origin pair
 * of an order item. On OK it checks each value against stored limits and then writes the values
 * back. The constructor reads all PRODORIG rows once and, for each pair from
 * DescontosPorGrupoDeProdutos, looks up the group and its current value. Each row is keyed by the
 * discount record's Guid. OK clears the stored group discounts, reapplies the row values, runs
 * CalculaTotal and pops the modal; cancel only pops it.
 */
using System.Collections.Generic;
using commerce.DB;
using System;
using System.Data;
using Newtonsoft.Json;
using commerce.Models;

using commerce.Services;
using System.Runtime.InteropServices;
using System.Net.Http;
using Newtonsoft.Json.Serialization;
using System.Net.Http.Headers;
using System.Linq;
using commerce.Resources;
using commerce.Util;

using commerce.Infrastructure.SQLite;
using commerce.Models.Pedidos;
using commerce.Infrastructure;
using Nextdata.Extensions;

namespace commerce.ViewModels.Pedidos
{
    public class PedidoDescGrupoProd : Base
    {
        /// <summary>
        /// Item1 is the PRODGRPDESC id and Item2 the label. Item3 is the edited value, which the OK
        /// checks treat as a discount when positive and a surcharge when negative. Item4 is always
        /// 99.
        /// </summary>
        public List<commerce.Infrastructure.Tuple<Guid, string, decimal, decimal>> ItemsSource { get; set; } = new List<commerce.Infrastructure.Tuple<Guid, string, decimal, decimal>>();
        private PedidoSubpedido Subpedido;
        internal PedidoDescGrupoProd(int idPedItem)
        {
            Subpedido = global::A.S.Instance.H().A(idPedItem);
            ShowToolbarOkCommand = true;
            ShowToolbarCancelCommand = true;
            var list = Subpedido.DescontosPorGrupoDeProdutos();
            SQLiteConnectionWithLock universe = Database.GetConnection(false);
            List<PRODORIG> allgeolocalization;
            // Origins are read once and searched in memory, while groups are found by key inside
            // the loop.
            using (universe.Lock())
                allgeolocalization = universe.Table<PRODORIG>().ToList();
            foreach (var GrpDescItm in list)
            {
                PRODGRUPO grupo;
                decimal discTotalVal = 0;
                var origem = allgeolocalization?.Find(d => d.PRODORIG_ID == GrpDescItm.Key.Item2);
                using (universe.Lock())
                    grupo = universe.Find<PRODGRUPO>(GrpDescItm.Key.Item1);
                // The value stays 0 if the group or the origin is missing.
                if (grupo != null && origem != null)
                    discTotalVal = Subpedido.buscaValorDescontoProduto(grupo.PRODGRUPO_ID, origem.PRODORIG_ID);
                // A found origin whose id is not 99 gives a "group - origin" label. Otherwise only
                // the group's description is shown, or the not-available text when there is no
                // group.
                if (origem != null && GrpDescItm.Key.Item2.ToLong() != 99)
                    ItemsSource.Add(new commerce.Infrastructure.Tuple<Guid, string, decimal, decimal>(
                       GrpDescItm.Value,
                       String.Join(" - ", new string[] { grupo?.DESCRICAO ?? aka.bje.G(), origem?.DESCRICAO ?? aka.bje.G() }),
                       discTotalVal,
                       99));
                else
                    ItemsSource.Add(new commerce.Infrastructure.Tuple<Guid, string, decimal, decimal>(
                      GrpDescItm.Value,
                      grupo?.DESCRICAO ?? AppResources.naodisponivel,
                      discTotalVal,
                      99));
            }
        }
        
        protected async override void Toolbar_OkCommand(object args)
        {
            if (!AcquireTapLock())
                return;
            var descontos = Subpedido.DescontosPorGrupoDeProdutos();
            var GrpDescGuid = descontos.Select(d => d.Value).ToList();
            List<PRODGRPDESC> PRODGRPDESC;
            SQLiteConnectionWithLock universe = Database.GetConnection(false);
            using (universe.Lock())
                PRODGRPDESC = universe.Table<PRODGRPDESC>().Where(d => GrpDescGuid.Contains(d.PRODGRPDESC_ID)).ToList();
            foreach (var Desc in ItemsSource)
            {
                // Example: a value of 12 against a DESCMAX of 10 fails here, and -5 against an
                // ACRESCMAX of 3 fails the next check. The first failing row aborts the save
                // before anything is changed.
                if (Desc.Item3 > 0 && Desc.Item3 > PRODGRPDESC.Find(d => d.PRODGRPDESC_ID == Desc.Item1).DESCMAX)
                {
                    await B().DisplayAlert(AppResources.Atencao, AppResources.PedDescGrpMaiorPerm, AppResources.Ok);
                    ReleaseTapLock();
                    return;
                }
                else if (Desc.Item3 < 0 && -Desc.Item3 > PRODGRPDESC.Find(d => d.PRODGRPDESC_ID == Desc.Item1).ACRESCMAX)
                {
                    await B().DisplayAlert(AppResources.Atencao, AppResources.PedAcresGrpMaiorPerm, AppResources.Ok);
                    ReleaseTapLock();
                    return;
                }
            }
            // Stored values are cleared first, then each pair gets the value of the row whose Guid
            // matches.
            Subpedido.limpaDescontosGrpProd();
            foreach (var desc in descontos)
            {
                foreach (var it in ItemsSource)
                    if (it.Item1 == desc.Value)
                        Subpedido.atribuiDescontosGrpProd(desc.Key.Item1, desc.Key.Item2, desc.Value, it.Item3);
            }
            global::A.S.Instance.CalculaTotal();
            await a().PopModalAsync();
            ReleaseTapLock();
        }
    
        protected async override void Toolbar_CancelCommand(object args)
        {
            if (!AcquireTapLock())
                return;
            await a().PopModalAsync();
            ReleaseTapLock();
        }
    
    }
}
