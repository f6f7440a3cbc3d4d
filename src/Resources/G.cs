namespace commerce.Resources
{
    /// <summary>
    /// Keys and texts of the product catalogue (A.ProdutosViewModel): filter dictionary keys, sort
    /// labels, scanner text and the option keys of the configured order.
    /// </summary>
    static class G
    {
        public const string filtroEstoque = nameof(filtroEstoque);
        public const string filtroRepresentada = nameof(filtroRepresentada);
        public const string filtroMarca = nameof(filtroMarca);
        public const string grupo_id = nameof(grupo_id);
        public const string subgrupo_id = nameof(subgrupo_id);
        public const string filtroKit = nameof(filtroKit);
        public const string filtroKitTipoItm = nameof(filtroKitTipoItm);
        // Used as a PRODUTO column in the query ("PRODUTO." + key).
        public const string grupoespecial_id = "ID_PRODGRPESP";
        public const string filtroMixBasico = nameof(filtroMixBasico);
        public const string filtroCaixaAberta = nameof(filtroCaixaAberta);
        public const string filtroGenero = nameof(filtroGenero);
        public const string filtroLinha = nameof(filtroLinha);
        public const string filtroColecao = nameof(filtroColecao);
        public const string ag_codalt = nameof(ag_codalt);
        public const string filtroPerfilCliente = nameof(filtroPerfilCliente);
        public const string filtroOperacao = nameof(filtroOperacao);
        public const string filtroGrupoCliente = nameof(filtroGrupoCliente);
        public const string filtroSubgrupoCliente = nameof(filtroSubgrupoCliente);
        public const string filtroAgruparPorCodigoAlt = nameof(filtroAgruparPorCodigoAlt);
        public const string filtroAgruparCodAlt = nameof(filtroAgruparCodAlt);
        public const string filtroApenasItensEmEstoque = nameof(filtroApenasItensEmEstoque);
        public const string filtroHitorico = nameof(filtroHitorico);
        public const string cadastro_redes_id = nameof(cadastro_redes_id);
        public const string id_Preco = nameof(id_Preco);
        public const string id_tabestoque = nameof(id_tabestoque);

        public const string am = " (asc)";
        public const string the = " (desc)";
        public const string AlinharCentro = "Alinhe o código de barras ao centro";

        public const string app_opcao_config = nameof(app_opcao_config);
        public const string app_agrup = nameof(app_agrup);
        public const string app_order_config = nameof(app_order_config);
        public const string app_order_config_cod_int = nameof(app_order_config_cod_int);
        public const string app_order_config_cod_principal = nameof(app_order_config_cod_principal);
        public const string app_order_config_cod_fabrica = nameof(app_order_config_cod_fabrica);
        public const string app_order_config_dec2 = nameof(app_order_config_dec2);
        public const string app_order_config_qtbase = nameof(app_order_config_qtbase);
        public const string app_order_config_peso = nameof(app_order_config_peso);

        /// <summary>Stock quantity marks of the stock sort: above PRODUTO_EM_ESTOQUE in stock, SEM_ESTOQUE none, CONSIGNADO consigned.</summary>
        public enum PRODUTO_ESTOQUE { SEM_ESTOQUE = 0, PRODUTO_EM_ESTOQUE = 0, CONSIGNADO = -1 }
    }
}
