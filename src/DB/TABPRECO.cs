/*
 * Maps price tables and two link tables. TABPRECO carries its representative, end date and
 * description, plus two [Ignore] lists that query PROMO and PRECO rows whose ID_TAB equals
 * TABPRECO_ID. TABPRECOUF ties a table to a state id, and TABP_CPGTO ties one to a payment
 * condition and a carrier id.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using SQLite;

namespace commerce.DB
{
    /// <summary>
    /// TABELA DE PREÇO (OBJETO PRINCIPAL, FAZ MATCH PARA SABER OS CHILDS)
    /// </summary>
    public class TABPRECO : SQLiteObject
    {
        public TABPRECO() { }

        [PrimaryKey]
        public Guid TABPRECO_ID { get; set; }

        public Guid ID_REPRES { get; set; }

        public DateTime DTFIM { get; set; }

        [MaxLength(40)]
        public string DESCRICAO { get; set; }

        public bool SOMENTETABCLIENTE { get; set; }

        /// <summary>
        /// Each read runs a fresh query and builds a new list, so take it once into a local before
        /// looping. Edits to the list are not written back, and a table with no matching rows gives
        /// an empty list.
        /// </summary>
        [Ignore]
        public List<PROMO> PROMOS => Util.Database.GetConnection().Table<PROMO>().Where(x => x.ID_TAB == TABPRECO_ID).ToList();

        [Ignore]
        public List<PRECO> PRECOS => Util.Database.GetConnection().Table<PRECO>().Where(x => x.ID_TAB == TABPRECO_ID).ToList();
    }

    public class TABPRECOUF : SQLiteObject
    {
        [PrimaryKey]
        public Guid TABPRECOUF_ID { get; set; }

        public Guid ID_UF { get; set; }

        public Guid ID_TABPRECO { get; set; }
    }

    public class TABP_CPGTO : SQLiteObject
    {
        [PrimaryKey]
        public Guid TABP_CPGTO_ID { get; set; }

        public Guid ID_COND_PGTO { get; set; }

        public Guid ID_TABPRECO { get; set; }

        public Guid ID_PORTADOR { get; set; }
    }
}
