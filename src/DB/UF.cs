/*
 * SQLite row keyed by UF_ID, with a SIGLA of up to 10 and a NOME of up to 60 characters.
 */
using System;
using SQLite;

namespace commerce.DB
{
    public class UF : SQLiteObject
    {
        [PrimaryKey]
        public Guid UF_ID { get; set; }
        
		[MaxLength(10)]
		public string SIGLA { get; set; }
		[MaxLength(60)]
		public string NOME { get; set; }
    }
}
