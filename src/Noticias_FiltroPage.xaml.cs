/*
 * A filter page whose channel tap is passed on to the NoticiaFiltro view model.
 */
using commerce.Controls;
using commerce.Resources;
using commerce.ViewModels.Mensagens;
using System;

namespace commerce
{
    public partial class Noticias_FiltroPage : BasePage
    {
        public Noticias_FiltroPage()
        {
            InitializeComponent();
        }

        /// <summary>
        /// If the binding context is not a NoticiaFiltro, the tap does nothing.
        /// </summary>
        public void CANAL_OnTapped(object sender, EventArgs e)
        {
            if (BindingContext is NoticiaFiltro m)
            {
                m.CanalSelecionado();
            }
        }
    }
}
