/*
 * Maps a SQLite table of values that an ID_PRODUTO holds for an ID_PRODCAMPO, with separate date,
 * integer, decimal and text columns.
 */
using SQLite;
using System;

namespace commerce.DB
{
	public class PRODCAMPOVAL : SQLiteObject
	{
        [PrimaryKey]
        public Guid PRODCAMPOVAL_ID { get; set; }
        public Guid ID_PRODUTO { get; set; }
        public Guid ID_PRODCAMPO { get; set; }
        /// <summary>
        /// Every row stores all four value columns; VAL_DATA, VAL_INTEGER and VAL_DECIMAL are
        /// non-nullable, so the ones not in use still hold their type's default.
        /// </summary>
        public DateTime VAL_DATA { get; set; }
        public int VAL_INTEGER { get; set; }
        public decimal VAL_DECIMAL { get; set; }
        [MaxLength(500)]
        public string VAL_TEXTO { get; set; }
    }
}
