/*
 * SQLite row linking an ID_CLIENTE to an ID_PRODGRUPO and storing four decimal values for that
 * pair: DESCMAX, ACRESMAX, PEDMIN and FLEXMIN.
 */
using System;
using SQLite;

namespace commerce.DB
{
    public class CLIDSCGPRD : SQLiteObject
    {
		[PrimaryKey]
		public Guid CLIDSCGPRD_ID { get; set; }

		public Guid ID_PRODGRUPO { get; set; }

		public Guid ID_CLIENTE { get; set; }

		public decimal DESCMAX { get; set; }

		public decimal ACRESMAX { get; set; }

		public decimal PEDMIN { get; set; }

		public decimal FLEXMIN { get; set; }

    }
}
