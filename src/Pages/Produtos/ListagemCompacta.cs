namespace commerce.Pages.Produtos
{
    /// <summary>
    /// Binding context of the compact product listing: the listing keeps its rows tall enough for
    /// the image button when it is bound to one.
    /// </summary>
    public class ListagemCompacta
    {
    }
}
