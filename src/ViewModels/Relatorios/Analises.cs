/*
 * Groups the report screens' view models under one titled parent: a Dashboard and a Metas view
 * model are created with the object, and Relatorios holds an untyped value that is set from
 * outside.
 */
using commerce.Infrastructure;
using commerce.Infrastructure.Mvvm;
using commerce.Resources;

namespace commerce.ViewModels.Relatorios {

    public class Analises : Base
    {
        /// <summary>
        /// Created eagerly, so Dashboard and Metas are never null unless a caller assigns null
        /// through the plain setters.
        /// </summary>
        private commerce.ViewModels.Relatorios.Dashboard.Dashboard _dashboard = new commerce.ViewModels.Relatorios.Dashboard.Dashboard();
        public commerce.ViewModels.Relatorios.Dashboard.Dashboard Dashboard
        {
            get { return _dashboard; }
            set { _dashboard = value; }
        }
        private commerce.ViewModels.Relatorios.Metas.Metas _metas = new commerce.ViewModels.Relatorios.Metas.Metas();
        public commerce.ViewModels.Relatorios.Metas.Metas Metas
        {
            get { return _metas; }
            set { _metas = value; }
        }

        private object _relatorios;
        public object Relatorios
        {
            get { return _relatorios; }
            set { _relatorios = value; }
        }

        public Analises()
        {
            Title = AppResources.Analises;
        }
    }
}
