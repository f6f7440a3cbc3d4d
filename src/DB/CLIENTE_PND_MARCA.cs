/*
 * SQLite link row pairing one ID_CLIENTEPND with one ID_MARCA.
 */
using System;
using SQLite;

namespace commerce.DB
{
	public class CLIENTE_PND_MARCA : SQLiteObject
	{
		[PrimaryKey]
		public Guid CLIENTEPNDMARCA_ID { get; set; }


		public Guid ID_CLIENTEPND { get; set; }

		public Guid ID_MARCA { get; set; }

	}
}
