/*
 * Builds the list of basic-mix targets for the current client within one product group and binds
 * it to the grdSubgrupos grid. The constructor loads three sets in one locked read: the mix rows
 * for the client's activity branch, the client's own progress rows and all product subgroups. It
 * then joins them in memory. Each mix of the requested group becomes a BigMix row with progress,
 * target and label, unless the client has already reached its target.
 */
using commerce.Controls;
using commerce.DB;
using commerce.Infrastructure.SQLite;
using commerce.Util;
using System;
using System.Collections.Generic;
using System.Linq;
using Xamarin.Forms;

namespace commerce.Pages.Pedidos
{
    public partial class Pedido_MixBasico2Page : BasePage
    {
        /// <summary>
        /// Grid row model; a META of -1 marks a mix tied to a subgroup, whose target is not
        /// displayed.
        /// </summary>
        public class BigMix
        {
            public MIXBASICO MIX { get; set; }
            public int ATINGIDO { get; set; }
            public int META { get; set; }
            public string DESCRICAO { get; set; }

            /// <summary>
            /// For ATINGIDO 3 and META 10 this gives "3 / 10"; any negative META gives an empty
            /// string.
            /// </summary>
            public string META_ATINGIDO
            {
                get
                {
                    if (META < 0)
                    {
                        return "";
                    }
                    else
                    {
                        return ATINGIDO.ToString() + " / " + META.ToString();
                    }
                }
            }
        }

        public Pedido_MixBasico2Page(Page parent, Guid idProdGrupo)
        {
            InitializeComponent();
            CLIENTE aux;
            List<MIXBASICO> listMix;
            List<MIXBASICOCLI> listMixCLI;
            List<PRODSUBGRUPO> listSubGrupo;
            List<BigMix> listMIxFinal = new List<BigMix>();

            // The client is read once here, and the queries below filter on its activity branch
            // and its id.
            aux = A.S.Instance.Cliente;

            var conn = Database.GetConnection(false);
            // All three reads happen under one connection lock, so the in-memory joins below work
            // on lists loaded together.
            using (conn.Lock())
            {
                listMix = conn.Table<MIXBASICO>().Where(x => x.ID_RAMOATIVIDADE == aux.ID_RAMOATIVIDADE).ToList();
                listMixCLI = conn.Table<MIXBASICOCLI>().Where(x => x.ID_CLIENTE == aux.CLIENTE_ID).ToList();
                listSubGrupo = conn.Table<PRODSUBGRUPO>().ToList();
            }

            foreach(var rMix in listMix)
            {
                bool found = false;

                foreach(var rCLI in listMixCLI)
                {
                    // A mix is hidden once any client row for it has reached the target; only rows
                    // still below META are shown, and a reached row still sets found so the
                    // group check below does not add it with zero progress.
                    if(rMix.MIXBASICO_ID == rCLI.ID_MIXBASICO)
                    {
                        // Progress is compared with the mix's own META even when the displayed
                        // META becomes -1. Each matching client row adds its own entry, so two
                        // progress rows for one mix give two grid rows.
                        if(rMix.ID_PRODGRUPO == idProdGrupo && rCLI.ATINGIDO < rMix.META)
                        {
                            BigMix tMix = new BigMix();

                            tMix.MIX = rMix;
                            tMix.ATINGIDO = rCLI.ATINGIDO;
                            if(rMix.ID_PRODSUBGRUPO != Guid.Empty)
                            {
                                tMix.META = -1;
                            }
                            else
                            {
                                tMix.META = rMix.META;
                            }

                            // The subgroup's description is used when one matches, otherwise the
                            // mix's own, as happens when the subgroup id is empty.
                            var rSubGrupo = listSubGrupo.Find(s => s.PRODSUBGRUPO_ID == rMix.ID_PRODSUBGRUPO);
                            if(rSubGrupo != null)
                            {
                                tMix.DESCRICAO = rSubGrupo.DESCRICAO;
                            }
                            else
                            {
                                tMix.DESCRICAO = rMix.DESCRICAO;
                            }

                            listMIxFinal.Add(tMix);
                        }

                        found = true;
                    }

                }

                // A mix with no client progress row in the requested group is listed with zero
                // progress.
                if(found == false && rMix.ID_PRODGRUPO == idProdGrupo)
                {
                    BigMix tMix = new BigMix();

                    tMix.MIX = rMix;
                    tMix.ATINGIDO = 0;
                    if(rMix.ID_PRODSUBGRUPO != Guid.Empty)
                    {
                        tMix.META = -1;
                    }
                    else
                    {
                        tMix.META = rMix.META;
                    }

                    var rSubGrupo = listSubGrupo.Find(s => s.PRODSUBGRUPO_ID == rMix.ID_PRODSUBGRUPO);
                    if(rSubGrupo != null)
                    {
                        tMix.DESCRICAO = rSubGrupo.DESCRICAO;
                    }
                    else
                    {
                        tMix.DESCRICAO = rMix.DESCRICAO;
                    }


                    listMIxFinal.Add(tMix);
                }

            }

            grdSubgrupos.ItemsSource = listMIxFinal;
        }

        void grdSubgrupos_OnClick(object sender, EventArgs e)
        {
            // With nothing selected the cast yields null; an item of another type would throw
            // InvalidCastException.
            BigMix rMix = (BigMix)grdSubgrupos.SelectedItem;
        }
    }
}
