namespace commerce.Resources
{
    /// <summary>
    /// Keys of the product list layouts (MultiView).
    /// </summary>
    internal static class Layout
    {
        internal static class ListaProduto
        {
            /// <summary>
            /// User setting holding the last layout chosen (0, 1 or 2).
            /// </summary>
            public const string chave_DefaultView = "ListaProduto_DefaultView";

            /// <summary>
            /// Terminal flags of the list; flag 3 opens in the second layout.
            /// </summary>
            public const string opcoes_DefaultView = "ListaProduto_Opcoes";

            /// <summary>
            /// Namespace of the layout views named by View1, View2 and View3.
            /// </summary>
            public const string Type_Base = "commerce.Views.Produtos.";
        }
    }
}
