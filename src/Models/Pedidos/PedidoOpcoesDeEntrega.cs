/*
 * Holds an order's delivery options (date, time, urgency, address and contact fields) as public
 * fields. ToString builds a comma-separated summary, and which parts appear depends on terminal
 * settings. The settings are read from the SIS_CLIENTE_* keys, or from the SIS_ORCAMENTO_* keys
 * when global::A.S.Instance.Orcamento is set. Clone copies the values into a new instance through
 * the CopyProperties extension.
 */
using System;
using Nextdata.Extensions;
using commerce.DB;
using commerce.Resources;
using commerce.Sincronizer;
using commerce.Terminal;

namespace commerce.Models.Pedidos
{
	public class PedidoOpcoesDeEntrega : Base
	{
		public TimeSpan Hora = default(TimeSpan);
		public bool Urgente = false;
		public DateTime Data = DateTime.Today;
		public ENDEALT EnderecoAlternativo = null;
		public string Endereco;
		public string Cidade;
		public UF UF;
		public string Bairro;
		public string CEP;
		public string Telefone;
		public string EMail;
		public string FAX;

		public PedidoOpcoesDeEntrega()
		{
		}

		public override string ToString()
		{
			string txt = "";
			bool Data, Hora, Endereco, Urgente;

			var settings = TerminalParams.Instance;

			if(!(global::A.S.Instance.Orcamento))
			{
				Data = settings.getBoolean(SIS_CLIENTE_DSP_DTENTREGA.Key, false);
				Hora = settings.getBoolean(SIS_CLIENTE_DSP_HORAENTREGA.Key, false);
				Endereco = settings.getBoolean(SIS_CLIENTE_END_ENTREGA.Key, false);
				Urgente = settings.getBoolean(SIS_CLIENTE_ENTREGAURGENTE.Key, false);
			}
			else
			{
				Data = settings.getBoolean(SIS_ORCAMENTO_DSP_DTENTREGA.Key, false);
				Hora = settings.getBoolean(SIS_ORCAMENTO_DSP_HORAENTREGA.Key, false);
				Endereco = settings.getBoolean(SIS_ORCAMENTO_END_ENTREGA.Key, false);
				Urgente = settings.getBoolean(SIS_ORCAMENTO_ENTREGAURGENTE.Key, false);
			}

			// The date counts as set only when it is later than 1 Jan 2000, so default or MinValue
			// dates are never shown.
			if(Data && this.Data > new DateTime(2000, 1, 1))
			{
				if(txt.Length > 0) txt += ", ";
				txt += this.Data.ToString(AppResources.SIS_DATAFORMAT_CS);
			}

			// The time comes from Hora, as the order saves it, and it is only shown when the date is
			// set.
			if(Hora && this.Data > new DateTime(2000, 1, 1))
			{
				if(txt.Length > 0) txt += ", ";
				// Adding Hora to the date part turns, for example, 10 Mar plus 14:30 into 10 Mar
				// 14:30, which is then printed with the time format.
				txt += (this.Data.Date + this.Hora).ToString(AppResources.SIS_HORAFORMAT_CS);
			}

			if(Endereco && !string.IsNullOrEmpty(this.Endereco))
			{
				if(txt.Length > 0) txt += ", ";
				txt += this.Endereco;
			}

			if(Urgente && this.Urgente)
			{
				if(txt.Length > 0) txt += ", ";
				txt += AppResources.Urgente;
			}

			// When no part qualified, the summary falls back to AppResources.nenhum.
			if(txt.Length > 0)
				return txt;
			
			//Default
			return AppResources.nenhum;
		}

		public PedidoOpcoesDeEntrega Clone()
		{
			var retorno = new PedidoOpcoesDeEntrega();

			this.CopyProperties(retorno);

			return retorno;
		}
	}
}
