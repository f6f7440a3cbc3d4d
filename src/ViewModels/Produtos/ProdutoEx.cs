/*
 * Presents one product record, selected by PRODUTO_ID, as bindable read-only properties, plus a
 * name-to-text map of the product's custom field values. The record loads asynchronously through
 * Property.Get, which is handed this object as its ITaskListener. Until the load finishes, the
 * string getters return null and the decimal getters return 0. NotifyTaskCompleted then raises
 * change notifications for every pass-through property. It also invalidates InfoAdicionais so that
 * the custom-field map is rebuilt after the record arrives.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using System.Collections.Generic;

using Nextdata.Extensions;

using commerce.DB;
using commerce.Util;
using commerce.Services;
using commerce.Infrastructure.Mvvm;

namespace commerce.ViewModels.Produtos
{
    /// <summary>
    /// Implements ITaskListener so that completion of the asynchronous product load can refresh the
    /// bindings.
    /// </summary>
    public class ProdutoEx : Base, ITaskListener
    {
        private
        Guid _PRODUTO_ID;
        public Guid PRODUTO_ID
        {
            get { return _PRODUTO_ID; }
            set { SetProperty( ref _PRODUTO_ID, value ); }
        }

        /// <summary>
        /// Looks the product up by primary key through the async connection; every getter below
        /// tolerates a null record.
        /// </summary>
        private
        async Task<PRODUTO> genProduto( )
        {
            return await Database.GetAsyncConnection().FindAsync<PRODUTO>( PRODUTO_ID );
        }

        /// <summary>
        /// Passes this as the listener argument, which ties the product load to NotifyTaskCompleted
        /// below.
        /// </summary>
        private
        PRODUTO Produto =>
        Property.Get( ( ) => genProduto( ), this );

        public
        string CODIGO =>
        Produto?.CODIGO;

        public
        string NOME =>
        Produto?.NOME;

        public
        string REFERENCIA =>
        Produto?.REFERENCIA;

        public
        string CODB =>
        Produto?.CODB;

        public
        string ATRIB_DESC =>
        Produto?.ATRIB_DESC;

        public
        string REPRES_DESC =>
        Produto?.REPRES_DESC;

        public
        string NOME_GRUPO =>
        Produto?.NOME_GRUPO;

        public
        string NOME_SUBGRUPO =>
        Produto?.NOME_SUBGRUPO;

        public
        string PRODGRPESP_DESC =>
        Produto?.PRODGRPESP_DESC;

        public
        string MARCA_DESC =>
        Produto?.MARCA_DESC;

        public
        string PRODGENERO_DESC =>
        Produto?.PRODGENERO_DESC;

        public
        string PRODLINHA_DESC =>
        Produto?.PRODLINHA_DESC;

        public
        string PRODCOR1_DESC =>
        Produto?.PRODCOR1_DESC;

        public
        string PRODCOR2_DESC =>
        Produto?.PRODCOR2_DESC;

        public
        string QUANT_ESTOQUE =>
        Produto?.QUANT_ESTOQUE;

        public
        string UNIDADEMEDIDA =>
        Produto?.UNIDADEMEDIDA;

        public
        string ID_PRODORIGEM_DESC =>
        Produto?.ID_PRODORIGEM_DESC;

        /// <summary>
        /// Decimal pass-throughs fall back to 0 when no record is loaded, so bound numeric fields
        /// show zero rather than blank.
        /// </summary>
        public
        decimal IPI =>
        Produto?.IPI ?? 0;

        public
        decimal ICMS =>
        Produto?.ICMS ?? 0;

        public
        string NCM =>
        Produto?.NCM;

        public
        string CST_FORMATADO =>
        Produto?.CST_FORMATADO;

        public
        string DIMENSOES =>
        Produto?.DIMENSOES;

        public
        decimal PLIQ =>
        Produto?.PLIQ ?? 0;

        public
        decimal PBRUTO =>
        Produto?.PBRUTO ?? 0;

        public
        decimal VALORPEDMIN =>
        Produto?.VALORPEDMIN ?? 0;

        public
        decimal VALORFLEXMIN =>
        Produto?.VALORFLEXMIN ?? 0;

        public
        string EMBFECHADA_DESC =>
        Produto?.EMBFECHADA_DESC;

        public
        decimal EMBALAGEM =>
        Produto?.EMBALAGEM ?? 0;

        public
        decimal FRACIONAMENTO =>
        Produto?.FRACIONAMENTO ?? 0;

        public
        decimal PSUGESTAO =>
        Produto?.PSUGESTAO ?? 0;

        public
        string OBS =>
        Produto?.OBS;

        /// <summary>
        /// Builds one entry per PRODCAMPO, keyed by field name, with an empty string when the
        /// product has no value for that field. Returns null when the custom-field option is off.
        /// </summary>
        // The custom-field option: the same flag (18) of the product page options that shows the section.
        bool config_campinfo => commerce.Terminal.TerminalParams.Instance.getBooleanArray( aka.bje.aw() )[18];

        private
        async Task<Dictionary<string, string>> genInfoAdicionais( )
        {
            // When the option is off the method skips the database entirely, and bindings receive
            // null instead of an empty map.
            if ( !config_campinfo ) return null;

            var conn = Database.GetAsyncConnection();

            // Every defined field is read, not only those with values, so each field appears in
            // the map even when this product has no value for it.
            var campos = await conn.Table<PRODCAMPO>().ToListAsync();

            // Only this product's values are loaded; each field then takes the first matching
            // value, so any further values for the same field are ignored.
            var _valores = await conn.Table<PRODCAMPOVAL>().Where( a => a.ID_PRODUTO == PRODUTO_ID ).ToListAsync();

            var valores = new Dictionary<string, string>();

            foreach ( var campo in campos )
            {
                var val = string.Empty;

                var valor = _valores.FirstOrDefault( a => a.ID_PRODCAMPO == campo.PRODCAMPO_ID );

                // With no value, or a type id outside 1 to 4, the entry keeps the empty string.
                if ( valor != null )
                switch ( (long)campo.ID_TPCAMPO.ToLong() )
                {
                    case 1: // Texto
                        val = valor.VAL_TEXTO ?? "";
                        break;

                    case 2: // Data Hora
                        // Formats day first with the current culture's date separator rules
                        // applied to the fixed pattern.
                        val = valor.VAL_DATA.ToString( "dd/MM/yyyy" );
                        break;

                    case 3: // Inteiro
                        // The integer value is converted with ToString, so a stored 42 becomes
                        // "42".
                        val = valor.VAL_INTEGER.ToString( );
                        break;

                    case 4: // Decimal
                        // Decimal ToString follows the current culture, so 1.5 may show as "1,5"
                        // under a comma-decimal culture.
                        val = valor.VAL_DECIMAL.ToString( );
                        break;
                }

                // Field names must be unique, because Dictionary.Add throws when a key repeats.
                valores.Add( campo.NOME, val );
            }

            return valores;
        }

        /// <summary>
        /// No listener is passed here, so a fresh map after the product load depends on the
        /// Invalidate call in NotifyTaskCompleted.
        /// </summary>
        public
        Dictionary<string, string> InfoAdicionais =>
        Property.Get( ( ) => genInfoAdicionais() );

        public
        void NotifyTaskStarting( )
        {
        }

        /// <summary>
        /// Runs whether or not the load succeeded; isSuccess is not consulted, so a failed load
        /// still refreshes the bindings and they show the null and zero fallbacks.
        /// </summary>
        public
        void NotifyTaskCompleted( bool? isSuccess )
        {
            NotifyPropertyChanged( nameof( CODIGO ) );
            NotifyPropertyChanged( nameof( NOME ) );
            NotifyPropertyChanged( nameof( REFERENCIA ) );
            NotifyPropertyChanged( nameof( CODB ) );
            NotifyPropertyChanged( nameof( ATRIB_DESC ) );
            NotifyPropertyChanged( nameof( REPRES_DESC ) );
            NotifyPropertyChanged( nameof( NOME_GRUPO ) );
            NotifyPropertyChanged( nameof( NOME_SUBGRUPO ) );
            NotifyPropertyChanged( nameof( PRODGRPESP_DESC ) );
            NotifyPropertyChanged( nameof( MARCA_DESC ) );
            NotifyPropertyChanged( nameof( PRODGENERO_DESC ) );
            NotifyPropertyChanged( nameof( PRODLINHA_DESC ) );
            NotifyPropertyChanged( nameof( PRODCOR1_DESC ) );
            NotifyPropertyChanged( nameof( PRODCOR2_DESC ) );
            NotifyPropertyChanged( nameof( QUANT_ESTOQUE ) );
            NotifyPropertyChanged( nameof( UNIDADEMEDIDA ) );
            NotifyPropertyChanged( nameof( ID_PRODORIGEM_DESC ) );
            NotifyPropertyChanged( nameof( IPI ) );
            NotifyPropertyChanged( nameof( ICMS ) );
            NotifyPropertyChanged( nameof( NCM ) );
            NotifyPropertyChanged( nameof( CST_FORMATADO ) );
            NotifyPropertyChanged( nameof( DIMENSOES ) );
            NotifyPropertyChanged( nameof( PLIQ ) );
            NotifyPropertyChanged( nameof( PBRUTO ) );
            NotifyPropertyChanged( nameof( VALORPEDMIN ) );
            NotifyPropertyChanged( nameof( VALORFLEXMIN ) );
            NotifyPropertyChanged( nameof( EMBFECHADA_DESC ) );
            NotifyPropertyChanged( nameof( EMBALAGEM ) );
            NotifyPropertyChanged( nameof( FRACIONAMENTO ) );
            NotifyPropertyChanged( nameof( PSUGESTAO ) );
            NotifyPropertyChanged( nameof( OBS ) );

            // Invalidated rather than notified, so the next read of InfoAdicionais runs
            // genInfoAdicionais again against the current PRODUTO_ID.
            Property.Invalidate( nameof( InfoAdicionais ) );
        }
    }
}
