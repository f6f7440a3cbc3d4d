using System;
using Nextdata.Extensions;
using commerce.DB;
using commerce.Resources;
using commerce.Infrastructure;
using commerce.Sincronizer;
using commerce.ViewModels;
using System.Collections.Generic;
using System.Linq;
using A;

namespace commerce.Models.Pedidos
{
    /// <summary>
    /// A parcela with no arguments starts with an unset date, a zero amount and subpedido 1.
    /// </summary>
    public class PedidoParcela : Base
    {
        private DateTime _Data;
        private decimal _Valor;
        private int _Subpedido;

        public PedidoParcela()
        {
            Data = DateTime.MinValue;
            Valor = decimal.Zero;
            Subpedido = 1;
        }

        public PedidoParcela(DateTime d, decimal v, int s)
        {
            Data = d;
            Valor = v;
            Subpedido = s;
        }

        public DateTime Data { get { return _Data; } set { _Data = value; this.NotifyOfPropertyChange(PEDIDO_PARCELA.DATAColumn); } }
        public decimal Valor { get { return _Valor; } set { _Valor = value; this.NotifyOfPropertyChange(PEDIDO_PARCELA.VALORColumn); } }
        public int Subpedido { get { return _Subpedido; } set { _Subpedido = value; this.NotifyOfPropertyChange(PEDIDO_PARCELA.SUBPEDIDOColumn); } }

		/// <summary>
		/// All three record types are built as PEDIDO_PARCELA, so each must be PEDIDO_PARCELA or
		/// derive from it, or the cast fails; any other T throws.
		/// </summary>
		internal T ToRegistro<T>() where T : class, new()
        {
			if(typeof(T) == typeof(PEDIDO_PARCELA_BCK) || typeof(T) == typeof(PEDIDO_PARCELA) || typeof(T) == typeof(ORCAMENT_PARCELA))
			{
				var retorno = (PEDIDO_PARCELA)(object)new T();

				retorno.VALOR = this.Valor;
				retorno.DATA = this.Data;
				retorno.SUBPEDIDO = this.Subpedido;

				return (T)(object)(retorno);
			}

			throw new NotImplementedException();
        }

		public static implicit operator PedidoParcela(PEDIDO_PARCELA p)
		{
			return new PedidoParcela { Valor = p.VALOR, Data = p.DATA, Subpedido = p.SUBPEDIDO };
		}
    }

    /// <summary>
    /// List of instalments; Add, Clear and Remove also update the local order backup.
    /// </summary>
    public class PedidoParcelas : Base, IList<PedidoParcela>
    {
        private List<PedidoParcela> _;

        public PedidoParcelas()
        {
            _ = new List<PedidoParcela>();
        }

        internal int Filial_ID { get; private set; }

        /// <summary>
        /// The parcels of one sub-order (branch): AdicionarParcelas replaces, in the order's list
        /// S.Instance.ParcelasPedido(), the parcels with this number.
        /// </summary>
        internal PedidoParcelas(int filialID) : this()
        {
            this.Filial_ID = filialID;
        }

        public PedidoParcela this[int index]
        {
            get
            {
                return this._[index];
            }

            set
            {
                this._[index] = value;
            }
        }

        public int Count => this._.Count;

        public bool IsReadOnly => ((IList<PedidoParcela>)this._).IsReadOnly;

	    /// <summary>
	    /// The item is added to the list before it is written to the backup; a failure in
	    /// InsertParcela leaves the list and the backup out of step.
	    /// </summary>
	    public void Add(PedidoParcela item)
        {
            this._.Add(item);
            PedidoBck.InsertParcela(item.ToRegistro<PEDIDO_PARCELA_BCK>());
        }

        public void Clear()
        {
            this._.Clear();
            PedidoBck.ClearParcelas();
        }

        public bool Contains(PedidoParcela item)
        {
            return this._.Contains(item);
        }

        public void CopyTo(PedidoParcela[] array, int arrayIndex)
        {
            this._.CopyTo(array, arrayIndex);
        }

        public IEnumerator<PedidoParcela> GetEnumerator()
        {
            return (IEnumerator<PedidoParcela>)this._.GetEnumerator();
        }

        public int IndexOf(PedidoParcela item)
        {
            return this._.IndexOf(item);
        }

        /// <summary>
        /// Insert and the indexer setter do not touch the backup.
        /// </summary>
        public void Insert(int index, PedidoParcela item)
        {
            this._.Insert(index, item);
        }

        public bool Remove(PedidoParcela item)
        {
            bool retorno = this._.Remove(item);
            // The backup is deleted by the UTC date of the parcela even when it was not found in
            // the list, so two parcelas with the same date share one key.
            PedidoBck.DeleteParcela(item.Data.ToUniversalTime());
            
			return retorno;
        }

        /// <summary>
        /// Goes through Remove so that the backup is updated as well.
        /// </summary>
        public void RemoveAt(int index)
        {
            var x = this._[index];
            this.Remove(x);
        }

        System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
        {
            return this._.GetEnumerator();
        }

        internal void AdicionarParcelas(COND_PGTO condicao_pagamento, decimal total, bool parcelas_a_partir_de_hoje, List<DateTime> datas_devidas = null)
        {
            // Snapshot with ToList first, since removing from the shared list while enumerating
            // its filtered view would break the enumerator.
            foreach (var item in S.Instance.ParcelasPedido().Where(x => x.Subpedido == this.Filial_ID).ToList())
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
                    // The condition's due dates are its VENC_COND_PGTO rows: Item1 is the period
                    // type passed to IncDate, Item2 the amount of periods, Item3 the due day; rows
                    // come back without an ORDER BY, so their order is not guaranteed.
                    PGTO_PARCEL = (from p in conn.Query<Infrastructure.Tuple<Guid, short, short, short>>(
                                        "SELECT ID_VENC_TIPO_REP AS Item1, QUANTREP AS Item2, DIA_MES AS Item3, ORDEM AS Item4 FROM VENC_COND_PGTO WHERE ID_COND_PGTO = ?", condicao_pagamento.COND_PGTO_ID)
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

            // The type ids are compared as 32 upper-case hex digits (Guid.ToString() alone gives
            // lower case with dashes, which matched no case).
            switch (TIPO.ToString("N").ToUpperInvariant())
            {
                case "1D3F132774F4AA51BDAB4E28EB1AC02D":
                    sRetorno = data.AddDays(numeroDias);
                    break;
                case "ADEC5563C4D8FD428342623EC83123C6":
                    sRetorno = data.AddDays(numeroDias * 7);
                    break;

                case "B597702A0F15F48FAA484AE136C5C7C2":
                    sRetorno = (new DateTime(data.Year, data.Month, 1)).AddMonths(numeroDias).AddDays(data.Day - 1);
                    // When the target month is shorter, the day spills into the next month and is
                    // pulled back to the target month's last day: 31 Jan plus 1 month gives 28 Feb.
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
                    // A due day past the month's end spills into the next month and is pulled
                    // back to the month's last day: vencimento 31 with April gives 30 Apr.
                    if (sRetorno.Day != vencimento)
                    {
                        sRetorno = sRetorno.AddDays(-sRetorno.Day);
                    }
                    break;
            }

            return sRetorno;
        }
    }
}
