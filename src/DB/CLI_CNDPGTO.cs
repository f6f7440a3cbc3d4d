/*
 * Row binding an ID_COND_PGTO to one ID_CLIENTE, ID_TABPRECO and ID_PRODGRUPO combination.
 */
using System;
using SQLite;

namespace commerce.DB
{
    public class CLI_CNDPGTO : SQLiteObject
    {
		[PrimaryKey]
		public Guid CLICNDPGTO_ID { get; set; }

		public Guid ID_CLIENTE { get; set; }

		public Guid ID_TABPRECO { get; set; }

		public Guid ID_COND_PGTO { get; set; }

		public Guid ID_PRODGRUPO { get; set; }
	}
}
