/*
 * Rebuilds a table section's cells from the string dictionary bound to it each time the handler
 * runs, one cell per entry; the id constructor seeds the page's context with a ProdutoEx.
 */
using commerce.ViewModels.Produtos;
using Xamarin.Forms;
using System;
using System.Collections.Generic;
using Xamarin.Forms.Xaml;

namespace commerce
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class Produto_DetalhesPage : ContentPage
    {
        TableSection m_MainSection;

        public Produto_DetalhesPage()
        {
            InitializeComponent();
        }

        public Produto_DetalhesPage (Guid produtoId)
        {
            // The context is set before InitializeComponent, so bindings in the markup resolve
            // against it.
            this.BindingContext = new ProdutoEx { PRODUTO_ID = produtoId}; ;
            InitializeComponent ();
        }

        private void TableSection_PropertyChanged(object s, EventArgs e)
        {
            if (s is TableSection sec)
            {
                // Clearing first stops repeated calls from duplicating cells.
                sec?.Clear();

                var dic = sec?.BindingContext as Dictionary<string, string>;

                // A context that is not a dictionary leaves the section empty.
                if (dic == null) return;

                foreach (var i in dic)
                {
                    sec.Add(new Controls.TextDetailViewCell { Text = i.Key, Detail = i.Value });
                }
            }
        }
    }
}
