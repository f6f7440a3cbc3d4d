/*
 * Maps a SQLite row keyed by a Guid that holds a DATA, an ID_UF, a CIDADE of up to 60 characters
 * and a DESCRICAO of up to 30.
 */
using SQLite;
using System;

namespace commerce.DB
{
    public class FERIADO : SQLiteObject
    {
        [PrimaryKey]
        public Guid FERIADO_ID { get; set; }

        public DateTime DATA { get; set; }
        public Guid ID_UF { get; set; }

        [MaxLength(60)]
        public string CIDADE { get; set; }

        [MaxLength(30)]
        public string DESCRICAO { get; set; }

    }
};
