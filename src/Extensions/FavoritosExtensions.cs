using System;
using System.Collections.Generic;
using commerce.Resources;
using Xamarin.Forms;

namespace commerce.Extensions
{
    /// <summary>
    /// The favourites selection shared by the product list, the product page and the favourite-list
    /// editor. It exists from the first use of Instance until DisposeInstance; Aberto tells whether it exists.
    /// </summary>
    public class FavoritosExtensions
    {
        static FavoritosExtensions _instance;

        public static FavoritosExtensions Instance => _instance ?? (_instance = new FavoritosExtensions());
        public static bool Aberto => _instance != null;
        public static void DisposeInstance() => _instance = null;

        /// <summary>Selected product ids, keyed by alternate code (or the product id as text when it has none).</summary>
        public Dictionary<string, List<Guid>> LFavoritoProdutosMem { get; set; }
        public bool MostrarIconeFavorito { get; set; }
        public bool NaoProcurarFavoritos { get; set; }
        public Guid Favorito_ID { get; set; }
        /// <summary>The list groups rows by alternate code: a row is marked when any product of its code is selected.</summary>
        public bool bUsarCodAlt { get; set; }

        public ImageSource AlteraImagem(Guid produtoId, string codigoAlt)
        {
            var key = string.IsNullOrEmpty(codigoAlt) ? produtoId.ToString() : codigoAlt;
            var marcado = LFavoritoProdutosMem != null && LFavoritoProdutosMem.TryGetValue(key, out var ids)
                && (bUsarCodAlt ? ids.Count > 0 : ids.Contains(produtoId));
            return ImageSource.FromFile(marcado ? AppResources.TradeIcon : AppResources.TradeIcon2);
        }
    }
}
