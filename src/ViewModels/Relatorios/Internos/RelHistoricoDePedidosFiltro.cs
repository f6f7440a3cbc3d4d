/*
 * Holds the report's filter state: selected order statuses, a client, and delivery and billing
 * date ranges. Each setter goes through SetProperty, and the report listens to PropertyChanged and
 * reloads its listing on each notification. TpPedidoStatusItemSource offers the status choices
 * read from the TPPEDIDOSTATUS table.
 */
using commerce.DB;
using commerce.Resources;
using commerce.Util;
using Nextdata.Extensions;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace commerce.ViewModels.Relatorios.Internos
{
    public class RelHistoricoDePedidosFiltro : Base
    {
        private List<TPPEDIDOSTATUS> _TpPedidoStatus;
        /// <summary>
        /// Null or empty adds no status condition to the query.
        /// </summary>
        public List<TPPEDIDOSTATUS> TpPedidoStatus { get => _TpPedidoStatus; set => SetProperty ( ref _TpPedidoStatus , value ); }
        public List<TPPEDIDOSTATUS> TpPedidoStatusItemSource => Property.Get ( ( ) => GetTpPedidoStatus ( ) );
        private async Task<List<TPPEDIDOSTATUS>> GetTpPedidoStatus ( ) => await Database.GetAsyncConnection ( false ).Table<TPPEDIDOSTATUS> ( ).ToListAsync ( );

        private bool _ClienteIsVisible;
        /// <summary>
        /// The report sets this to true only when Cliente is Guid.Empty.
        /// </summary>
        public bool ClienteIsVisible { get => _ClienteIsVisible; set => SetProperty ( ref _ClienteIsVisible , value ); }

        private Guid _Cliente;
        public Guid Cliente { get => _Cliente; set => SetProperty ( ref _Cliente , value ); }

        private DateTime _DataIni;
        /// <summary>
        /// DateTime.MinValue and DateTime.MaxValue mean an open bound. The report both sets and
        /// recognizes these sentinels.
        /// </summary>
        public DateTime DataIni { get => _DataIni; set => SetProperty ( ref _DataIni , value ); }
        private DateTime _DataFim;
        public DateTime DataFim { get => _DataFim; set => SetProperty ( ref _DataFim , value ); }

        private DateTime _DataFatIni;
        public DateTime DataFatIni { get => _DataFatIni; set => SetProperty ( ref _DataFatIni , value ); }
        private DateTime _DataFatFim;
        public DateTime DataFatFim { get => _DataFatFim; set => SetProperty ( ref _DataFatFim , value ); }

        internal RelHistoricoDePedidosFiltro ( ) => Title = AppResources.FiltroAvancado;
    }
}
