/*
 * Keeps two in-memory caches of name-to-value settings loaded from the local database, plus a
 * helper that reads flag strings. AppConfig loads every APPCONFIG row into a dictionary and seeds
 * a single default row when the table is empty. It writes changes back row by row and keeps its
 * dictionary in step, so reads after a setParam need no reload. TerminalParams loads CONFIG rows
 * under their own names and PARAM rows under a "PDV." prefix; it is rebuilt lazily after its
 * static Reload drops the instance, and it announces the drop through ReloadedEvent. Both classes
 * return zero, empty or false instead of throwing when a name is missing or its text does not
 * parse, and both hand flag strings to ConfigBooleanArray.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using commerce.Infrastructure.SQLite;

namespace commerce.Util
{
    /// <summary>
    /// Settings kept in the APPCONFIG table and cached in a dictionary keyed by DESCRICAO; reads
    /// never touch the database, while writes go to both the table and the cache.
    /// </summary>
    public class AppConfig
    {

        /// <summary>
        /// Backing field of Instance, filled on the first read.
        /// </summary>
        private static AppConfig instance;
        /// <summary>
        /// Cache of DESCRICAO to VALOR, filled by Reload and changed by setParam. Only setParam on
        /// the same object updates it, so an AppConfig built with the public constructor keeps its
        /// own copy until its own Reload.
        /// </summary>
        Dictionary<string, string> values = new Dictionary<string, string>();

        // Setting names read by name (nameof) through the indexer.
        public const string FOTOPROD_DIR = nameof(FOTOPROD_DIR), ImageExtension = nameof(ImageExtension);

        /// <summary>
        /// Loads the cache at once, so a new object is usable with no further call; on an empty
        /// table this also writes the default row through FactoryDefaults.
        /// </summary>
        public AppConfig()
        {
            Reload();
        }

        /// <summary>
        /// Lazily built shared object; the first read of Instance pays for the database load, and
        /// later reads return the same object.
        /// </summary>
        public static AppConfig Instance
        {
            get
            {
                if (instance == null)
                {
                    instance = new AppConfig();
                }
                return instance;
            }
        }

        // Order list seals, by image name.
        public const string pedidoSeloLiberado = nameof(pedidoSeloLiberado);
        public const string pedidoSeloAtendido = nameof(pedidoSeloAtendido);
        public const string pedidoSeloFaturado = nameof(pedidoSeloFaturado);
        public const string pedidoSeloAprovado = nameof(pedidoSeloAprovado);
        public const string pedidoSeloPendente = nameof(pedidoSeloPendente);
        public const string pedidoSeloOrcamento = nameof(pedidoSeloOrcamento);
        public const string pedidoSeloEmAnalise = nameof(pedidoSeloEmAnalise);
        // Setting names of the order screens; each is stored under its own name.
        public const string enablePedidoEnviarEmail = nameof(enablePedidoEnviarEmail);
        public const string urlWsEnvioEmailPedido = nameof(urlWsEnvioEmailPedido);
        public const string approveOrNotEnabled = nameof(approveOrNotEnabled);
        public const string orcamentoB2BStatusCancelado = nameof(orcamentoB2BStatusCancelado);
        public const string orcamentoB2BService = nameof(orcamentoB2BService);
        public const string nomeOrcamentoEditar = nameof(nomeOrcamentoEditar);
        public const string vTPPEDIDOSTATUS_BLOQ = nameof(vTPPEDIDOSTATUS_BLOQ);
        public const string pedidoFotoProdutoFolder = nameof(pedidoFotoProdutoFolder);
        // Reasons sent with a B2B quote status change; {0} is the moment of the change.
        public const string orcamentoB2BMotivoCancelamento = "Cancelado pelo vendedor em {0}";
        public const string orcamentoB2BMotivoAprovacao = "Aprovado pelo vendedor em {0}";
        // Columns read by the description look-ups by id of the order detail.
        public const string poupancaTopCamposLojasEstoques = nameof(DB.REPRES.DESCRICAO);
        public const string poupancaTopCamposEstados = nameof(DB.UF.NOME);
        public const string descriptionField = nameof(DB.UF.SIGLA);


        /// <summary>
        /// Rebuilds the cache from scratch. Clearing it first means names deleted from the table
        /// also vanish from the cache. When two rows share a DESCRICAO, the first row the query
        /// returns wins and later ones are skipped rather than making Dictionary.Add throw on the
        /// duplicate key.
        /// </summary>
        public void Reload()
        {
            values.Clear();
            var db = Database.GetConnection(false);
            using (db.Lock("AppConfig.Reload")) {
                // ToList completes the whole query inside the lock before the rows are walked.
                foreach (var r in db.Query<DB.APPCONFIG>("SELECT DESCRICAO, VALOR FROM APPCONFIG" ).ToList())
                {
                    if (!values.ContainsKey(r.DESCRICAO)) { 
                        values.Add(r.DESCRICAO, r.VALOR);
                    }
                }
            }

            // An empty table leads to FactoryDefaults, which writes one row and calls Reload
            // again. That second pass finds NUMERO_MAQUINA, so the count is 1 and the recursion
            // stops. This check runs after the lock scope has closed.
            if (values.Count == 0)
            {
                // Buscar os valores Default.
                FactoryDefaults();
            }
    
        }

        /// <summary>
        /// The quotes button label when none is configured: empty.
        /// </summary>
        public string Default_pvm_botao_red_orcamentos => string.Empty;

        /// <summary>
        /// Shorthand for the cache. Reading returns getString, which is empty for a missing name.
        /// Writing stores the text through setParam, so every assignment goes to the database.
        /// </summary>
        public string this[string opt]
        {
            set
            {
                setParam(opt, value);
            }
            get
            {
                return getString(opt);
            }

        }


        /// <summary>
        /// A missing name yields the empty string, so callers cannot tell a missing name from a
        /// stored empty value.
        /// </summary>
        public string getString(string opt)
        {
            return (values.ContainsKey(opt) ? values[opt] : string.Empty);
        }

        /// <summary>
        /// A missing name, or any value Guid.TryParse rejects, gives Guid.Empty, because TryParse
        /// sets its out value to Empty on failure.
        /// </summary>
        public Guid getGuid(string opt)
        {
            Guid g = Guid.Empty;
            if (values.ContainsKey(opt))
            {
                Guid.TryParse(values[opt], out g);
            }
            return g;
        }


        /// <summary>
        /// Parsed with the current culture and integer style: "42" gives 42, while "42.0", plain
        /// text or a number beyond long's range gives 0.
        /// </summary>
        public long getLong(string opt)
        {
            long l = 0;
            if (values.ContainsKey(opt))
            {
                long.TryParse(values[opt], out l);
            }
            return l;
        }

        /// <summary>
        /// Same rules as getLong within int's range; for example "3000000000" overflows and comes
        /// back as 0.
        /// </summary>
        public int getInt(string opt)
        {
            int i = 0;
            if (values.ContainsKey(opt))
            {
                int.TryParse(values[opt], out i);
            }
            return i;
        }

        /// <summary>
        /// Parsed with the invariant culture, the same form that setParam(long) and
        /// setParam(double) write, so "2.5" reads as 2.5. A missing or unparsable value gives 0.
        /// </summary>
        public decimal getDecimal(string opt)
        {
            decimal d = 0;
            if (values.ContainsKey(opt))
            {
                decimal.TryParse(values[opt], NumberStyles.Number, CultureInfo.InvariantCulture, out d);
            }
            return d;
        }


        /// <summary>
        /// Same invariant parsing as getDecimal; missing or unparsable text yields 0.0.
        /// </summary>
        public double getDouble(string opt)
        {
            double d = 0;
            if (values.ContainsKey(opt))
            {
                double.TryParse(values[opt], NumberStyles.Number, CultureInfo.InvariantCulture, out d);
            }
            return d;
        }


        /// <summary>
        /// Only the exact text "T" counts as true; "t", "True", "1" or a missing name all give
        /// false.
        /// </summary>
        public bool getBoolean(string opt)
        {
            return values.ContainsKey(opt) && values[opt] == "T";
        }

        /// <summary>
        /// A missing name gives an array over the empty string, and every index of that array reads
        /// false.
        /// </summary>
        public ConfigBooleanArray getBooleanArray(string opt)
        {
            return new ConfigBooleanArray(getString(opt));
        }


        /// <summary>
        /// Writes invariant text, e.g. 1500 as "1500", which getLong and getInt read back.
        /// </summary>
        public void setParam(string opt, long value)
        {
            setParam(opt, value.ToString(CultureInfo.InvariantCulture));
        }

        /// <summary>
        /// Invariant text keeps '.' as the decimal mark, e.g. 0.25 becomes "0.25", so getDouble and
        /// getDecimal parse it back whatever the device culture.
        /// </summary>
        public void setParam(string opt, double value)
        {
            setParam(opt, value.ToString(CultureInfo.InvariantCulture));
        }

        #region "Métodos de Acesso ao Banco de Dados"

        /// <summary>
        /// Upsert of one setting. The row is looked up by DESCRICAO, given the new VALOR and
        /// written with InternalInsertOrReplace; a missing row is created and written the same way.
        /// The cache is changed inside the same lock, so reads after this call see the new value
        /// without a Reload.
        /// </summary>
        public void setParam(string opt, string value)
        {
            var db = Database.GetConnection(false);
            using (db.Lock("Par\u00e2metros Terminal"))
            {
                var r = db.Find<DB.APPCONFIG>(s => s.DESCRICAO == opt);

                if (r != null) { 
                    r.VALOR = value;
                    db.InternalInsertOrReplace(r);
                }
                else {
                    r = new DB.APPCONFIG() { DESCRICAO = opt, VALOR = value };
                    db.InternalInsertOrReplace(r);
                }

                // Mantém o Dictionary Atualizado.
                if (values.ContainsKey(opt))
                {
                    values[opt] = value;
                }
                else
                {
                    values.Add(opt, value);
                }
            }
        }

        /// <summary>
        /// Replaces the whole table with a single NUMERO_MAQUINA row valued "0", dropping every
        /// other setting, then calls Reload after the lock scope closes to refill the cache.
        /// </summary>
        public void FactoryDefaults()
        {
            var db = Database.GetConnection(false);
            using (db.Lock("AppConfig.FactoryDefaults"))
            {
                // Deleting before inserting leaves exactly one row, so the insert cannot clash
                // with an existing NUMERO_MAQUINA row.
                db.DeleteAll<DB.APPCONFIG>();
                db.InsertAll(new[] {
                    new DB.APPCONFIG() { DESCRICAO = "NUMERO_MAQUINA", VALOR = "0" }
                }.AsEnumerable());
            }
            
            Reload();
        }
        #endregion


    }

}

namespace commerce.Terminal
{
    using System;
    using System.Collections.Generic;
    using System.Globalization;
    using System.Linq;
    using commerce.DB;
    using commerce.Util;

    /// <summary>
    /// Read-mostly settings from the CONFIG and PARAM tables, loaded once per instance. There is no
    /// method that refreshes the dictionary in place. The static Reload drops the instance, and the
    /// next Instance read builds a new one from the database.
    /// </summary>
    class TerminalParams
    {

        /// <summary>
        /// Raised by Reload after the instance is dropped, with null sender and null args; handlers
        /// that then read Instance get a freshly loaded object.
        /// </summary>
        public static event EventHandler ReloadedEvent;

        private static TerminalParams instance;       //Parametros
        /// <summary>
        /// Holds CONFIG names as stored and PARAM names with "PDV." in front. Each PARAM value is
        /// the text of its VNUM.
        /// </summary>
        private Dictionary<string, string> values;
        private TerminalParams()
        {
            var db = Database.GetConnection(false);
            using ((db).Lock("Par\u0103metros do terminal"))
            {

#region posVenda
                // CONFIG rows are loaded first, and a duplicate DESCRICAO keeps its first row.
                // PARAM rows are added only when their "PDV." key is absent, so a CONFIG row whose
                // DESCRICAO already starts with "PDV." hides the PARAM row of the same name.
                var CONFIG = db.Table<CONFIG>().ToList();
                values = new Dictionary<string, string>(CONFIG.Count);
                foreach (var r in CONFIG)
                {
                    if (!values.ContainsKey(r.DESCRICAO))
                    {
                        values.Add(r.DESCRICAO, r.VALOR);
                    }
                }

                var PARAM = db.Table<PARAM>().ToList();
                foreach (var r in PARAM)
                {
                    if (!values.ContainsKey("PDV." + r.PARAM_DESC))
                    {
                        // VNUM.ToString() uses the current culture, so on a culture with a comma
                        // decimal mark, 2.5 is stored as "2,5". getDecimal and getDouble swap ','
                        // for '.' before parsing, so such text still reads as 2.5.
                        values.Add("PDV." + r.PARAM_DESC, r.VNUM.ToString());
                    }
                }
#endregion
            }
        }

        public string getString(string opt)
        {
            return (values.ContainsKey(opt) ? values[opt] : string.Empty);
        }

        /// <summary>
        /// Current-culture integer parse; a missing name or non-integer text gives 0.
        /// </summary>
        public long getLong(string opt)
        {
            long l = 0;
            if (values.ContainsKey(opt)) { long.TryParse(values[opt], out l); }
            return l;
        }

        public int getInt(string opt)
        {
            int i = 0;
            if (values.ContainsKey(opt)) { int.TryParse(values[opt], out i); }
            return i;
        }

        /// <summary>
        /// Commas become dots before invariant parsing, so "2,5" gives 2.5. A value with both
        /// marks, such as "1.234,56", becomes "1.234.56", fails to parse and gives 0.
        /// </summary>
        public decimal getDecimal(string opt)
        {
            decimal d = 0;
            if (values.ContainsKey(opt)) { decimal.TryParse(values[opt].Replace(',', '.'), NumberStyles.Number, CultureInfo.InvariantCulture, out d); }
            return d;
        }


        /// <summary>
        /// Same comma-to-dot swap and invariant parse as getDecimal; a failure gives 0.0.
        /// </summary>
        public double getDouble(string opt)
        {
            double d = 0;
            if (values.ContainsKey(opt)) { double.TryParse(values[opt].Replace(',', '.'), NumberStyles.Number, CultureInfo.InvariantCulture, out d); }
            return d;
        }

        /// <summary>
        /// A missing name returns defaultValue. A present name is true only for exactly "T", so a
        /// stored "F" or "" gives false even when defaultValue is true.
        /// </summary>
        public bool getBoolean(string opt, bool defaultValue = false)
        {
            if (!values.ContainsKey(opt))
            {
                return defaultValue;
            }
            return values[opt] == "T";
        }


        /// <summary>
        /// Same rule as AppConfig's version: a missing name reads as an empty array, so every flag
        /// is off.
        /// </summary>
        public ConfigBooleanArray getBooleanArray(string opt)
        {
            return new ConfigBooleanArray(getString(opt));
        }


        /// <summary>
        /// Current-culture text of the number; long has no decimal mark, so 42 becomes "42".
        /// </summary>
        public bool setParam(string opt, long value)
        {
            return setParam(opt, value.ToString());
        }

        /// <summary>
        /// Updates only an existing PARAM row; a name with no matching row returns false and
        /// nothing is written. The method returns true only when the database reports at least one
        /// updated row, and only then is the cache changed.
        /// </summary>
        public bool setParam(string opt, string value)
        {
            bool resultado = false;

            // The name must carry the four-character prefix the cache uses, e.g. "PDV.ABC" becomes
            // "ABC" to match PARAM_DESC. A name shorter than four characters throws
            // ArgumentOutOfRangeException.
            opt = opt.Substring(4);

            var db = Database.GetConnection(false);
            using ((db).Lock("Par\u00e2metros Terminal"))
            {
                var r = db.Find<PARAM>(s => s.PARAM_DESC == opt);

                if (r != null)
                {
                    decimal i;
                    i = 0;
                    // Parsed with the invariant culture, so "2.5" sets VNUM to 2.5. Text that does
                    // not parse leaves VNUM as it was, and the row is still written.
                    if (decimal.TryParse(value, NumberStyles.Number, CultureInfo.InvariantCulture, out i)) { r.VNUM = i; }

                    // Update returns the number of rows changed; zero leaves the cache untouched
                    // and makes the method return false.
                    resultado = db.Update(r) > 0;
                    if (resultado)
                    {
                        // Atualizar o Dictionary
                        values["PDV." + opt] = value;
                    }
                }
            }
            return resultado;
        }

        // Setting names read through the aliases that point here; each is stored under its own name.
        public const string HABILITAR_KIT_PROMOCIONAL = nameof(HABILITAR_KIT_PROMOCIONAL);
        public const string CODESP_TNOTAV = nameof(CODESP_TNOTAV);
        public const string CODESP_TNOTAVVD = nameof(CODESP_TNOTAVVD);
        public const string CODESP_TNOTAB = nameof(CODESP_TNOTAB);
        public const string CODESP_TNOTABVD = nameof(CODESP_TNOTABVD);
        public const string CODESP_TNOTAC = nameof(CODESP_TNOTAC);
        public const string CODESP_TNOTACVD = nameof(CODESP_TNOTACVD);
        public const string CODESP_TNOTABR = nameof(CODESP_TNOTABR);
        public const string CODESP_TNOTABRVD = nameof(CODESP_TNOTABRVD);
        public const string CODESP_TNOTAEV = nameof(CODESP_TNOTAEV);
        public const string CODESP_TNOTAEVVD = nameof(CODESP_TNOTAEVVD);
        public const string CODESP_TNOTAEB = nameof(CODESP_TNOTAEB);
        public const string CODESP_TNOTAEBVD = nameof(CODESP_TNOTAEBVD);
        public const string CODESP_TNOTAEBR = nameof(CODESP_TNOTAEBR);
        public const string CODESP_TNOTAEBRVD = nameof(CODESP_TNOTAEBRVD);
        public const string badge = nameof(badge);
        public const string S_EMPRESA_CODIGO = nameof(S_EMPRESA_CODIGO);
        public const string ttl_orcamento = nameof(ttl_orcamento), lbl_orcamento = nameof(lbl_orcamento);
        // The Moip gateway: its address, the access token (token:key) and the public key that encrypts the card.
        public const string MoipUrl = nameof(MoipUrl), MoipToken = nameof(MoipToken), MoipPublicKey = nameof(MoipPublicKey);
        public const string verba = nameof(verba);
        public const string summit = nameof(summit);
        public const string etam = nameof(etam);
        public const string crip = nameof(crip);
        public const string acrt_usrm5_motivodesc_obrigatorio = nameof(acrt_usrm5_motivodesc_obrigatorio);
        public const string PJPFLABELINTYUPUBXLVX = nameof(PJPFLABELINTYUPUBXLVX);
        public const string PED_COND_DE_TABELA_DE_PRECO = nameof(PED_COND_DE_TABELA_DE_PRECO);
        public const string ORCAMENTO_COND_DE_TABELA_DE_PRECO = nameof(ORCAMENTO_COND_DE_TABELA_DE_PRECO);
        public const string OPT_MULTI_REPRES_SEL_INICIO = nameof(OPT_MULTI_REPRES_SEL_INICIO);
        public const string DDSESCEXOKYMOXEYGO = nameof(DDSESCEXOKYMOXEYGO);
        public const string WSNHFYRIROYWWKPM = nameof(WSNHFYRIROYWWKPM);
        public const string VALIDA_CLI_TITULO_VENC_MODULO = nameof(VALIDA_CLI_TITULO_VENC_MODULO);
        public const string VALIDA_CLI_TITULO_VENC = nameof(VALIDA_CLI_TITULO_VENC);
        public const string VALIDA_CLI_LIMITE_CREDITO_MODULO = nameof(VALIDA_CLI_LIMITE_CREDITO_MODULO);
        public const string VALIDA_CLI_LIMITE_CREDITO = nameof(VALIDA_CLI_LIMITE_CREDITO);
        public const string IS_RCA = nameof(IS_RCA);
        public const string SHOW_INFO_ADICIONAIS_FIELD = nameof(SHOW_INFO_ADICIONAIS_FIELD);
        public const string PedUrgEmitidosHoje = nameof(PedUrgEmitidosHoje);
        public const string QUANTIDADE_CASAS_DECIMAIS_QUANTIDADE = nameof(QUANTIDADE_CASAS_DECIMAIS_QUANTIDADE);
        public const string MOSTRAR_ESTATISTICAS = nameof(MOSTRAR_ESTATISTICAS);
        public const string PRECISAO_VALORES = nameof(PRECISAO_VALORES);
        public const string OPT_ESTOQUE_CONFERIR = nameof(OPT_ESTOQUE_CONFERIR);
        public const string OPT_ESTOQUE_ALERTAR = nameof(OPT_ESTOQUE_ALERTAR);
        public const string OPT_ESTOQUE_ORCAMENTO_CONFERIR = nameof(OPT_ESTOQUE_ORCAMENTO_CONFERIR);
        public const string OPT_ESTOQUE_ORCAMENTO_ALERTAR = nameof(OPT_ESTOQUE_ORCAMENTO_ALERTAR);
        public const string ID_USUARIO = nameof(ID_USUARIO);
        public const string Agenda_LiberarNaoVenda = nameof(Agenda_LiberarNaoVenda);
        public const string Device_Id = nameof(Device_Id);
        public const string Label_EntidadePedido = nameof(Label_EntidadePedido);
        public const string Label_EntidadePedidoPlural = nameof(Label_EntidadePedidoPlural);
        public const string Norvitra_Qtd_Dias_Recuperar_Pedido = nameof(Norvitra_Qtd_Dias_Recuperar_Pedido);
        public const string OptCotacao_SupervisorAutCot = nameof(OptCotacao_SupervisorAutCot);
        public const string Orcamento_ExigirGPS = nameof(Orcamento_ExigirGPS);
        public const string Orcamento_Televendas = nameof(Orcamento_Televendas);
        public const string Ped_InativarPedidos = nameof(Ped_InativarPedidos);
        public const string Pedido_ExigirGPS = nameof(Pedido_ExigirGPS);
        public const string Rep_VisualizarPedidosOutros = nameof(Rep_VisualizarPedidosOutros);
        public const string Rota_PropostaComercial = nameof(Rota_PropostaComercial);
        public const string Televendas_AprovarDescontos = nameof(Televendas_AprovarDescontos);
        public const string VendaForaRota = nameof(VendaForaRota);
        public const string AcrescimoMaximoPedidos = nameof(AcrescimoMaximoPedidos);
        public const string ConfiguracaoOrcamento = nameof(ConfiguracaoOrcamento);
        public const string DescontoMaximoPedidos = nameof(DescontoMaximoPedidos);
        public const string ForcarNaoCalcularFlexSupervisor = nameof(ForcarNaoCalcularFlexSupervisor);
        public const string NomenclaturaPreposto = nameof(NomenclaturaPreposto);
        public const string OBSAutomaticaPedidosIPI = nameof(OBSAutomaticaPedidosIPI);
        public const string VisibilidadePrepostoPedido = nameof(VisibilidadePrepostoPedido);
        public const string PED_UTILIZAR_PARAM_FORMA_PGTO = nameof(PED_UTILIZAR_PARAM_FORMA_PGTO);
        public const string PED_UTILIZAR_PARAM_COND_PGTO = nameof(PED_UTILIZAR_PARAM_COND_PGTO);
        public const string PED_UTILIZAR_FORMA_PGTO = nameof(PED_UTILIZAR_FORMA_PGTO);
        public const string PED_UTILIZAR_COND_PGTO = nameof(PED_UTILIZAR_COND_PGTO);
        public const string PED_UTILIZAR_ALTERAR_PARCELAS = nameof(PED_UTILIZAR_ALTERAR_PARCELAS);
        public const string PED_USAR_PARCELAS = nameof(PED_USAR_PARCELAS);
        public const string PED_USAR_DATA_FATURAMENTO = nameof(PED_USAR_DATA_FATURAMENTO);
        public const string PED_PARCELA_MINIMA = nameof(PED_PARCELA_MINIMA);
        public const string PED_PARCELAS_NO_CHECKOUT = nameof(PED_PARCELAS_NO_CHECKOUT);
        public const string PED_MOSTRAR_PED_INCOMPLETO = nameof(PED_MOSTRAR_PED_INCOMPLETO);
        public const string PED_COND_TABELA_PRECO = nameof(PED_COND_TABELA_PRECO);
        public const string PEDIDO_PERMITIR_COND_MANUAL = nameof(PEDIDO_PERMITIR_COND_MANUAL);
        public const string PEDIDO_PARCELA_MINIMA = nameof(PEDIDO_PARCELA_MINIMA);
        public const string PEDIDO_COND_PERMITIDA_LIBERADA_POR_ORDEM = nameof(PEDIDO_COND_PERMITIDA_LIBERADA_POR_ORDEM);
        public const string OptEntrega_PedUrgente = nameof(OptEntrega_PedUrgente);
        public const string OptEntrega_MaxPedUrgDia = nameof(OptEntrega_MaxPedUrgDia);
        public const string OptEntrega_MaxDiasProgramacao = nameof(OptEntrega_MaxDiasProgramacao);
        public const string OptEntrega_Hora = nameof(OptEntrega_Hora);
        public const string OptEntrega_EnderecoEntrega = nameof(OptEntrega_EnderecoEntrega);
        public const string OptEntrega_EditarEnderecoEntrega = nameof(OptEntrega_EditarEnderecoEntrega);
        public const string OptEntrega_DataBloqFeriado = nameof(OptEntrega_DataBloqFeriado);
        public const string OptEntrega_Data = nameof(OptEntrega_Data);
        public const string OptEntregaOrc_PedUrgente = nameof(OptEntregaOrc_PedUrgente);
        public const string OptEntregaOrc_MaxPedUrgDia = nameof(OptEntregaOrc_MaxPedUrgDia);
        public const string OptEntregaOrc_MaxDiasProgramacao = nameof(OptEntregaOrc_MaxDiasProgramacao);
        public const string OptEntregaOrc_Hora = nameof(OptEntregaOrc_Hora);
        public const string OptEntregaOrc_EnderecoEntrega = nameof(OptEntregaOrc_EnderecoEntrega);
        public const string OptEntregaOrc_EditarEnderecoEntrega = nameof(OptEntregaOrc_EditarEnderecoEntrega);
        public const string OptEntregaOrc_DataBloqFeriado = nameof(OptEntregaOrc_DataBloqFeriado);
        public const string OptEntregaOrc_Data = nameof(OptEntregaOrc_Data);
        public const string ORCAMENTO_UTILIZAR_PARAM_FORMA_PGTO = nameof(ORCAMENTO_UTILIZAR_PARAM_FORMA_PGTO);
        public const string ORCAMENTO_UTILIZAR_PARAM_COND_PGTO = nameof(ORCAMENTO_UTILIZAR_PARAM_COND_PGTO);
        public const string ORCAMENTO_UTILIZAR_FORMA_PGTO = nameof(ORCAMENTO_UTILIZAR_FORMA_PGTO);
        public const string ORCAMENTO_UTILIZAR_COND_PGTO = nameof(ORCAMENTO_UTILIZAR_COND_PGTO);
        public const string ORCAMENTO_USAR_PARCELAS = nameof(ORCAMENTO_USAR_PARCELAS);
        public const string ORCAMENTO_USAR_DATA_FATURAMENTO = nameof(ORCAMENTO_USAR_DATA_FATURAMENTO);
        public const string ORCAMENTO_PERMITIR_COND_MANUAL = nameof(ORCAMENTO_PERMITIR_COND_MANUAL);
        public const string ORCAMENTO_MOSTRAR_PED_INCOMPLETO = nameof(ORCAMENTO_MOSTRAR_PED_INCOMPLETO);
        public const string ORCAMENTO_COND_TABELA_PRECO = nameof(ORCAMENTO_COND_TABELA_PRECO);
        public const string ORCAMENTO_COND_PERMITIDA_LIBERADA_POR_ORDEM = nameof(ORCAMENTO_COND_PERMITIDA_LIBERADA_POR_ORDEM);
        public const string OPT_FINANCEIRO_QT_TIT_REBAIXA_COND_PGTO = nameof(OPT_FINANCEIRO_QT_TIT_REBAIXA_COND_PGTO);
        public const string OPT_FINANCEIRO_COND_PGTO_TIT_VENCIDOS = nameof(OPT_FINANCEIRO_COND_PGTO_TIT_VENCIDOS);
        public const string HEXCOR_OP_TROCA = nameof(HEXCOR_OP_TROCA);
        public const string HEXCOR_OP_COMODATO = nameof(HEXCOR_OP_COMODATO);
        public const string HEXCOR_OP_BRINDE = nameof(HEXCOR_OP_BRINDE);
        public const string HEXCOR_OP_BONIFICA = nameof(HEXCOR_OP_BONIFICA);
        public const string HEXCOR_KITPROM = nameof(HEXCOR_KITPROM);
        public const string CamposVisiveis = nameof(CamposVisiveis);
        public const string COND_PGTO_SEM_VLR_MIN = nameof(COND_PGTO_SEM_VLR_MIN);
        public const string AUTPED_DTINI_PEDIDO = nameof(AUTPED_DTINI_PEDIDO);
        public const string AUTPED_DTINI_ORC = nameof(AUTPED_DTINI_ORC);
        // Main menu: access and visibility flags, alerts, labels, tutorial link; the seller and installation ids.
        public const string Resource_acesso_rota = nameof(Resource_acesso_rota);
        public const string Resource_acesso_rota_visualiza = nameof(Resource_acesso_rota_visualiza);
        public const string Resource_acesso_mensagem = nameof(Resource_acesso_mensagem);
        public const string Resource_acesso_mensagem_noticia = nameof(Resource_acesso_mensagem_noticia);
        public const string Resource_visibilidade_botoes = nameof(Resource_visibilidade_botoes);
        public const string Resource_visibilidade_km = nameof(Resource_visibilidade_km);
        public const string Resource_alertas_principal = nameof(Resource_alertas_principal);
        public const string pvm_botao_red_orcamentos = nameof(pvm_botao_red_orcamentos);
        public const string pvm_usar_avisos = nameof(pvm_usar_avisos);
        public const string _pvm_alertar_orcamentos = nameof(_pvm_alertar_orcamentos);
        public const string _pvm_texto_botao_orcamentos = nameof(_pvm_texto_botao_orcamentos);
        public const string pvm_alerta_novidade = nameof(pvm_alerta_novidade);
        public const string _pvm_tipo_exibicao_percentual_meta = nameof(_pvm_tipo_exibicao_percentual_meta);
        public const string pvm_dias_tolerancia_titulo = nameof(pvm_dias_tolerancia_titulo);
        public const string bottao_tutorial_url = nameof(bottao_tutorial_url);
        public const string bottao_tutorial_auth_token = nameof(bottao_tutorial_auth_token);
        public const string VENDEDOR_ID_ACESSO_VENDAS = nameof(VENDEDOR_ID_ACESSO_VENDAS);
        public const string ID_INSTALACAO = nameof(ID_INSTALACAO);
        // Price list (a.PedidoListaPrecosViewModel) and its product detail.
        public const string PED_PROD_ESTOQUEZERAR = nameof(PED_PROD_ESTOQUEZERAR);
        public const string PED_QNTSALTAR = nameof(PED_QNTSALTAR);
        public const string PED_QNTSALTARQTDE = nameof(PED_QNTSALTARQTDE);
        public const string PED_PROD_OPCAO_BENEF_ESCONDER = nameof(PED_PROD_OPCAO_BENEF_ESCONDER);
        public const string COMERC_PED_KITPROMO_OLD = nameof(COMERC_PED_KITPROMO_OLD);
        public const string PED_MANTER_DESCONTO = nameof(PED_MANTER_DESCONTO);
        public const string PED_LIMPAR_BUSCA = nameof(PED_LIMPAR_BUSCA);
        public const string PED_USAR_TABPRECO_UNIT = nameof(PED_USAR_TABPRECO_UNIT);
        public const string PED_MOSTRAR_LIMITES = nameof(PED_MOSTRAR_LIMITES);
        public const string PRODUTO_CONFIG_VALORES = nameof(PRODUTO_CONFIG_VALORES);
        public const string PRODUTO_DETALHAR = nameof(PRODUTO_DETALHAR);

        /// <summary>
        /// Long date with short time, the standard "f" pattern of the current culture.
        /// </summary>
        public const string DATE_FORMAT_LONG_DATE_SHORT_TIME = "f";

        /// <summary>
        /// Initial search texts of the message boxes: none.
        /// </summary>
        public static class MSGSettings
        {
            public const string FilterINBOX = "";
            public const string FilterOUTBOX = "";
        }

        /// <summary>
        /// Read-only indexer over getString; there is no setter here, so writes go through
        /// setParam.
        /// </summary>
        public string this[string opt] => getString(opt);

        /// <summary>
        /// Column that the description look-ups by id read.
        /// </summary>
        public string db() => nameof(DB.PRODCOR.DESCRICAO);

        /// <summary>
        /// Column of the first colour of a product colour row.
        /// </summary>
        public string dbIgnoreGridCalc() => nameof(DB.PRODCOR.COR1);

        /// <summary>
        /// Money values are shown with two decimals.
        /// </summary>
        public string GetAppNumericFormat() => "N2";

        /// <summary>
        /// Shared by Instance and Reload so that creating the instance and dropping it never
        /// overlap.
        /// </summary>
        private static object syncRoot = new object();
        /// <summary>
        /// Builds the instance under syncRoot, so two threads reading it at the same moment do not
        /// both run the database load.
        /// </summary>
        public static TerminalParams Instance
        {
            get
            {
                lock (syncRoot)
                {
                    if (instance == null) { instance = new TerminalParams(); }
                }
                return (instance);
            }
        }

        /// <summary>
        /// Only drops the cached instance; nothing is read from the database here. The event is
        /// raised after the lock is released.
        /// </summary>
        public static void Reload()
        {
            lock (syncRoot)
            {
                instance = null;       // Causará um refresh no Singleton no próximo acesso.
            }
            if (ReloadedEvent != null) ReloadedEvent(null, null);
        }

    }


}

namespace commerce.Util
{
    /// <summary>
    /// Reads a string of '0' and '1' characters as a row of flags addressed by position.
    /// </summary>
    public class ConfigBooleanArray
    {
        // Key of the product screens' flags (as ProdutoPageViewModel reads it) and the positions
        // the photo menu reads (the same as Produtos_FotoPage_MenuControl).
        public const string ARRAY_SISTEMA = "booleanArr";
        /// <summary>
        /// mostraGenero, mostraLinha and mostraColecao follow mostraMarca implicitly, so they are
        /// 11, 12 and 13; positions 9 and those below 7 have no name here.
        /// </summary>
        public enum ORDEM_SIS { mostraEstoques = 7, mostraPrecos = 8, mostraMarca = 10, mostraGenero, mostraLinha, mostraColecao }

        /// <summary>
        /// Kept exactly as given, null included.
        /// </summary>
        private string values;

        public ConfigBooleanArray(string values)
        {
            this.values = values;
        }

        /// <summary>
        /// Position i is true only when character i is '1'. Any other character, a null or empty
        /// text, or an index at or past the length gives false. A negative index is not guarded and
        /// makes the string indexer throw. Example: with "000000011", indexes 7 and 8 are true and
        /// index 10 is false.
        /// </summary>
        public bool this[int index]
        {
            get
            {
                if (string.IsNullOrEmpty(values) || index >= values.Length)
                {
                    return false;
                }
                return values[index] == '1';
            }
        }

        /// <summary>
        /// Returns the text exactly as given, which may be null.
        /// </summary>
        public override string ToString()
        {
            return values;
        }

    }

}
