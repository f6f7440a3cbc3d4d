/*
 * Holds the startup progress and description as bindable values; each setter goes through
 * SetProperty so that bound views are notified of changes.
 */
using aka;
using commerce.Infrastructure;
using commerce.Infrastructure.Mvvm;

namespace commerce.ViewModels.Sistema {

    public class StartupPage : Base
    {
        private double _progresso;
        private string _descricao;

        public double Progresso
        {
            get => _progresso;
            set => SetProperty(ref _progresso, value, bje.FT());
        }

        public string Descricao
        {
            get => _descricao;
            set => SetProperty(ref _descricao, value, bje.bM());
        }
    }
}
