/*
 * Checks two list builders of the report and news screens on objects made without their
 * constructors: how a server report's column codes type each row, and how news items get their
 * read flags and end-date text. Neither test touches the database.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using commerce.DB;
using commerce.ViewModels.Mensagens;
using commerce.ViewModels.Relatorios;
using Xunit;
using Linha = commerce.Infrastructure.Tuple<long, decimal, double, System.DateTime, string>;

namespace commerce.Tests
{
    public class RelatoriosNoticiasTests
    {
        static T Novo<T>() => (T)RuntimeHelpers.GetUninitializedObject(typeof(T));

        /// <summary>
        /// Subclass only to reach the two protected members from the test.
        /// </summary>
        class Grade : BaseRelatorioDataGrid
        {
            internal void Mapear(string nomes, string tamanhos, string tipos) => MapType(nomes, tamanhos, tipos);
            internal Linha Linha(string valor) => (Linha)CreateObjectFromValue(valor);
        }

        [Fact]
        public void A_server_report_row_is_typed_by_its_column_codes()
        {
            var g = Novo<Grade>();
            // Six names and six type codes but five widths: the sixth entry gets no column.
            g.Mapear("Código;Total;Peso;Data;Nome;Sem tamanho", "10;20;10;15;30", "i;$;F;DT;x;I");

            Assert.Equal(new[] { "Item1", "Item2", "Item3", "Item4", "Item5" }, g.Columns.Select(c => c.MappingName));
            Assert.Equal("Nome", g.Columns[4].HeaderText);
            Assert.IsType<List<Linha>>(g.ItemSource);

            // The codes i, $, F, DT and x read as long, decimal, double, a yyyyMMdd date and text;
            // the extra sixth value is dropped.
            var l = g.Linha("12;1234.5;2.5;20240315;Ana;sobra");
            Assert.Equal((12L, 1234.5m, 2.5, new DateTime(2024, 3, 15), "Ana"), (l.Item1, l.Item2, l.Item3, l.Item4, l.Item5));

            var curta = g.Linha("x;;abc");
            // Unreadable or missing values fall back to 0 or null rather than failing.
            Assert.Equal((0L, 0m, 0d, default(DateTime), (string)null), (curta.Item1, curta.Item2, curta.Item3, curta.Item4, curta.Item5));
        }

        [Fact]
        public void A_news_item_is_read_once_seen_as_often_as_it_is_shown_and_an_end_after_2030_shows_empty()
        {
            DateTime inicio = new DateTime(2024, 5, 1), fim = new DateTime(2024, 5, 31);
            var lista = Novo<Noticia>().montaSource(new List<FLASH>
            {
                new FLASH { ASSUNTO = "a", QTD_VEZES = 3, QTD_VISTA = 2, DATA_INICIO = inicio, DATA_FIM = fim },
                new FLASH { ASSUNTO = "b", QTD_VEZES = 2, QTD_VISTA = 2, DATA_INICIO = inicio, DATA_FIM = new DateTime(2030, 1, 2) },
                new FLASH { ASSUNTO = "c", QTD_VEZES = 0, QTD_VISTA = 0, DATA_INICIO = inicio, DATA_FIM = new DateTime(2030, 1, 1) },
            });

            Assert.Equal(new[] { "a", "b", "c" }, lista.Select(n => n.ASSUNTO));
            // An item counts as read once shown at least as many times as set: 2 of 3 is unread,
            // while 2 of 2 and 0 of 0 are read.
            Assert.Equal(new[] { false, true, true }, lista.Select(n => n.jaLido));
            Assert.All(lista, n => Assert.Equal(!n.jaLido, n.naoLido));
            // End dates print as dd/MM/yyyy; 2 January 2030 prints empty, while 1 January 2030
            // still prints.
            Assert.Equal(new[] { fim.ToString("dd/MM/yyyy"), "", new DateTime(2030, 1, 1).ToString("dd/MM/yyyy") }, lista.Select(n => n.DATA_FIM));
        }
    }
}
