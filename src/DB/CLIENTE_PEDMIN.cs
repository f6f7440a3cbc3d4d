/*
 * SQLite row storing a decimal VL_PEDIDO_MIN for each ID_CLIENTE, ID_REPRES, AGRUPADOR and integer
 * PERIODO combination.
 */
using System;
using SQLite;

namespace commerce.DB
{
    public class CLIENTE_PEDMIN : SQLiteObject
    {
		[PrimaryKey]
		public Guid CLIENTEPEDMIN_ID { get; set; }

		public Guid ID_CLIENTE { get; set; }

		public Guid ID_REPRES { get; set; }

		public Guid AGRUPADOR { get; set; }

		public int PERIODO { get; set; }

		public decimal VL_PEDIDO_MIN { get; set; }

	}
}
