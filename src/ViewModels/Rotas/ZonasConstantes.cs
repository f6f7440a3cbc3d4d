/*
 * Holds the keys, texts and SQL fragments the zone screens use. K names the visit legend's
 * settings, colours and titles, the route settings, the client filter's keys and the pieces that
 * build a WHERE or ORDER BY clause. MODEL builds client sort orders from K's suffixes. FIELD holds
 * full statements and LIKE conditions. Most statements that read the day's visits share one date
 * window, so they take the day's start and end as their first two parameters.
 */
using commerce.DB;

namespace commerce.ViewModels.Rotas
{
    /// <summary>
    /// Keys, texts and SQL pieces of the zone screens. Setting keys are stored under their own
    /// names; filter keys are the client filter's.
    /// </summary>
    static class K
    {
        /// <summary>
        /// Each visit state has a plain key and a _SELECIONADO key. Because nameof makes each value
        /// equal to its constant's name, renaming a constant changes the stored key and loses the
        /// saved setting.
        /// </summary>
        public const string LEGENDA_CLIENTEEXTRA_SELECIONADO = nameof(LEGENDA_CLIENTEEXTRA_SELECIONADO);
        public const string LEGENDA_VISITAS_SELECIONADO = nameof(LEGENDA_VISITAS_SELECIONADO);
        public const string LEGENDA_VISITAS_EMANDAMENTO = nameof(LEGENDA_VISITAS_EMANDAMENTO);
        public const string LEGENDA_VISITAS_EMANDAMENTO_SELECIONADO = nameof(LEGENDA_VISITAS_EMANDAMENTO_SELECIONADO);
        public const string LEGENDA_VISITAS_VISITADO = nameof(LEGENDA_VISITAS_VISITADO);
        public const string LEGENDA_VISITAS_VISITADO_SELECIONADO = nameof(LEGENDA_VISITAS_VISITADO_SELECIONADO);
        public const string LEGENDA_VISITAS_FUTURO = nameof(LEGENDA_VISITAS_FUTURO);
        public const string LEGENDA_VISITAS_FUTURO_SELECIONADO = nameof(LEGENDA_VISITAS_FUTURO_SELECIONADO);
        public const string LEGENDA_VISITAS_PENDENTE = nameof(LEGENDA_VISITAS_PENDENTE);
        public const string LEGENDA_VISITAS_PENDENTE_SELECIONADO = nameof(LEGENDA_VISITAS_PENDENTE_SELECIONADO);
        public const string COR_CLIENTEEXTRA_SELECIONADO = nameof(COR_CLIENTEEXTRA_SELECIONADO);
        public const string COR_VISITAS_SELECIONADO = nameof(COR_VISITAS_SELECIONADO);
        public const string COR_VISITAS_EMANDAMENTO = nameof(COR_VISITAS_EMANDAMENTO);
        public const string COR_VISITAS_EMANDAMENTO_SELECIONADO = nameof(COR_VISITAS_EMANDAMENTO_SELECIONADO);
        public const string COR_VISITAS_VISITADO = nameof(COR_VISITAS_VISITADO);
        public const string COR_VISITAS_VISITADO_SELECIONADO = nameof(COR_VISITAS_VISITADO_SELECIONADO);
        public const string COR_VISITAS_FUTURO = nameof(COR_VISITAS_FUTURO);
        public const string COR_VISITAS_FUTURO_SELECIONADO = nameof(COR_VISITAS_FUTURO_SELECIONADO);
        public const string COR_VISITAS_PENDENTE = nameof(COR_VISITAS_PENDENTE);
        public const string COR_VISITAS_PENDENTE_SELECIONADO = nameof(COR_VISITAS_PENDENTE_SELECIONADO);
        /// <summary>
        /// These titles are fixed literals, while ATENCAO below is a property that reads the
        /// resource text on every access.
        /// </summary>
        public const string TITULO_CLIENTEEXTRA_SELECIONADO = "Cliente extra selecionado";
        public const string TITULO_VISITAS_SELECIONADO = "Visita selecionada";
        public const string TITULO_VISITAS_EMANDAMENTO = "Visita em andamento";
        public const string TITULO_VISITAS_EMANDAMENTO_SELECIONADO = "Visita em andamento selecionada";
        public const string TITULO_VISITAS_VISITADO = "Visitado";
        public const string TITULO_VISITAS_VISITADO_SELECIONADO = "Visitado selecionado";
        public const string TITULO_VISITAS_FUTURO = "Visita futura";
        public const string TITULO_VISITAS_FUTURO_SELECIONADO = "Visita futura selecionada";
        public const string TITULO_VISITAS_PENDENTE = "Visita pendente";
        public const string TITULO_VISITAS_PENDENTE_SELECIONADO = "Visita pendente selecionada";
        /// <summary>
        /// These setting keys are stored under their own names, so renaming one loses its saved
        /// value.
        /// </summary>
        public const string ID_PROXIMO_CLIENTE = nameof(ID_PROXIMO_CLIENTE);
        public const string NUM_VISITAS_DIA = nameof(NUM_VISITAS_DIA);
        public const string NUM_MAX_VISITAS_SEM_SINC = nameof(NUM_MAX_VISITAS_SEM_SINC);
        public const string GPS_ACTIVE = nameof(GPS_ACTIVE);
        public const string TOLERANCIA_GPS = nameof(TOLERANCIA_GPS);
        public const string GEOLOCZONA = nameof(GEOLOCZONA);
        public const string VISITA_FINALIZADA_ENVIAPEDIDOS = nameof(VISITA_FINALIZADA_ENVIAPEDIDOS);
        public const string SOLICITACAOCLIENTEEXTRA_CLIENTENORMAL = nameof(SOLICITACAOCLIENTEEXTRA_CLIENTENORMAL);
        public const string SOLICITACAOCLIENTEEXTRA_CLIENTENEGOCIACAO = nameof(SOLICITACAOCLIENTEEXTRA_CLIENTENEGOCIACAO);
        /// <summary>
        /// This names the lock the zone screens take. It is not a setting key.
        /// </summary>
        public const string LOCK_ZONAS = "Zonas";
        public static string ATENCAO => commerce.Resources.AppResources.Atencao;
        public const string tele_erro_coords = "Coordenadas do GPS inválidas. Verifique o GPS e tente novamente.";
        public const string MSG_FORA_TOLERANCIA_GPS = "Você está fora da distância permitida do cliente.";

        // The client filter's keys (A.FiltroClientes); the list's FROM names the CLIENTE columns under them.
        public const string ID_MEDICAO = commerce.Util.TEXTOS.ZONA_ID;
        public const string ID_RAMO = commerce.Util.TEXTOS.STRING_4;
        public const string ID_PERFILCLIENTE = commerce.Util.TEXTOS.WHERE_CORPORATIVO;
        public const string ID_SEGMENTO = commerce.Util.TEXTOS.TGRUPOCLIENTE;
        public const string ID_REDE = commerce.Util.TEXTOS.HOLDING_ID;
        public const string ID_GRPREDE = nameof(ID_GRPREDE);
        public const string UF = commerce.Util.TEXTOS.STATE_ID;
        /// <summary>
        /// CIDADE comes from nameof(CLIENTE.CIDADE), so it follows the CLIENTE property's name.
        /// </summary>
        public const string CIDADE = nameof(CLIENTE.CIDADE);
        /// <summary>
        /// Joining CLIENTE_CAMPO, CIDADE and IGUAL_PARAM gives "CLIENTE.CIDADE = ?". OR and AND
        /// carry their own spaces, so conditions can be joined directly.
        /// </summary>
        public const string CLIENTE_CAMPO = "CLIENTE.";
        public const string IGUAL_PARAM = " = ?";
        public const string OPEN_PARENTHESIS = "(";
        public const string CLOSE_PARENTHESIS = ")";
        public const string OR = " OR ";
        public const string AND = " AND ";
        public const string tab = "\t";
        public const string SPACE = " ";
        public const int cidade_id_part = 1;
        public const int med_id_part = 2;
        public const int cgrup_id_part = 3;
        public const int clie_codigo_part = 4;

        /// <summary>
        /// asc and desc start with a space, so they can follow a column name directly. sufixo_desc
        /// has no space.
        /// </summary>
        public const string asc = " ASC";
        public const string desc = " DESC";
        public const string sufixo_desc = "DESC";
        /// <summary>
        /// For example, clieu__ + "NOME" + desc + order_desc gives " ORDER BY CLIENTE.NOME DESC,
        /// VISITA.ORDEM". The column name must come right after clieu__, because it ends in
        /// "CLIENTE.".
        /// </summary>
        public const string clieu__ = " ORDER BY CLIENTE.";
        public const string order_desc = ", VISITA.ORDEM";
    }

    /// <summary>
    /// Client sort orders such as "CODIGO ASC". The columns come from CLIENTE property names and
    /// carry no "CLIENTE." prefix.
    /// </summary>
    static class MODEL
    {
        public const string ORDERBY_CODIGO_ASC = nameof(CLIENTE.CODIGO) + K.asc;
        public const string ORDERBY_CODIGO_DESC = nameof(CLIENTE.CODIGO) + K.desc;
        public const string ORDERBY_NOME_ASC = nameof(CLIENTE.NOME) + K.asc;
        public const string ORDERBY_NOME_DESC = nameof(CLIENTE.NOME) + K.desc;
        public const string ORDERBY_RSOCIAL_ASC = nameof(CLIENTE.RSOCIAL) + K.asc;
        public const string ORDERBY_RSOCIAL_DESC = nameof(CLIENTE.RSOCIAL) + K.desc;
        public const string ORDERBY_ENDERECO_ASC = nameof(CLIENTE.ENDERECO) + K.asc;
        public const string ORDERBY_ENDERECO_DESC = nameof(CLIENTE.ENDERECO) + K.desc;
    }

    /// <summary>
    /// Full statements and conditions for the zone screens' client and visit queries.
    /// </summary>
    static class FIELD
    {
        // Visits of the day are the rows dated in [?, ?); a closing time on or after DATA marks a
        // visit made, an opening time on or after DATA a visit started.
        const string HOJE = " FROM VISITA WHERE DATA >= ? AND DATA < ?";
        /// <summary>
        /// The search value is joined into the pattern inside SQL, so "abc" matches as '%abc%' with
        /// CONTEM and 'abc%' with INICIA. SQLite's LIKE ignores case only for ASCII letters.
        /// </summary>
        const string CONTEM = " LIKE '%' || ? || '%'";
        const string INICIA = " LIKE ? || '%'";

        public const string SQL_CLIENTE_POR_ID = "SELECT * FROM CLIENTE WHERE CLIENTE_ID = ?";
        public const string SQL_PRIMEIRO_CLIENTE_ROTA = "SELECT * FROM CLIENTE ORDER BY ZONA_ORDEM LIMIT 1";
        /// <summary>
        /// DISTINCT lists a client with several visits that day only once. Visited and scheduled
        /// split the day's rows on whether the closing time reached DATA.
        /// </summary>
        public const string SQL_CLIENTES_VISITADOS = "SELECT DISTINCT ID_CLIENTE AS Item1" + HOJE + " AND DATA_FECHAMENTO >= DATA";
        public const string SQL_CLIENTES_AGENDADOS = "SELECT DISTINCT ID_CLIENTE AS Item1" + HOJE + " AND DATA_FECHAMENTO < DATA";
        /// <summary>
        /// Counts the visits of the day whose opening time is on or after DATA, that is, the visits
        /// started.
        /// </summary>
        public const string SQL_QTD_VISITAS_HOJE = "SELECT COUNT(VISITA_ID)" + HOJE + " AND DATA_ABERTURA >= DATA";
        // Visits closed without an opening time (zone geolocation on) take it from the closing.
        public const string SQL_ATUALIZA_VISITAS = "UPDATE VISITA SET DATA_ABERTURA = DATA_FECHAMENTO WHERE DATA_ABERTURA < DATA AND DATA_FECHAMENTO >= DATA";
        /// <summary>
        /// Takes no date window. It counts started visits of any day whose __ATTRIB__ is not 0.
        /// </summary>
        public const string SQL_QTD_VISITAS_NAO_SINC = "SELECT COUNT(VISITA_ID) FROM VISITA WHERE __ATTRIB__ <> 0 AND DATA_ABERTURA >= DATA";

        public const string clie_query_fields = "CLIENTE.*";
        public const string clie_query_tables = commerce.Util.TEXTOS.QUERY;
        /// <summary>
        /// Clients are listed by their zone order, and clients with the same order are listed by
        /// name.
        /// </summary>
        public const string clie_query_orderby = "CLIENTE.ZONA_ORDEM, CLIENTE.NOME";
        public const string clie_query_orderby_hide_visits = "";
        public const string clie_rede_where = "CLIENTE.ID_HOLDING = ?";
        public const string clie_grprede_where = "CLIENTE.ID_HOLDING = ?";

        /// <summary>
        /// busca_int_nome and busca_nome_fantasia both search CLIENTE.NOME. The code is matched
        /// only as a prefix.
        /// </summary>
        public const string busca_razao_social = "CLIENTE.RSOCIAL" + CONTEM;
        public const string busca_int_nome = "CLIENTE.NOME" + CONTEM;
        public const string busca_nome_fantasia = "CLIENTE.NOME" + CONTEM;
        public const string busca_endereco = "CLIENTE.ENDERECO" + CONTEM;
        public const string busca_cliente_id = "CLIENTE.CODIGO" + INICIA;

        /// <summary>
        /// The _like names reuse the contains searches. The _lk0 names are prefix-only matches of
        /// the same columns.
        /// </summary>
        public const string clie_razao_social_like = busca_razao_social;
        public const string clie_int_nome_like = busca_int_nome;
        public const string clie_nome_fantasia_like = busca_nome_fantasia;
        public const string clie_endereco_like = busca_endereco;
        public const string clie_razao_social_lk0 = "CLIENTE.RSOCIAL" + INICIA;
        public const string clie_int_nome_lk0 = "CLIENTE.NOME" + INICIA;
        public const string clie_nome_fantasia_lk0 = "CLIENTE.NOME" + INICIA;
        public const string clie_endereco_lk0 = "CLIENTE.ENDERECO" + INICIA;
        public const string clie_cliente_id_like = busca_cliente_id;

        // Extra clients: visits of the day outside any route (ID_ROTACLI = ?).
        public const string clie_sql_field_zstatus = "SELECT CLIENTE.* FROM CLIENTE WHERE CLIENTE.CLIENTE_ID IN (SELECT ID_CLIENTE" + HOJE + " AND ID_ROTACLI = ?)";
        /// <summary>
        /// The parameters are the day's start, the day's end and the route value. The inner join
        /// leaves out visits whose client row is missing.
        /// </summary>
        public const string visi_sql_field_zstatus = "SELECT VISITA.* FROM VISITA INNER JOIN CLIENTE ON CLIENTE.CLIENTE_ID = VISITA.ID_CLIENTE WHERE VISITA.DATA >= ? AND VISITA.DATA < ? AND VISITA.ID_ROTACLI = ?";
        /// <summary>
        /// Appended to visi_sql_field_zstatus, this returns the visits in their route order.
        /// </summary>
        public const string SQL_GENERIC_ORDERBY = " ORDER BY VISITA.ORDEM";
    }
}
