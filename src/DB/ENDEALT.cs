/*
 * Maps a SQLite row keyed by ENDEALT_ID. It holds length-capped text columns from NOME through FAX
 * and three Guid columns, ID_CLIENTE, ID_TIPO and ID_UF, that hold ids of other rows.
 */
using SQLite;
using System;

namespace commerce.DB
{
    public class ENDEALT : SQLiteObject
    {
        [PrimaryKey]
        public Guid ENDEALT_ID { get; set; }

        public Guid ID_CLIENTE { get; set; }
        public Guid ID_TIPO { get; set; }

        [MaxLength(60)]
        public string NOME { get; set; }

        [MaxLength(50)]
        public string ENDERECO { get; set; }

        [MaxLength(30)]
        public string CIDADE { get; set; }

        public Guid ID_UF { get; set; }

        [MaxLength(20)]
        public string BAIRRO { get; set; }

        /// <summary>
        /// CEP and FAX are stored as text of up to 16 characters, so leading zeros and punctuation
        /// are kept exactly as written.
        /// </summary>
        [MaxLength(16)]
        public string CEP { get; set; }

        [MaxLength(20)]
        public string TELEFONE { get; set; }

        [MaxLength(60)]
        public string EMAIL { get; set; }

        [MaxLength(16)]
        public string FAX { get; set; }
    }
};
