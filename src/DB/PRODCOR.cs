/*
 * Maps a SQLite table of rows with a DESCRICAO of up to 100 characters and two integer columns,
 * COR1 and COR2.
 */
using SQLite;
using System;
using Xamarin.Forms;

namespace commerce.DB
{
	public class PRODCOR : SQLiteObject
	{
        [PrimaryKey]
        public Guid PRODCOR_ID { get; set; }
        [MaxLength(100)]
        public string DESCRICAO { get; set; }
        public int COR1 { get; set; }
		public int COR2 { get; set; }
    }
}
