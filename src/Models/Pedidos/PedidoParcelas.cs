using System;
using Nextdata.Extensions;
using commerce.DB;
using commerce.Resources;
using commerce.Infrastructure;
using commerce.Sincronizer;
using commerce.ViewModels;
using System.Collections.Generic;
using System.Linq;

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
    }
}
