/*
 * Maps a SQLite table of rows with a DESCRICAO of up to 100 characters, integer COR and LANCAMENTO
 * columns, and a DT_INI to DT_FIM date span.
 */
using SQLite;
using System;
using Xamarin.Forms;

namespace commerce.DB
{
    public class PRODGRPESP : SQLiteObject
    {
        [SQLite.PrimaryKey]
        public Guid PRODGRPESP_ID { get; set; }
        [SQLite.MaxLength(100)]
        public string DESCRICAO { get; set; }
        public int COR { get; set; }
        public int LANCAMENTO { get; set; }
        public DateTime DT_INI { get; set; }
        public DateTime DT_FIM { get; set; }
    }
}
