namespace commerce.ViewModels
{
    /// <summary>Setting keys and image names of the product list rows (ProdutoLst).</summary>
    static class CustomConfig
    {
        public const string FONTE_TAMANHO_OPERACAO = nameof(FONTE_TAMANHO_OPERACAO);
        public const string FONTE_TAMANHO_CONFIG = nameof(FONTE_TAMANHO_CONFIG);
        public const string PATH_IMAGES = nameof(PATH_IMAGES);
        public const string CORATRIBURADO = nameof(CORATRIBURADO);
        public const string StarProdutoOff = "star_produto_off.png";
    }
}
