/*
 * Holds only constants and two read-only layout values, so nothing here runs or keeps state. Sort
 * options are a column plus " ASC" or " DESC". Filters are a column plus an operator piece that
 * ends in a ? placeholder. QUERY is a subquery that renames CLIENTE's ID_ columns to the filter
 * key names, so a filter key can be used as a column. PARAMETROS repeats the sort suffixes and
 * adds more setting names.
 */
using Xamarin.Forms;

namespace commerce.Util
{
    /// <summary>
    /// Texts, setting names, columns and SQL pieces of the client list (ClientesPage and its XAML).
    /// Filter keys are the ones the filter page (A.FiltroClientes) hands back; the list's FROM names
    /// the CLIENTE columns under them.
    /// </summary>
    public static class TEXTOS
    {
        public const string TITLE = "Clientes", CLIENTES_TITULO = "Clientes", BOTAO_OK = "OK", O = "O";
        public const string TXT_FILTRO = "Filtro", TXT_ORDENAR = "Ordenamento", TXT_LEGENDAS = "Legendas", TXT_PENDENTES = "clientepnd";
        /// <summary>
        /// With string.Format, TXT_BUSCA_FORMATO turns "buscar" into "buscar...".
        /// </summary>
        public const string TXT_BUSCA = "buscar", TXT_BUSCA_FORMATO = "{0}...", TXT_EDITAR = "Editar", ADICIONAR_CLIENTE = "Novo cliente";
        public const string ICO_FILTRO = "filtro.png", ICO_ORDENAR = "ordenar.png", ICO_LEGENDAS = "legendas.png", ICO_PENDENTES = "pendentes.png";
        public const string ICO_NOVO_CLIENTE = "add.png", ICO_EDITAR = "editar.png", STRING_16 = "detalhes.png";
        /// <summary>
        /// Starts with a colon and a space, so it reads as a suffix after the text in front of it.
        /// </summary>
        public const string STRING_11 = ": registro não pode ser apagado";

        // setting names
        public const string CLIENTES_PARAM_CADASTRO = "CLIENTE_NOVO", CLIENTES_FilterMode = nameof(CLIENTES_FilterMode);
        /// <summary>
        /// nameof gives each constant its own name as its value, so CLIENTES_OrderByColumn is
        /// "CLIENTES_OrderByColumn".
        /// </summary>
        public const string CLIENTES_OrderByColumn = nameof(CLIENTES_OrderByColumn), CLIENTES_OrderByDesc = nameof(CLIENTES_OrderByDesc);
        /// <summary>
        /// These cover colour keys A, C, E, G and I. PARAMETROS.STRING_5 to STRING_9 cover B, D, F,
        /// H and J, and together they make the ten CLIENTES_COR_ keys.
        /// </summary>
        public const string FIELD_7 = "CLIENTES_COR_A", FIELD_8 = "CLIENTES_COR_C", FIELD_9 = "CLIENTES_COR_E", FIELD_10 = "CLIENTES_COR_G", FIELD_11 = "CLIENTES_COR_I";
        /// <summary>
        /// Each colour key has a _HEX companion, from A to J.
        /// </summary>
        public const string FILTER_BY_COLOR_A = "CLIENTES_COR_A_HEX", FILTER_BY_COLOR_B = "CLIENTES_COR_B_HEX", FILTER_BY_COLOR_C = "CLIENTES_COR_C_HEX",
            FILTER_BY_COLOR_D = "CLIENTES_COR_D_HEX", FILTER_BY_COLOR_E = "CLIENTES_COR_E_HEX", FILTER_BY_COLOR_F = "CLIENTES_COR_F_HEX",
            FILTER_BY_COLOR_G = "CLIENTES_COR_G_HEX", FILTER_BY_COLOR_H = "CLIENTES_COR_H_HEX", FILTER_BY_COLOR_I = "CLIENTES_COR_I_HEX", FILTER_BY_COLOR_J = "CLIENTES_COR_J_HEX";
        /// <summary>
        /// Ten labels, numbered 1 to 10 in the same A to J order as the colour keys.
        /// </summary>
        public const string FILTER_BY_TEXTOS_A = "Regra de cor 1", FILTER_BY_TEXTOS_B = "Regra de cor 2", FILTER_BY_TEXTOS_C = "Regra de cor 3",
            FILTER_BY_TEXTOS_D = "Regra de cor 4", FILTER_BY_TEXTOS_E = "Regra de cor 5", FILTER_BY_TEXTOS_F = "Regra de cor 6",
            FILTER_BY_TEXTOS_G = "Regra de cor 7", FILTER_BY_TEXTOS_H = "Regra de cor 8", FILTER_BY_TEXTOS_I = "Regra de cor 9", FILTER_BY_TEXTOS_J = "Regra de cor 10";

        // columns, bindings and sort options (column + direction)
        public const string CODIGO = "CODIGO", NOME = "NOME", RSOCIAL = "RSOCIAL", CNPJ = "CNPJ", ENDERECO = "ENDERECO", BAIRRO = "BAIRRO", CIDADE = "CIDADE";
        /// <summary>
        /// STRING_1 holds the same text as CIDADE.
        /// </summary>
        public const string STRING_1 = CIDADE, CLIENTES_ID_BINDING = "CLIENTE_ID", BIND_LINHA_4 = "ENDERECO_COMPLETO";
        public const string BIND_COLUNA_3 = "ZONA_ORDEM", BIND_COLUNA_4 = "ZONA_DESCRICAO", BIND_COLUNA_5 = NOME;
        public const string BIND_COR1 = "COR_COLOR", BIND_COR2 = "COR_COLOR1", BIND_COR2_SECUNDARIA = "COR_COLOR2";
        /// <summary>
        /// The leading space lets a column join directly, so NOME + DESC gives "NOME DESC".
        /// </summary>
        public const string ASC = " ASC", DESC = " DESC";
        /// <summary>
        /// For example, Tcode is "CODIGO ASC" and STRING_12 is "CODIGO DESC".
        /// </summary>
        public const string Tcode = CODIGO + ASC, STRING_12 = CODIGO + DESC, Tname = NOME + ASC, STRING_13 = NOME + DESC;
        public const string Trsocial = RSOCIAL + ASC, STRING_14 = RSOCIAL + DESC, Tendereco = ENDERECO + ASC, STRING_15 = ENDERECO + DESC;
        /// <summary>
        /// Auto sizes a row or column to its content, and Star takes the space that is left.
        /// </summary>
        public static readonly GridLength GRID_LENGTH_1 = GridLength.Auto, GRID_LENGTH_2 = GridLength.Star;
        public static readonly FontAttributes FONTE_DESTAQUE = FontAttributes.Bold;

        // filter keys, as A.FiltroClientes writes them
        public const string ZONA_ID = "ZONA_ID", STATE_ID = "UF_ID", HOLDING_ID = "HOLDING_ID", STRING_4 = "RAMOATIVIDADE_ID";
        /// <summary>
        /// These are the aliases that QUERY gives to CLIENTE's ID_CATCLI and ID_CLICONCEITO
        /// columns.
        /// </summary>
        public const string TGRUPOCLIENTE = "CATCLI_ID", WHERE_CORPORATIVO = "CLICONCEITO_ID";

        // SQL over CLIENTE; every ? takes one argument in order
        public const string TABLE_NAME = "*", QUERY = "(SELECT *, ID_ZONA AS " + ZONA_ID + ", ID_UF AS " + STATE_ID + ", ID_HOLDING AS " + HOLDING_ID
            + ", ID_RAMOATIVIDADE AS " + STRING_4 + ", ID_CATCLI AS " + TGRUPOCLIENTE + ", ID_CLICONCEITO AS " + WHERE_CORPORATIVO + " FROM CLIENTE) CLIENTE";
        /// <summary>
        /// STRING_3 is an exact match. STMPT is a prefix match through SQLite's || concatenation,
        /// so the argument "Jo" matches "João". STMPT_NO joins two conditions.
        /// </summary>
        public const string STRING_2 = "", STRING_3 = " = ?", STMPT = " LIKE ? || '%'", STMPT_NO = " AND ";
        /// <summary>
        /// STRING_6, STRING_7 and STRING_8 wrap alternatives as "(a OR b)". STRING_10 needs its
        /// value appended, so 0 gives "RASCUNHO = 0".
        /// </summary>
        public const string STRING_6 = "(", STRING_7 = " OR ", STRING_8 = ")", STRING_10 = "RASCUNHO = ";
        /// <summary>
        /// These give "UF_ID = ?" and "CLICONCEITO_ID = ?", which match only against QUERY's
        /// aliases.
        /// </summary>
        public const string STATE_ID_FILTER = STATE_ID + STRING_3, PESSOA_IDS_FILTER = WHERE_CORPORATIVO + STRING_3;
        /// <summary>
        /// NOME_FILTER matches the start of a name, and NOMES_FILTER matches anywhere in it, so
        /// "Silva" matches "Ana Silva".
        /// </summary>
        public const string NOME_FILTER = NOME + STMPT, NOMES_FILTER = NOME + " LIKE '%' || ? || '%'";
        public const string RSOCIAL_FILTER = RSOCIAL + STMPT, RSOCIALS_FILTER = RSOCIAL + " LIKE '%' || ? || '%'";
        public const string CODIGO_FILTER = CODIGO + STMPT, CNPJ_FILTER = CNPJ + STMPT;
        public const string ENDERECOS_FILTER = ENDERECO + " LIKE '%' || ? || '%'", BAIRRO_Filter = BAIRRO + " LIKE '%' || ? || '%'", CIDADE_Filter = CIDADE + " LIKE '%' || ? || '%'";
        /// <summary>
        /// A prefix match on ZONA_ORDEM, so "12" matches both "12" and "123".
        /// </summary>
        public const string ZONA_ID_FILTER = "ZONA_ORDEM" + STMPT;

        // zone code typed as "zone,micro,region[rest]" (dots read as commas); each part up to 4 digits
        public const string HMMM = "zona", ZONA1_STRING = "micro", ZONA_REGION_STRING = "regiao", ZONA_GROUP_STRING = "grupo";
        /// <summary>
        /// Parts come only in order. "12,3,45,x" gives zona 12, micro 3, regiao 45 and grupo ",x",
        /// with grupo keeping its comma. "12345" fails because it has five digits, and spaces at
        /// either end are allowed.
        /// </summary>
        public const string ZONA_Filter = @"^\s*(?<zona>\d{1,4})(?:,(?<micro>\d{1,4})(?:,(?<regiao>\d{1,4})(?<grupo>,.*)?)?)?\s*$";
    }

    /// <summary>
    /// Setting names and sort suffixes read by the client list.
    /// </summary>
    public static class PARAMETROS
    {
        /// <summary>
        /// STRING_30 is the same text as TEXTOS.BIND_COLUNA_3.
        /// </summary>
        public const string STRING_73 = "CLIENTES_CamposVisiveis", STRING_32 = "CLIENTES_PermiteEditar", STRING_30 = "ZONA_ORDEM";
        public const string STRING_5 = "CLIENTES_COR_B", STRING_6 = "CLIENTES_COR_D", STRING_7 = "CLIENTES_COR_F", STRING_8 = "CLIENTES_COR_H", STRING_9 = "CLIENTES_COR_J";
        /// <summary>
        /// These are the same " ASC" and " DESC" suffixes as in TEXTOS.
        /// </summary>
        public const string STRING_10 = TEXTOS.ASC, STRING_11 = TEXTOS.DESC;
        public const string UNIDADEMEDIDA_CASASDECIMAIS = nameof(UNIDADEMEDIDA_CASASDECIMAIS);
    }
}

namespace commerce.Pages.Clientes
{
    /// <summary>
    /// The RASCUNHO value ClientesPage lists: 0 shows the registered clients.
    /// </summary>
    public static class ClientesTabTrigger { public const int ExibeClientes = 0; }

    /// <summary>
    /// Holds the same 0 as ClientesTabTrigger.ExibeClientes, but as a separate constant, so
    /// changing one leaves the other as it is.
    /// </summary>
    public static class ClientesPageType { public const int Clientes = 0; }
}
