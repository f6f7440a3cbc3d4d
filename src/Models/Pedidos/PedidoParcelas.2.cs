using commerce.DB;
using System;
using System.Collections.Generic;
using System.Linq;

namespace commerce.Models.Pedidos
{
    internal class PedidoParcelas : IEnumerable<PedidoParcela>
    {
        #region Propriedades

        internal int Filial_ID { get; private set; }

        #endregion

        #region Construtores

        internal PedidoParcelas(int filialID)
        {
            this.Filial_ID = filialID;
        }

        #endregion

        #region Interface IEnumerable

        public IEnumerator<PedidoParcela> GetEnumerator()
        {
            // Parcels live in one shared list; this view filters it by branch id on every
            // enumeration.
            return S.Instance.ParcelasPedido().Where(x => x.Subpedido == this.Filial_ID).GetEnumerator();
        }

        System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
        {
            return S.Instance.ParcelasPedido().Where(x => x.Subpedido == this.Filial_ID).GetEnumerator();
        }

        internal void AdicionarParcelas(COND_PGTO condicao_pagamento, decimal total, bool parcelas_a_partir_de_hoje, List<DateTime> datas_devidas = null)
        {
            // Snapshot with ToList first, since removing from the shared list while enumerating
            // the filtered view would break the enumerator.
            foreach (var item in this.ToList())
            {
                S.Instance.ParcelasPedido().Remove(item);
            }

            // All existing parcels of this branch are replaced, never merged.
            foreach (var item in this.GetParcelas(condicao_pagamento, total, parcelas_a_partir_de_hoje, datas_devidas))
            {
                S.Instance.ParcelasPedido().Add(item);
            }
        }

        internal List<PedidoParcela> GetParcelas(COND_PGTO condicao_pagamento,
                                                decimal total,
                                                bool parcelas_a_partir_de_hoje,
                                                List<DateTime> datas_devidas = null)
        {
            var parcelasPedido = new List<PedidoParcela>();

            if (condicao_pagamento != null)
            {
                List<Infrastructure.Tuple<Guid, short, short, short>> PGTO_PARCEL;
                var conn = commerce.Util.Database.GetConnection();

                using (conn.Lock())
                {
                    // Item1 is the period type passed to IncDate, Item2 the amount of periods,
                    // Item3 the due day; rows come back without an ORDER BY, so their order is not
                    // guaranteed.
                    PGTO_PARCEL = (from p in conn.Query<Infrastructure.Tuple<Guid, short, short, short>>(
                                        "SELECT PGTO_PARCEL.COND_PGTO_ID, PGTO_PARCEL.QTD_DIAS, PGTO_PARCEL.QTD_PARCEL, PGTO_PARCEL.ORDEM FROM PGTO_PARCEL WHERE PGTO_PARCEL.COND_PGTO_ID = ?", condicao_pagamento.COND_PGTO_ID)
                                       select p)
                                       .ToList();
                }

                var total_parcelas = (decimal)0;
                var valor_calculado_parcelas = (decimal)0;

                // Caso a existencia de datas_devidas seja nula significa que o pedido utiliza a condicao de pagamento
                // ou se utiliza as datas pre-definidas mas as mesmas estão vazias então é forçado a utilizar a condicao
                // de pagamento.
                if (datas_devidas == null)
                {
                    // Given dates are used only when their count matches the condition's parcel
                    // count; otherwise dates are recomputed from today.
                    parcelas_a_partir_de_hoje = true;
                }
                else if (datas_devidas.Count == 0)
                {
                    parcelas_a_partir_de_hoje = true;
                }
                // A condicao pode ser alterada após existir datas pré - definidas então
                // na parcelas_a_partir_de_hoje acaba sendo true e alterando a quantidade de parcelas automaticamente
                else if (PGTO_PARCEL.Count != datas_devidas.Count)
                {
                    parcelas_a_partir_de_hoje = true;
                }

                // quem tem parcela deverá utilizar esse cálculo para gerar as parcelas.
                if (PGTO_PARCEL.Count > 0)
                {
                    // Truncates each share to cents, not rounds: total 100.00 over 3 gives 33.33,
                    // 33.33, then 33.34 for the last.
                    total_parcelas = (decimal)((int)((new decimal(100) * total) / PGTO_PARCEL.Count)) / 100;
                    // Starts from the full total and subtracts each share, so the last parcel
                    // absorbs the truncation remainder and the parcels always sum to total.
                    valor_calculado_parcelas = total;

                    // faz desconsiderar o ultimo valor calculado, pois o mesmo poderá ser igual ao informado pelo PGTO_PARCEL.QTD_PARCEL
                    for (var i = 0; i < PGTO_PARCEL.Count - 1; i++)
                    {
                        // Caso as datas não devam ser utilizadas e sim as datas pré-definidas
                        // portanto utiliza a quantidade de dias da condicao de pagamento.
                        if (parcelas_a_partir_de_hoje)
                        {
                            parcelasPedido.Add(new PedidoParcela(
                                                this.IncDate(DateTime.Today, PGTO_PARCEL[i].Item1, PGTO_PARCEL[i].Item2, PGTO_PARCEL[i].Item3),
                                                total_parcelas,
                                                this.Filial_ID));
                        }
                        else
                        {
                            parcelasPedido.Add(new PedidoParcela(datas_devidas[i], total_parcelas, this.Filial_ID));
                        }
                        valor_calculado_parcelas -= total_parcelas;
                    }

                    if (parcelas_a_partir_de_hoje)
                    {
                        parcelasPedido.Add(new PedidoParcela(this.IncDate(DateTime.Today,
                                                                          PGTO_PARCEL[PGTO_PARCEL.Count - 1].Item1,
                                                                          PGTO_PARCEL[PGTO_PARCEL.Count - 1].Item2,
                                                                          PGTO_PARCEL[PGTO_PARCEL.Count - 1].Item3),
                                                        valor_calculado_parcelas,
                                                        this.Filial_ID));
                    }
                    else
                    {
                        // Safe index because the count check above guarantees datas_devidas has
                        // exactly PGTO_PARCEL.Count entries here.
                        parcelasPedido.Add(new PedidoParcela(datas_devidas[PGTO_PARCEL.Count - 1], valor_calculado_parcelas, this.Filial_ID));
                    }
                }
                else
                {
                    // sem parcelas, por padrão 01 dia após a data
                    parcelasPedido.Add(new PedidoParcela(DateTime.Today.AddDays(1), total, this.Filial_ID));
                }
            }
            else
            {
                // sem parcelas, por padrão 01 dia após a data
                parcelasPedido.Add(new PedidoParcela(DateTime.Today.AddDays(1), total, this.Filial_ID));
            }

            return parcelasPedido;
        }

        /// <summary>
        /// Unknown type ids return the date unchanged.
        /// </summary>
        protected DateTime IncDate(DateTime data, Guid TIPO, int numeroDias, int vencimento = 1)
        {
            var sRetorno = data;

            switch (TIPO.ToString())
            {
                case "1D3F132774F4AA51BDAB4E28EB1AC02D":
                    sRetorno = data.AddDays(numeroDias);
                    break;
                case "ADEC5563C4D8FD428342623EC83123C6":
                    sRetorno = data.AddDays(numeroDias * 7);
                    break;

                case "B597702A0F15F48FAA484AE136C5C7C2":
                    sRetorno = data.AddMonths(numeroDias);
                    // When the target month is shorter, AddMonths clamps the day; this then steps
                    // back to the last day of the previous month, e.g. 31 Jan plus 1 month gives
                    // 28 Feb, then 31 Jan.
                    if (sRetorno.Day != data.Day)
                    {
                        sRetorno = sRetorno.AddDays(-sRetorno.Day);
                    }
                    break;
                case "CD16BDFAD029F14890319102314BE814":
                    // Counts months from the first of the current month, then moves to the due
                    // day: vencimento 10 from 20 Mar with 1 month gives 10 Apr.
                    sRetorno = (new DateTime(data.Year, data.Month, 1)).AddMonths(numeroDias);
                    sRetorno = sRetorno.AddDays(vencimento - 1);
                    // Unless the due day equals today's day, the date is pulled back to the last
                    // day of the preceding month, so 10 Apr above becomes 31 Mar.
                    if (sRetorno.Day != data.Day)
                    {
                        sRetorno = sRetorno.AddDays(-sRetorno.Day);
                    }
                    break;
            }

            return sRetorno;
        }

        #endregion
    }
}
