/*
 * Works out the billing date window for one stock location from its stored settings. The first
 * construction loads every location row into a static dictionary keyed by its ID, under the
 * connection lock, and later instances reuse that cache without reading the database again. Each
 * instance then fills its own DadosFaturamento: it starts from defaults and overrides them only
 * when the given ID is found in the cache.
 */
using commerce.DB;
using commerce.Infrastructure.SQLite;
using commerce.Util;
using System;
using System.Collections.Generic;
using System.Linq;

namespace commerce.Classes.EstoqueLoc
{
    internal class Util
    {
        /// <summary>
        /// Holds the billing flags and the start and end dates that the constructor derives for one
        /// location.
        /// </summary>
        public class DadosFaturamento
        {
            public Boolean UsarDataFaturamento = false;
            public UInt32 UsarSemanaFaturamento = 0;
            public Boolean FaturarNoMesAtual = false;
            public UInt32 UsarPesquisaSemana = 0;

            public DateTime DataInicio = DateTime.MinValue;
            public DateTime DataFim = DateTime.MaxValue;
        }

        /// <summary>
        /// Shared by all instances and filled only once, so rows changed after the first load are
        /// not seen; ToDictionary throws if two rows share an ESTOQUELOC_ID.
        /// </summary>
        private static Dictionary<Guid, DB.ESTOQUELOC> M_ESTOQUELOCs;
        public DadosFaturamento Faturamento { get; private set; }

        static Util()
        {
            
        }

        internal Util(Guid ID_ESTOQUELOC)
        {
            Faturamento = new DadosFaturamento();

            if (M_ESTOQUELOCs == null)
            {
                SQLiteConnectionWithLock conn = Database.GetConnection();

                using (conn.Lock())
                {
                    M_ESTOQUELOCs = (from item in conn.Table<DB.ESTOQUELOC>() select item).ToDictionary(c => c.ESTOQUELOC_ID, c => c);
                }
            }
            

            // These defaults stay in place when the ID is not in the cache, and also when week
            // mode has a value other than 1 or 2.
            Faturamento.DataInicio = DateTime.Today;
            Faturamento.DataFim = new DateTime(2020, 01, 01);
            Faturamento.UsarDataFaturamento = false;
            Faturamento.FaturarNoMesAtual = false;
        
            DB.ESTOQUELOC aux = (from item in M_ESTOQUELOCs where item.Key == ID_ESTOQUELOC select item.Value).FirstOrDefault();

            if (aux != null)
            {
                Faturamento.UsarDataFaturamento = aux.USARDTFAT;
                Faturamento.UsarSemanaFaturamento = aux.USARSEMANAFAT;
                Faturamento.UsarPesquisaSemana = aux.PESQSEMFAT;

                // An explicit billing date takes precedence, so the week settings only choose the
                // dates when it is off.
                if (Faturamento.UsarDataFaturamento)
                {
                    Faturamento.FaturarNoMesAtual = aux.FATMESATUAL;

                    if (Faturamento.FaturarNoMesAtual)
                    {
                        Faturamento.DataInicio = DateTime.Today;
                        Faturamento.DataFim = Faturamento.DataInicio.AddMonths(1);
                        // Subtracting the day number of the date one month ahead gives the last
                        // day of the current month. For example, on the 15th, adding a month gives
                        // the 15th of the next month, and taking off 15 days lands on the last day
                        // of this month.
                        Faturamento.DataFim = Faturamento.DataFim.AddDays(-Faturamento.DataFim.Day);

                    }
                    else
                    {
                        Faturamento.DataInicio = aux.DT_FATINI;
                        Faturamento.DataFim = aux.DT_FATFIM;
                    }
                }
                else
                {
                    // Cases 1 and 2 set the same values as the defaults above.
                    switch (Faturamento.UsarSemanaFaturamento)
                    {
                        case 1:
                            Faturamento.DataInicio = DateTime.Today;
                            Faturamento.DataFim = new DateTime(2020, 01, 01);
                            break;
                        case 2:
                                Faturamento.DataInicio = DateTime.Today;
                                Faturamento.DataFim = new DateTime(2020, 01, 01);
                                Faturamento.FaturarNoMesAtual = false;

                            break;
                    }
                }
            }
        }
    
    }
}
