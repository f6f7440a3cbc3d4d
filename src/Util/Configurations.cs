namespace commerce
{
    /// <summary>
    /// Names of the user and terminal settings read and written by these keys.
    /// </summary>
    internal static class Configurations
    {
        public const string EXIBE_PRODUTOS_SEM_ESTOQUE = nameof(EXIBE_PRODUTOS_SEM_ESTOQUE);
        public const string VALIDAR_ESTOQUE_PEDIDO = nameof(VALIDAR_ESTOQUE_PEDIDO);
        public const string VALIDAR_ESTOQUE_PKT_CHEIO = nameof(VALIDAR_ESTOQUE_PKT_CHEIO);
        public const string EXIBIR_IMAGENS_PRODUTOS = nameof(EXIBIR_IMAGENS_PRODUTOS);
        public const string PERMITE_LIBERAR_PKT_FECHADO = nameof(PERMITE_LIBERAR_PKT_FECHADO);
        public const string BLOQUEAR_ALTERACAO_PRECO = nameof(BLOQUEAR_ALTERACAO_PRECO);
        public const string QUANTITY_DECIMAL = nameof(QUANTITY_DECIMAL);
    }
}
