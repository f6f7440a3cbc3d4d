/*
 * Stores named values in SQLite, one row per DESCRICAO, and each row can hold a string, a decimal,
 * a date or a 64-bit integer. Unlike most tables here, it does not derive from SQLiteObject.
 */
using SQLite;
using System;

namespace commerce.DB
{
    public class CONTROLINFO
    {
        public Guid CONTROLINFO_ID { get; set; }

        /// <summary>
        /// DESCRICAO is the primary key, not the Guid, so two rows cannot share a description.
        /// </summary>
        [PrimaryKey]
        [MaxLength(40)]
        public string DESCRICAO { get; set; }

        [MaxLength(100)]
        public string V_STRING { get; set; }
        public decimal V_decimal { get; set; }
        public DateTime V_DATETIME { get; set; }
        public Int64 V_INTEGER { get; set; }
    }
};
