/*
 * Builds and shows a grid of basic-mix goals for the current client, and opens a detail page when
 * a subgroup row is tapped. The constructor reads, under a database lock, the mixes for the
 * client's activity branch, the client's achieved counts and all product groups. It then keeps at
 * most one row per product group: the first mix in query order that either has no client record or
 * is still below its goal. Rows for mixes with a subgroup get META -1, which hides their counter,
 * and only those rows lead to the detail page.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using commerce.DB;
using Xamarin.Forms;

namespace commerce.Pages.Pedidos
{
	public partial class Pedido_MixBasicoPage : commerce.Controls.BasePage
    {
        public class BigMix
        {
            public MIXBASICO MIX { get; set; }
            public int ATINGIDO { get; set; }
            public int META { get; set; }
            public string DESCRICAO { get; set; }
            public string META_ATINGIDO
            {
                get
                {
					// A negative goal shows as empty text; otherwise ATINGIDO 3 and META 5 give
					// "3/5".
					if (META < 0)
						return "";
                    return ATINGIDO.ToString() + "/" + META.ToString();
                }
            }
        }
        
        public Pedido_MixBasicoPage()
        {
            InitializeComponent();

            List<BigMix> bigList = new List<BigMix>();
            HashSet<System.Guid> listgrupo = new HashSet<Guid>();

            var aux = A.S.Instance.Cliente;
			List<MIXBASICO> mixes;
			List<MIXBASICOCLI> atingidos;
			List<PRODGRUPO> groups;
			var db = Util.Database.GetConnection(false);
			// All three reads run inside one lock, and the list building after it works only on
			// the copies in memory.
			using (db.Lock("Pedido_MixBasicoPage"))
			{
				mixes = db.Table<MIXBASICO>().Where(m => m.ID_RAMOATIVIDADE == aux.ID_RAMOATIVIDADE).ToList();
				atingidos = db.Table<MIXBASICOCLI>().Where(m => m.ID_CLIENTE == aux.CLIENTE_ID).ToList();
				groups = db.Table<PRODGRUPO>().ToList();
			}
		
            foreach (var rMix in mixes)
            {
                bool achou = false;

                foreach (var rMixCli in atingidos)
                {
                    if (rMix.MIXBASICO_ID == rMixCli.ID_MIXBASICO)
                    {
                        // A mix that has already met its goal adds no row and does not claim its
                        // group, so a later mix of the same group can still appear.
                        if (rMixCli.ATINGIDO < rMix.META && !listgrupo.Contains(rMix.ID_PRODGRUPO))
                        {
                            BigMix _new = new BigMix();
                            _new.MIX = rMix;
                            _new.ATINGIDO = rMixCli.ATINGIDO;
                            // Subgroup mixes set META to -1, so META_ATINGIDO returns empty text
                            // for them.
                            if (rMix.ID_PRODSUBGRUPO != Guid.Empty)
                                _new.META = -1;
                            else
                                _new.META = rMix.META;

                            // The product group's description is used when the group exists;
                            // otherwise the mix's own description is used.
                            var g = groups.Find(g2 => g2.PRODGRUPO_ID == rMix.ID_PRODGRUPO);
                            if (g != null)
                                _new.DESCRICAO = g.DESCRICAO;
                            else
                                _new.DESCRICAO = rMix.DESCRICAO;

                            listgrupo.Add(rMix.ID_PRODGRUPO);

                            bigList.Add(_new);
                        }
                        

                        // This is set even when the goal is met, so met mixes never fall into the
                        // branch below.
                        achou = true;
                    }
                }

                if (!achou)
                {
                    // A mix with no client record shows with 0 achieved, unless its group already
                    // has a row.
                    if (!listgrupo.Contains(rMix.ID_PRODGRUPO))
                    {
                        BigMix _new = new BigMix();
                        _new.MIX = rMix;
                        _new.ATINGIDO = 0;
                        if (rMix.ID_PRODSUBGRUPO != Guid.Empty)
                            _new.META = -1;
                        else
                            _new.META = rMix.META;

                        var g = groups.Find(g2 => g2.PRODGRUPO_ID == rMix.ID_PRODGRUPO);
                        if (g != null)
                            _new.DESCRICAO = g.DESCRICAO;
                        else
                            _new.DESCRICAO = rMix.DESCRICAO;

                        listgrupo.Add(rMix.ID_PRODGRUPO);

                        bigList.Add(_new);
                    }
                }
            }

            grdMix.ItemsSource = bigList;
        }

		private void grdMix_OnClick(object sender, EventArgs e)
        {
            var fat = (BigMix)grdMix.SelectedItem;
            if (fat.MIX.ID_PRODSUBGRUPO != Guid.Empty)
            {
                // The detail page gets null and the tapped row's product group id.
                Pedido_MixBasico2Page mix2 = new Pedido_MixBasico2Page(null, fat.MIX.ID_PRODGRUPO);
                Navigation.PushAsync(mix2);
            }

            grdMix.SelectedItem = null;
        }
    }
}
