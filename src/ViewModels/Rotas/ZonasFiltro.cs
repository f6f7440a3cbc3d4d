/*
 * Holds the selections of a zone client filter, each loaded by Guid: zone, state, activity,
 * concept, client category and city. Changing Uf reloads the city list for that state, or for
 * every city, and keeps the chosen city only if it is still listed. The constructor loads each
 * non-empty Guid, fills the city list if Uf did not, then picks the city by name.
 */
using commerce.DB;
using commerce.Infrastructure;
using commerce.Util;
using System;
using System.Collections.Generic;

namespace commerce.ViewModels.Rotas
{
    public class ZonasFiltro : Base
    {
        ZONA _zona;
        public ZONA Zona
        {
            get => _zona;
            set => SetProperty(ref _zona, value);
        }

        UF _uf;
        public UF Uf
        {
            get => _uf;
            set
            {
                // Reloads only when SetProperty reports a real change, so assigning the same state
                // again leaves the list and selection as they are.
                if (SetProperty(ref _uf, value))
                {
                    var db = Database.GetConnection(false);
                    using (db.Lock())
                    {
                        // A null state, or one with an empty UF_ID, falls back to the query for
                        // every city.
                        if (value != null && value.UF_ID != Guid.Empty)
                            CidadesItemsSource = db.Query<commerce.Infrastructure.Tuple<String>>(Base.sSqlGetCidadesByUF, Uf.UF_ID);
                        else
                            CidadesItemsSource = db.Query<commerce.Infrastructure.Tuple<String>>(Base.sSqlGetCidades);

                        // Keeps the current city only if a list entry matches it with ==;
                        // otherwise List.Find returns null and the selection is cleared.
                        Cidade = CidadesItemsSource.Find(x => x == Cidade);

                        // CidadesItemsSource has a plain setter, so its change is announced here
                        // by hand, after Cidade is settled.
                        OnPropertyChanged(() => CidadesItemsSource);
                        OnPropertyChanged(() => Cidade);
                    }
                }
            }
        }

        RAMOATIVIDADE _RamoAtividade;
        public RAMOATIVIDADE RamoAtividade
        {
            get => _RamoAtividade;
            set => SetProperty(ref _RamoAtividade, value);
        }

        CLICONCEITO _conceito;
        public CLICONCEITO Conceito
        {
            get => _conceito;
            set => SetProperty(ref _conceito, value);
        }

        CATCLIENTE _catcli;
        public CATCLIENTE Catcliente
        {
            get => _catcli;
            set => SetProperty(ref _catcli, value);
        }

        commerce.Infrastructure.Tuple<String> _cidade;
        public commerce.Infrastructure.Tuple<String> Cidade
        {
            get { return _cidade; }
            set => SetProperty(ref _cidade, value);
        }

        List<commerce.Infrastructure.Tuple<String>> _cidadesItemsSource;
        public List<commerce.Infrastructure.Tuple<String>> CidadesItemsSource
        {
            get { return _cidadesItemsSource; }
            // Raises no change notification; code that replaces the list must call
            // OnPropertyChanged itself, as the Uf setter does.
            set { _cidadesItemsSource = value; }
        }

        public ZonasFiltro(Guid zona, Guid uf, Guid ramoativ, Guid conceito, Guid catcli, String cidade)
        {
            var db = Database.GetConnection(false);
            using (db.Lock())
            {
                // An empty Guid means no filter for that field and leaves the property null.
                if (zona != Guid.Empty)
                    Zona = db.Find<ZONA>(zona);

                if (uf != Guid.Empty)
                    Uf = db.Find<UF>(uf);

                if (ramoativ != Guid.Empty)
                    RamoAtividade = db.Find<RAMOATIVIDADE>(ramoativ);

                if (conceito != Guid.Empty)
                    Conceito = db.Find<CLICONCEITO>(conceito);

                if (catcli != Guid.Empty)
                    Catcliente = db.Find<CATCLIENTE>(catcli);

                // Setting Uf above already loaded the cities when it changed, so this only runs
                // when no state was given or found.
                if (CidadesItemsSource == null)
                {
                    if (Uf != null)
                        CidadesItemsSource = db.Query<commerce.Infrastructure.Tuple<String>>(sSqlGetCidadesByUF, Uf.UF_ID);
                    else
                        CidadesItemsSource = db.Query<commerce.Infrastructure.Tuple<String>>(sSqlGetCidades);
                }

                // Matches on the city name in Item1; if no entry has that name, Cidade is left
                // null.
                Cidade = CidadesItemsSource.Find(x => x.Item1 == cidade);
            }
        }
    }
}
