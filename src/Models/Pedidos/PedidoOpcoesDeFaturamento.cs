/*
 * Holds an order's billing options: payment condition, portador, billing date, a week code
 * (Semana) and a month (AnoMes, stored as year*100+month). SemanaAnoMes exposes the week and month
 * pair together with its display text, and its setter takes only the numbers. ToString builds a
 * comma-separated summary; terminal settings choose its parts, from the client or the Orcamento
 * keys of global::A.S.Instance. When a sub-order number is set, ToString also looks up that
 * sub-order to decide whether the billing date is shown. Clone copies the values into a new
 * instance built with the parameterless constructor.
 */
using System;
using Nextdata.Extensions;
using commerce.DB;
using commerce.Resources;
using commerce.Infrastructure;
using commerce.Sincronizer;
using commerce.Terminal;

namespace commerce.Models.Pedidos
{
    public class PedidoOpcoesDeFaturamento : Base
    {
        /// <summary>
        /// Zero means no sub-order; a nonzero value is used as the index into
        /// global::A.S.Instance.H() in ToString.
        /// </summary>
        private int Subpedido;
        private COND_PGTO _Condicao;
        private PORTADOR _Portador;
        private DateTime _Data;
        /// <summary>
        /// The recognised codes are 1, 2, 4, 8, 16, 256, 512 and 1024; any other nonzero value adds
        /// no text.
        /// </summary>
        private uint _Semana;
        private int _AnoMes;
	    private bool _PedIncompleto;

	    public PedidoOpcoesDeFaturamento(int Subpedido = 0)
	    {
            Condicao = null;
            Portador = null;
            Data = DateTime.Today;
            Semana = 0;
            // The default is the current month, so a March 2024 run starts with 202403, which the
            // summaries then leave out.
            AnoMes = DateTime.Today.Year * 100 + DateTime.Today.Month;

            this.Subpedido = Subpedido;
	    }

	    public COND_PGTO Condicao { get { return _Condicao; } set { _Condicao = value; } }
        public PORTADOR Portador { get { return _Portador; } set { _Portador = value; } }
        public DateTime Data { get { return _Data; } set { _Data = value; } }
        public uint Semana { get { return _Semana; } set { _Semana = value; } }
        public int AnoMes { get { return _AnoMes; } set { _AnoMes = value; } }
        public bool PedIncompleto { get { return _PedIncompleto; } set { _PedIncompleto = value; } }

        /// <summary>
        /// Item1 is the pair (Semana, AnoMes), and Item2 is the text built from them.
        /// </summary>
        public commerce.Infrastructure.Tuple<commerce.Infrastructure.Tuple<uint, int>, string> SemanaAnoMes
        {
            get
            {
                var txt = "";

                if(Semana != 0)
                {
                    if(txt.Length > 0) txt += ", ";
                    switch(Semana)
                    {
                        case 1:
                            txt += AppResources.PrimeiraSemana;
                            break;
                        case 2:
                            txt += AppResources.SegundaSemana;
                            break;
                        case 4:
                            txt += AppResources.TerceiraSemana;
                            break;
                        case 8:
                            txt += AppResources.QuartaSemana;
                            break;
                        case 16:
                            txt += AppResources.QuintaSemana;
                            break;
                        case 256:
                            txt += AppResources.DiaDeHoje;
                            break;
                        case 512:
                            txt += AppResources.SemanaAtual;
                            break;
                        case 1024:
                            txt += AppResources.UltimaSemana;
                            break;
                    }
                }

                // The month is shown only when it differs from today's. It is printed as
                // month/year, so 202403 gives "03/2024", because "00" pads to at least two digits
                // and does not cut the year.
                if(DateTime.Today.Year*100 + DateTime.Today.Month != AnoMes)
                {
                    if(txt.Length > 0) txt += ", ";
                    txt += (AnoMes % 100).ToString("00") + "/" + (AnoMes / 100).ToString("00");
                }

                // A zero week replaces any month text built above with Nenhuma.
                if(Semana == 0)
                {
                    txt = AppResources.Nenhuma;
                }

                return new commerce.Infrastructure.Tuple<commerce.Infrastructure.Tuple<uint, int>, string>(new commerce.Infrastructure.Tuple<uint, int>(Semana, AnoMes), txt);
            }

            set
            {
                // Only the numeric pair is stored; the text part of the assigned value is ignored.
                Semana = value.Item1.Item1;
                AnoMes = value.Item1.Item2;
            }
        }

        public override string ToString()
        {
            string txt = "";
            // These locals shadow the properties and are read from the settings keys in shifted
            // order. The Semana flag (the CONDPAG key) gates the condition, and the Condicao flag
            // (the PORTADOR key) gates the portador.
            bool Semana, Condicao, Data;

            var settings = TerminalParams.Instance;

            if(!global::A.S.Instance.Orcamento)
            {
                Semana = settings.getBoolean(SIS_CLIENTE_DSP_CONDPAG.Key, false);
                Condicao = settings.getBoolean(SIS_CLIENTE_DSP_PORTADOR.Key, false);
                Data = settings.getBoolean(SIS_CLIENTE_DSP_DTFAT.Key, false);
            }
            else
            {
                Semana = settings.getBoolean(SIS_ORCAMENTO_DSP_CONDPAG.Key, false);
                Condicao = settings.getBoolean(SIS_ORCAMENTO_DSP_PORTADOR.Key, false);
                Data = settings.getBoolean(SIS_ORCAMENTO_DSP_DTFAT.Key, false);
            }


            if (Semana && this.Condicao != null)
            {
                if (txt.Length > 0) txt += ", ";
                txt += this.Condicao.DESCRICAO;
            }

            if (Condicao && this.Portador != null)
            {
                if (txt.Length > 0) txt += ", ";
                txt += this.Portador.DESCRICAO;
            }

            if(this.Subpedido != 0)
            {
                // For a sub-order, the date is also shown when that sub-order's
                // Faturamento.UsarDataFaturamento is true. Because |= only adds, the settings
                // cannot hide it in that case.
                Data |= global::A.S.Instance.H()[Subpedido].EstoqueControllerDoSubPedido().Faturamento.UsarDataFaturamento;
            }

            // As in the other summaries, only dates after 1 Jan 2000 count as set.
            if (Data && this.Data > new DateTime(2000, 1, 1))
            {
                if (txt.Length > 0) txt += ", ";
                txt += this.Data.ToString(AppResources.SIS_DATAFORMAT_CS);
            }

	        // Unlike the parts above, the week text is added whatever the settings say.
	        if (this.Semana != 0)
	        {
                if (txt.Length > 0) txt += ", ";
                switch(this.Semana)
                {
                    case 1:
                        txt += AppResources.PrimeiraSemana;
                        break;
                    case 2:
                        txt += AppResources.SegundaSemana;
                        break;
                    case 4:
                        txt += AppResources.TerceiraSemana;
                        break;
                    case 8:
                        txt += AppResources.QuartaSemana;
                        break;
                    case 16:
                        txt += AppResources.QuintaSemana;
                        break;
                    case 256:
                        txt += AppResources.DiaDeHoje;
                        break;
                    case 512:
                        txt += AppResources.SemanaAtual;
                        break;
                    case 1024:
                        txt += AppResources.UltimaSemana;
                        break;
                }
	        }

            // The month is added when it is not the current one, in the same month/year form as
            // SemanaAnoMes.
            if (DateTime.Today.Year * 100 + DateTime.Today.Month != this.AnoMes)
            {
				if (txt.Length > 0) txt += ", ";
				txt += (AnoMes % 100).ToString("00") + "/" + (AnoMes / 100).ToString("00");
            }

            // When nothing was added, the result is AppResources.Nenhuma.
            if (txt.Length > 0)
	            return txt;

            //Default
            return AppResources.Nenhuma;
        }

        public PedidoOpcoesDeFaturamento Clone()
        {
            var retorno = new PedidoOpcoesDeFaturamento();

            this.CopyProperties(retorno);

            return retorno;
        }
    }
}
