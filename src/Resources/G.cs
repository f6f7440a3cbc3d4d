/*
 * Key strings come in two forms: const strings whose text equals their own name through nameof,
 * and get-only properties returning aka.bje calls. The class also holds the sort suffixes am and
 * the, a scanner prompt, and PRODUTO_ESTOQUE, where SEM_ESTOQUE and PRODUTO_EM_ESTOQUE share the
 * value 0 and so compare equal, while CONSIGNADO is -1.
 */
namespace commerce.Resources
{
    /// <summary>
    /// Keys and texts of the product catalogue (A.ProdutosViewModel): filter dictionary keys, sort
    /// labels, scanner text and the option keys of the configured order.
    /// </summary>
    static class G
    {
        /// <summary>
        /// Expression-bodied, so aka.bje.ow() runs on every read rather than once, and each
        /// property below behaves the same way.
        /// </summary>
        public static string filtroEstoque => aka.bje.ow();
        public static string filtroRepresentada => aka.bje.aEE();
        public static string filtroMarca => aka.bje.aEe();
        public static string grupo_id => aka.bje.aEF();
        public static string subgrupo_id => aka.bje.aEf();
        public static string filtroKit => aka.bje.tx();
        public static string filtroKitTipoItm => aka.bje.aEG();
        public static string grupoespecial_id => aka.bje.aEg();
        /// <summary>
        /// nameof makes the value the identifier itself, "filtroMixBasico", so renaming this
        /// constant also changes the key it holds.
        /// </summary>
        public const string filtroMixBasico = nameof(filtroMixBasico);
        public static string filtroCaixaAberta => aka.bje.Uf();
        public static string filtroGenero => aka.bje.aEH();
        public static string filtroLinha => aka.bje.aEh();
        public const string filtroColecao = nameof(filtroColecao);
        public static string ag_codalt => aka.bje.UA();
        public static string filtroPerfilCliente => aka.bje.aEi();
        public static string filtroOperacao => aka.bje.Uh();
        public const string filtroGrupoCliente = nameof(filtroGrupoCliente);
        public const string filtroSubgrupoCliente = nameof(filtroSubgrupoCliente);
        public static string filtroAgruparPorCodigoAlt => aka.bje.UE();
        public static string filtroAgruparCodAlt => aka.bje.aEB();
        public const string filtroApenasItensEmEstoque = nameof(filtroApenasItensEmEstoque);
        public static string filtroHitorico => aka.bje.aEJ();
        public const string cadastro_redes_id = nameof(cadastro_redes_id);
        public static string id_Preco => aka.bje.aEK();
        public static string id_tabestoque => aka.bje.aEd();

        /// <summary>
        /// Both suffixes begin with a space, so a label plus am reads, for example, "Preço (asc)".
        /// </summary>
        public const string am = " (asc)";
        public const string the = " (desc)";
        public const string AlinharCentro = "Alinhe o código de barras ao centro";

        /// <summary>
        /// Being const, these strings are copied into each referencing assembly at compile time, so
        /// changing one needs those callers rebuilt.
        /// </summary>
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
