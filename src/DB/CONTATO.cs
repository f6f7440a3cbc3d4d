/*
 * Maps a SQLite row keyed by CONTATO_ID that holds NOME, DEPARTAMENTO, TELEFONE, EMAIL and OBS
 * text along with a birth date, plus three Guid columns referring to other records.
 */
using SQLite;
using System;

namespace commerce.DB
{
    public class CONTATO : SQLiteObject
    {
        [PrimaryKey]
        public Guid CONTATO_ID { get; set; }

        public Guid ID_CLIENTE { get; set; }

        public Guid CLIENTE_ID { get; set; }

        public Guid ID_VENDEDOR { get; set; }

        [MaxLength(60)]
        public string NOME { get; set; }

        [MaxLength(20)]
        public string DEPARTAMENTO { get; set; }

        [MaxLength(20)]
        public string TELEFONE { get; set; }

        /// <summary>
        /// This is a non-nullable DateTime, so a contact saved with no date holds DateTime.MinValue
        /// rather than null.
        /// </summary>
        public DateTime DT_NASC { get; set; }

        [MaxLength(100)]
        public string EMAIL { get; set; }

        [MaxLength(500)]
        public string OBS { get; set; }
    }
};
