/*
 * Holds an order's carrier and freight choice. Each setter raises a property change under its
 * SIS_PEDIDO_* key. ToString joins the carrier's NOME and the freight's DESCRICAO, skipping nulls,
 * and falls back to AppResources.nenhum when both are null.
 */
using Nextdata.Extensions;
using commerce.DB;
using commerce.Resources;
using commerce.Sincronizer;

namespace commerce.Models.Pedidos
{
    public class PedidoOpcoesDeTransporte : Base
    {
        private TRANSP _Transportadora;
        private FRETE _Frete;

        /// <summary>
        /// The notification uses the settings key name, not the property name.
        /// </summary>
        public TRANSP Transportadora { get { return _Transportadora; } set { _Transportadora = value; this.NotifyOfPropertyChange(SIS_PEDIDO_TRANSP.Key); } }
        public FRETE Frete { get { return _Frete; } set { _Frete = value; this.NotifyOfPropertyChange(SIS_PEDIDO_FRETE.Key); } }

        public PedidoOpcoesDeTransporte Clone()
        {
            var retorno = new PedidoOpcoesDeTransporte();

            this.CopyProperties(retorno);

            return retorno;
        }

		public override string ToString()
		{
			string txt = "";

			if(Transportadora != null)
			{
				if(txt.Length > 0) txt += ", ";
				txt += Transportadora.NOME;
			}

			if(Frete != null)
			{
				if(txt.Length > 0) txt += ", ";
				txt += Frete.DESCRICAO;
			}

			if(txt.Length > 0)
				return txt;

			//Default
			return AppResources.nenhum;
		}
    }
}
