/*
 * Backs a modal legend screen. A caller passes the entries to show, each with a title, subtitle,
 * colour and image, plus flags that decide whether the colour and image parts and the close button
 * appear. The colour and image flags are fixed at construction, while the close button's
 * visibility can still be changed and notifies the view. The cancel command closes the modal
 * through the navigation service.
 */
using commerce.ViewModels.Services;
using System.Collections.Generic;
using System.Windows.Input;
using Xamarin.Forms;


namespace commerce.ViewModels.Sistema
{
    public class LegendaVM : Base
    {
        private ICommand _CancelarCmd;
        private List<Legenda> _lLegendas;
        /// <summary>
        /// Set only by the constructor and exposed without a setter, so the view reads a value that
        /// does not change afterwards.
        /// </summary>
        private bool _CorIsVisible;
        private bool _ImageIsVisible;
        private bool _FecharIsVisible;
        private INavigationService NavigationService;

        public ICommand CancelarCommand
        {
            get { return _CancelarCmd; }
            set { _CancelarCmd = value; }
        }
        public List<Legenda> lLegendas
        {
            get { return _lLegendas; }
            set { _lLegendas = value; }
        }
        public bool CorIsVisible
        {
            get { return _CorIsVisible; }
        }
        public bool ImageIsVisible
        {
            get { return _ImageIsVisible; }
        }
        public bool FecharIsVisible
        {
            get { return _FecharIsVisible; }
            set { SetProperty(ref _FecharIsVisible, value); }
        }

        /// <summary>
        /// OcultarFechar is inverted, so by default (false) the close button is visible; passing
        /// true hides it.
        /// </summary>
        public LegendaVM(List<Legenda> l, bool CorIsVisible = false, bool ImageIsVisible = false, bool OcultarFechar = false)
        {
            lLegendas = l;
            _CorIsVisible = CorIsVisible;
            _ImageIsVisible = ImageIsVisible;
            _FecharIsVisible = !OcultarFechar;
            // The navigation service is looked up once here and reused by every cancel.
            NavigationService = DependencyService.Get<INavigationService>();
            CancelarCommand = new Command(_CancelarCommand);
            // Raised explicitly because the field was assigned directly rather than through
            // SetProperty.
            OnPropertyChanged(nameof(FecharIsVisible));
        }

        public void _CancelarCommand()
        {
            NavigationService.PopModalAsync();
        }

        /// <summary>
        /// One row of the legend; its properties are plain, so setting them raises no change
        /// notification.
        /// </summary>
        public class Legenda
        {
            private string _TITULO;
            private string _SUBTITULO;
            private Color _COR;
            private ImageSource _IMAGEM;

            public string TITULO
            {
                get { return _TITULO; }
                set { _TITULO = value; }
            }
            public string SUBTITULO
            {
                get { return _SUBTITULO; }
                set { _SUBTITULO = value; }
            }
            public Color COR
            {
                get { return _COR; }
                set { _COR = value; }
            }
            public ImageSource IMAGEM
            {
                get { return _IMAGEM; }
                set { _IMAGEM = value; }
            }
        }
    }
}
