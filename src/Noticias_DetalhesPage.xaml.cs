/*
 * Shows the details of one news item. The constructor reads the FLASH row by id through the
 * synchronous connection, then carregar adds a view, saves it without waiting, and fills the
 * page's table with a section of subject and dates and a section holding the message text.
 */
using commerce.Controls;
using commerce.Controls.Xaml;
using commerce.DB;
using commerce.Resources;
using commerce.Util;
using Nextdata.Extensions;
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using ViewCell = Xamarin.Forms.ViewCell;

namespace commerce
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class Noticias_DetalhesPage : ContentPage
    {
        /// <summary>
        /// Null when no row has the given id, and then carregar adds nothing to the page.
        /// </summary>
        DB.FLASH f;

        public Noticias_DetalhesPage(Guid ID_FLASH)
        {
            InitializeComponent();

            var conn = Database.GetConnection(false);
            // The lock is held only for the lookup and is released before the page is built.
            using (conn.Lock(nameof(Noticias_DetalhesPage)))
            {            
                 f = conn.Find<FLASH>(ID_FLASH);                
            }

            carregar();
        }

        
        void carregar()
        {
            if (f != null)
            {
                var connAsync = Database.GetAsyncConnection(false);
                // The view count is raised on the loaded copy and UpdateAsync is not awaited, so
                // the page is built without waiting for the write to finish.
                f.QTD_VISTA++;
                connAsync.UpdateAsync(f);

                var lbl = new Label() { Text = (f?.TEXTO)??AppResources.ND, LineBreakMode = LineBreakMode.WordWrap };
                var stackMSG = new StackLayout(){ Padding = new Thickness() { Left = 15, Right = 15, Top = 10, Bottom = 10 } };
                var viewMSG = new ViewCell() { View = stackMSG };

                TableSection tc_infor = new TableSection((f?.ASSUNTO) ?? AppResources.ND)
                {
                    new TextCell() { Text = AppResources.assunto, Detail = (f?.ASSUNTO??AppResources.ND) },
                    new TextCell() { Text = AppResources.dtini, Detail = (f?.DATA_INICIO.ToString(AppResources.formatoDataString)??AppResources.ND) }
                };

                // Any end date after 1 January 2030 is shown as the always-available text, not as
                // a date: 31 December 2099 shows that text, while 15 March 2025 shows the
                // formatted date.
                if (f.DATA_FIM > new DateTime(2030, 1, 1))
                {
                    tc_infor.Add(new TextCell() { Text = AppResources.dtfim, Detail = AppResources.sempredisponivel });
                }
                else
                {
                    tc_infor.Add(new TextCell() { Text = AppResources.dtfim, Detail = (f?.DATA_FIM.ToString(AppResources.formatoDataString)??AppResources.ND) });
                }

                Views.Root.Add(tc_infor);

                stackMSG.Children.Add(lbl);                

                TableSection tc_msg = new TableSection()
                {
                    new TextCell() { Text = AppResources.mensagem },
                    viewMSG
                };

                Views.Root.Add(tc_msg);

                // Each time the label resizes, the cell height becomes the label height plus the
                // top and bottom padding, so a 60-unit label gives 60 + 10 + 10 = 80.
                lbl.SizeChanged += delegate
                {
                    viewMSG.Height = lbl.Height + stackMSG.Padding.Bottom + stackMSG.Padding.Top;
                };
            }
        }
    }
}
