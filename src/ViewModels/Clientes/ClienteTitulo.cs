/*
 * Holds plain data for showing a customer's titles. ClienteTitulo carries one title's fields as
 * simple get/set properties, and DTQUIT is its only computed, read-only text, derived from the
 * settlement date. ClienteTitulos groups a list of these titles with credit-limit figures, the
 * open and overdue totals, the colours to draw those totals in, and one visibility flag per
 * column, so a view can bind to a single object. Neither class derives the totals or the colours
 * from Titulos; they are set from outside.
 */
using commerce.DB;
using commerce.Infrastructure;
using commerce.Resources;
using commerce.Util;
using Nextdata.Extensions;
using System;
using System.Collections.Generic;

using Xamarin.Forms;

namespace commerce.ViewModels.Clientes
{
    /// <summary>
    /// No property raises change notifications, so values changed after binding are not pushed to
    /// the view.
    /// </summary>
    public class ClienteTitulo
    {
        private Guid _titulo_id;
        private Guid _cliente_id;
        private string _numero;
        private decimal _valor;
        private decimal _saldo;
        private DateTime _vencimento;
        private Guid _pedido_id;
        private Guid _titulostatus_id;
        private string _titulostatus;
        private int _ordem;
        private int _atrib;
        private DateTime _dt_quit;
        private string _obs;

        public Guid TITULO_ID { get => _titulo_id; set => _titulo_id = value; }
        public Guid ID_CLIENTE { get => _cliente_id; set => _cliente_id = value; }
        public string NUMERO { get => _numero; set => _numero = value; }
        public decimal VALOR { get => _valor; set => _valor = value; }
        public decimal SALDO { get => _saldo; set => _saldo = value; }
        public DateTime VENCIMENTO { get => _vencimento; set => _vencimento = value; }
        public Guid ID_PEDIDO { get => _pedido_id; set => _pedido_id = value; }
        public Guid ID_TITULOSTATUS { get => _titulostatus_id; set => _titulostatus_id = value; }
        public string TITULOSTATUS { get => _titulostatus; set => _titulostatus = value; }
        public int ORDEM { get => _ordem; set => _ordem = value; }
        public int ATRIB { get => _atrib; set => _atrib = value; }
        public DateTime DT_QUIT { get => _dt_quit; set => _dt_quit = value; }
        /// <summary>
        /// Dates before 2000-01-01, including an unset DateTime (MinValue), show the text from
        /// aka.bje.G() instead of a date. Later dates are formatted with the format string from
        /// aka.bje.dG(). For example, default(DateTime) yields the aka.bje.G() text.
        /// </summary>
        public string DTQUIT { get => DT_QUIT < new DateTime(2000, 01, 01) ? aka.bje.G() : DT_QUIT.ToString(aka.bje.dG()); }
        public string OBS { get => _obs; set => _obs = value; }
    }

    /// <summary>
    /// Summary object for a customer's titles; Titulos stays null until it is assigned.
    /// </summary>
    public class ClienteTitulos
    {
        private bool _usalimitecredito;
        private decimal _limitecredito_disponivel;
        private decimal _totalAberto;
        private decimal _totalVencido;
        /// <summary>
        /// Both total colours start as Color.Default, so the totals use the default colour unless a
        /// caller sets another.
        /// </summary>
        private Xamarin.Forms.Color _totalVencidoCor = Color.Default;
        private Xamarin.Forms.Color _totalAbertoCor = Color.Default;
        private System.Collections.Generic.List<ClienteTitulo> _titulos;
        private bool _vencimento_is_visible;
        private bool _valor_is_visible;
        private bool _numero_is_visible;
        private bool _ordem_is_visible;
        private bool _titulostatus_is_visible;
        private bool _saldo_is_visible;
        private bool _dt_quit_is_visible;
        private bool _obs_is_visible;

        public bool UsaLimiteCredito { get => _usalimitecredito; set => _usalimitecredito = value; }
        public decimal LimiteDeCreditoDisponivel { get => _limitecredito_disponivel; set => _limitecredito_disponivel = value; }
        public decimal TotalAberto { get => _totalAberto; set => _totalAberto = value; }
        public decimal TotalVencido { get => _totalVencido; set => _totalVencido = value; }
        public Color TotalVencidoCor { get => _totalVencidoCor; set => _totalVencidoCor = value; }
        public Color TotalAbertoCor { get => _totalAbertoCor; set => _totalAbertoCor = value; }
        public List<ClienteTitulo> Titulos { get => _titulos; set => _titulos = value; }
        /// <summary>
        /// All column visibility flags default to false, so a column bound to its flag stays hidden
        /// until the flag is set to true.
        /// </summary>
        public bool VencimentoIsVisible { get => _vencimento_is_visible; set => _vencimento_is_visible = value; }
        public bool ValorIsVisible { get => _valor_is_visible; set => _valor_is_visible = value; }
        public bool NumeroIsVisible { get => _numero_is_visible; set => _numero_is_visible = value; }
        public bool OrdemIsVisible { get => _ordem_is_visible; set => _ordem_is_visible = value; }
        public bool TitulosStatusIsVisible { get => _titulostatus_is_visible; set => _titulostatus_is_visible = value; }
		public bool SaldoIsVisible { get => _saldo_is_visible; set => _saldo_is_visible = value; }
        public bool DTQuitIsVisible { get => _dt_quit_is_visible; set => _dt_quit_is_visible = value; }
        public bool ObsIsVisible { get => _obs_is_visible; set => _obs_is_visible = value; }
    }
}
