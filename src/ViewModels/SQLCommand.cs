namespace commerce.ViewModels
{
    /// <summary>
    /// SQL, formats, setting keys and lock names of the product view model (Produto). The
    /// fragments marked {0} receive ids formatted by the caller; the other values go as parameters.
    /// </summary>
    internal static class SQLCommand
    {
        internal const string EMPTY = "", SPACE = " ", SPACE_EM_DASH_SPACE = " — ", SPLIT_IN_SEPARATOR = "','";
        internal const string FORMAT_DECIMAL = "N2", FORMATTER_ESTOQUEAVK_UNIDADEMEDIDA = "{0} {1}", FORMATTER_Produto_ProdutoGrade3 = " {0}";
        internal const string FORMATTER_Produto_Embalagem = "{2} {0}: {1:N2}";
        internal const string FORMATTER_Produto = "Produto", FORMATTER_Produto_Tarefa = "Produto {0}: carregando", FORMATTER_Produto_Concluido = "Produto {0}: carregado";
        internal const string FILE_NOIMAGE = "sem_foto_produto.png";

        // Column names read by id, and setting keys.
        internal const string SELECT_NOME_DESCRICAO = "DESCRICAO", SELECT_PRODGRUPO_LIBERAKITFECHADO = "LIBERAKITFECHADO";
        internal const string SQLGERAL = nameof(SQLGERAL), TABPRECO_CLIENTE_DEFAULT = nameof(TABPRECO_CLIENTE_DEFAULT), PRODUTO_IMAGEPATH = Util.AppConfig.FOTOPROD_DIR;

        // Names the connection lock records for each read.
        internal const string SELECT_BY_PRODUTO_ID = nameof(SELECT_BY_PRODUTO_ID), SQL_SELECT_PRECOTABELA = nameof(SQL_SELECT_PRECOTABELA),
            SQL_SELECT_PRODUTOEMBALAGEM = nameof(SQL_SELECT_PRODUTOEMBALAGEM), SQL_SELECT_PRODUTOIMAGEM_WHERE = nameof(SQL_SELECT_PRODUTOIMAGEM_WHERE),
            SQL_SELECT_PRODUTOSCORES = nameof(SQL_SELECT_PRODUTOSCORES), SQL_SELECT_ESTOQUE = nameof(SQL_SELECT_ESTOQUE), SQL_SELECT_KITPROMOPRODUTO = nameof(SQL_SELECT_KITPROMOPRODUTO),
            SELECT_ClienteDesc_ID_CLIENTE_ID_TABPRECO_ID_PRODGRUPO = nameof(SELECT_ClienteDesc_ID_CLIENTE_ID_TABPRECO_ID_PRODGRUPO),
            SELECT_HoldingDescMarca_ID_HOLDING_ID_ESTOQUELOC_ID_TABPRECO_ID_MARCA = nameof(SELECT_HoldingDescMarca_ID_HOLDING_ID_ESTOQUELOC_ID_TABPRECO_ID_MARCA),
            SELECT_HoldingDescProdGrupo_ID_HOLDING_ID_ESTOQUELOC_ID_TABPRECO_ID_PRODGRUPO = nameof(SELECT_HoldingDescProdGrupo_ID_HOLDING_ID_ESTOQUELOC_ID_TABPRECO_ID_PRODGRUPO);

        // Promotions valid today (start <= ? and end >= ?), of a price table and product, or of the
        // product in any table (...0).
        internal const string SQL_SELECT_PRECOTABELAPROMO = "SELECT * FROM PROMO WHERE DATA_INI <= ? AND DATA_FIM >= ? AND ID_TAB = ? AND ID_PROD = ?";
        internal const string SQL_SELECT_PRECOTABELAPROMOQNT = "SELECT * FROM PROMOQNT WHERE DATA_INI <= ? AND DATA_FIM >= ? AND ID_TAB = ? AND ID_PROD = ? ORDER BY QNTMIN";
        internal const string SQL_SELECT_PRECOTABELAPROM0 = "SELECT * FROM PROMO WHERE DATA_INI <= ? AND DATA_FIM >= ? AND ID_PROD = ? LIMIT 1";
        internal const string SQL_SELECT_PRECOTABELAPROMOQNT0 = "SELECT * FROM PROMOQNT WHERE DATA_INI <= ? AND DATA_FIM >= ? AND ID_PROD = ? ORDER BY QNTMIN";

        // The product and its siblings (same alternate code), one row per colour, grade item and
        // stock location: Item1 id, Item2 first photo, Item3/Item4 colour names, Item5 1 when it has
        // a colour, Item6/Item7 colour ids, Item8 grade id, Item9/Item10 first and last grade
        // occurrence, Item11/Item12 grade item name and id, Item13 grade id, Item14 the grade item's
        // quantities and Item15 the grade's labels ('§'-joined, a missing label empty), Item16
        // stock location, Item17 group, Item18 subgroup.
        internal const string SQL_PRODUTOSGRADES_01 = "SELECT PRODUTO.PRODUTO_ID AS Item1, ",
            SQL_PRODUTOSGRADES_02 = "(SELECT ARQUIVO FROM PRODUTO_FOTO WHERE PRODUTO_FOTO.ID_PRODUTO = PRODUTO.PRODUTO_ID ORDER BY ORDEM LIMIT 1) AS Item2, ",
            SQL_PRODUTOSGRADES_03 = "COR1.DESCRICAO AS Item3, COR2.DESCRICAO AS Item4, ",
            SQL_PRODUTOSGRADES_04 = "(COR1.PRODCOR_ID IS NOT NULL) AS Item5, ",
            SQL_PRODUTOSGRADES_05 = "PRODUTO.ID_PRODCOR1 AS Item6, PRODUTO.ID_PRODCOR2 AS Item7, PRODUTO.ID_PRODGRADE AS Item8, ",
            SQL_PRODUTOSGRADES_06 = "PRODUTO.OCINICIAL AS Item9, PRODUTO.OCFINAL AS Item10, ",
            SQL_PRODUTOSGRADES_07 = "PRODGRADE_ITM.DESCRICAO AS Item11, PRODGRADE_ITM.PRODGRADEITM_ID AS Item12, PRODUTO.ID_PRODGRADE AS Item13, ",
            SQL_PRODUTOSGRADES_08 = "PRODGRADE_ITM.QNT_1 || '§' || PRODGRADE_ITM.QNT_2 || '§' || PRODGRADE_ITM.QNT_3 || '§' || PRODGRADE_ITM.QNT_4 || '§' || ",
            SQL_PRODUTOSGRADES_09 = "PRODGRADE_ITM.QNT_5 || '§' || PRODGRADE_ITM.QNT_6 || '§' || PRODGRADE_ITM.QNT_7 || '§' || PRODGRADE_ITM.QNT_8 || '§' || ",
            SQL_PRODUTOSGRADES_10 = "PRODGRADE_ITM.QNT_9 || '§' || PRODGRADE_ITM.QNT_10 || '§' || PRODGRADE_ITM.QNT_11 || '§' || PRODGRADE_ITM.QNT_12 || '§' || ",
            SQL_PRODUTOSGRADES_11 = "PRODGRADE_ITM.QNT_13 || '§' || PRODGRADE_ITM.QNT_14 || '§' || PRODGRADE_ITM.QNT_15 || '§' || PRODGRADE_ITM.QNT_16 || '§' || ",
            SQL_PRODUTOSGRADES_12 = "PRODGRADE_ITM.QNT_17 || '§' || PRODGRADE_ITM.QNT_18 || '§' || PRODGRADE_ITM.QNT_19 || '§' || PRODGRADE_ITM.QNT_20 AS Item14, ",
            SQL_PRODUTOSGRADES_13 = "IFNULL(PRODGRADE.DESC_1, '') || '§' || IFNULL(PRODGRADE.DESC_2, '') || '§' || IFNULL(PRODGRADE.DESC_3, '') || '§' || IFNULL(PRODGRADE.DESC_4, '') || '§' || ",
            SQL_PRODUTOSGRADES_14 = "IFNULL(PRODGRADE.DESC_5, '') || '§' || IFNULL(PRODGRADE.DESC_6, '') || '§' || IFNULL(PRODGRADE.DESC_7, '') || '§' || IFNULL(PRODGRADE.DESC_8, '') || '§' || ",
            SQL_PRODUTOSGRADES_15 = "IFNULL(PRODGRADE.DESC_9, '') || '§' || IFNULL(PRODGRADE.DESC_10, '') || '§' || IFNULL(PRODGRADE.DESC_11, '') || '§' || IFNULL(PRODGRADE.DESC_12, '') || '§' || ",
            SQL_PRODUTOSGRADES_16 = "IFNULL(PRODGRADE.DESC_13, '') || '§' || IFNULL(PRODGRADE.DESC_14, '') || '§' || IFNULL(PRODGRADE.DESC_15, '') || '§' || IFNULL(PRODGRADE.DESC_16, '') || '§' || ",
            SQL_PRODUTOSGRADES_17 = "IFNULL(PRODGRADE.DESC_17, '') || '§' || IFNULL(PRODGRADE.DESC_18, '') || '§' || IFNULL(PRODGRADE.DESC_19, '') || '§' || IFNULL(PRODGRADE.DESC_20, '') AS Item15, ",
            SQL_PRODUTOSGRADES_18 = "ESTOQUE.ID_ESTOQUELOC AS Item16, ",
            SQL_PRODUTOSGRADES_19 = "PRODUTO.ID_GRUPO AS Item17, ",
            SQL_PRODUTOSGRADES_20 = "PRODUTO.ID_SUBG AS Item18 ",
            SQL_PRODUTOSGRADES_21 = "FROM PRODUTO ",
            SQL_PRODUTOSGRADES_22 = "LEFT JOIN PRODCOR COR1 ON COR1.PRODCOR_ID = PRODUTO.ID_PRODCOR1 ",
            SQL_PRODUTOSGRADES_23 = "LEFT JOIN PRODCOR COR2 ON COR2.PRODCOR_ID = PRODUTO.ID_PRODCOR2 ",
            SQL_PRODUTOSGRADES_24 = "LEFT JOIN PRODGRADE ON PRODGRADE.PRODGRADE_ID = PRODUTO.ID_PRODGRADE ",
            SQL_PRODUTOSGRADES_25 = "LEFT JOIN PRODGRADE_ITM ON PRODGRADE_ITM.ID_PRODUTO = PRODUTO.PRODUTO_ID ",
            SQL_PRODUTOSGRADES_26 = "LEFT JOIN ESTOQUE ON ESTOQUE.ID_PRODUTO = PRODUTO.PRODUTO_ID ",
            SQL_PRODUTOSGRADES_27 = "AND ESTOQUE.__ATTRIB__ <> 3 ",
            SQL_PRODUTOSGRADES_28 = "WHERE PRODUTO.__ATTRIB__ <> 3 ",
            SQL_PRODUTOSGRADES_29 = "AND (PRODGRADE_ITM.PRODGRADEITM_ID IS NULL OR PRODGRADE_ITM.__ATTRIB__ <> 3) ",
            SQL_PRODUTOSGRADES_30 = "AND ";
        internal const string FORMATTER_Produtos_WhereCodigoAlt = "PRODUTO.CODIGOALT = '{0}'", FORMATTER_Produtos_WhereProdutoId = "PRODUTO.PRODUTO_ID = '{0}'";
        internal const string FORMATTER_Produtos_And_NotInMarcas = " AND COALESCE(ESTOQUE.ID_ESTOQUELOC, '') NOT IN ('{0}')";

        // Stock locations of the product with stock (the quantity of it in the order being edited,
        // the parameter, counts as available), and the locations themselves.
        internal const string SQL_SELECT_ESTOQUELOC_WITH_VISIVEL = "SELECT ESTOQUELOC.ESTOQUELOC_ID AS Item1, COALESCE(ESTOQUELOC.VISIVEL, 1) AS Item2 FROM ESTOQUE INNER JOIN ESTOQUELOC ON ESTOQUELOC.ESTOQUELOC_ID = ESTOQUE.ID_ESTOQUELOC WHERE ";
        internal const string FORMATTER_EstoqueLoc_Produto = "ESTOQUE.ID_PRODUTO = '{0}'", SQL_SELECT_ESTOQUELOC_WITH_VISIVEL_WHERE_2 = " AND ESTOQUE.__ATTRIB__ <> 3 AND ESTOQUE.QUANT + ? > 0";
        internal const string FORMATTER_AND_IDESTOQUELOC = " AND ESTOQUE.ID_ESTOQUELOC = '{0}'", FORMAT_EstoqueLoc_NotInMarcas = " AND ESTOQUE.ID_ESTOQUELOC NOT IN ('{0}')";
        internal const string SQL_QUERY_PQEMWHERE = "SELECT TOTAL(QUANTIDADE) FROM PEDIDO_PRODUTO WHERE __ATTRIB__ <> 3",
            FORMATTER_AND_ID_PEDIDO = " AND ID_PEDIDO = '{0}' AND ID_PRODUTO = '{1}'", FORMATTER_AND_ID_SESSAO = " AND ID_ESTOQUELOC = '{0}'";
        internal const string SQL_SELECT_FROM_ESTOQUELOC = "SELECT * FROM ESTOQUELOC WHERE __ATTRIB__ <> 3",
            FORMAT_EstoqueLoc_And_In_LocaisDeEstoques = " AND ESTOQUELOC_ID IN ('{0}')", SQL_SELECT_FROM_ESTOQUELOC_WHERE_END = " ORDER BY ORDEM";
    }
}
