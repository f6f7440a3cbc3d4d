/*
 * Maps a SQLite row that gives a decimal DESCONTO to a combination of ID_HOLDING, ID_ESTOQUELOC,
 * ID_TABPRECO and ID_MARCA. Only ID_HOLDING is indexed, for lookups by that id.
 */
using SQLite;
using System;

namespace commerce.DB
{
    public class HOLDING_DESCMARCA : SQLiteObject
    {
        [PrimaryKey]
        public Guid HOLDINGDESCMARCA_ID { get; set; }

        [Indexed]
        public Guid ID_HOLDING { get; set; }
        public Guid ID_ESTOQUELOC { get; set; }
        public Guid ID_TABPRECO { get; set; }
        public Guid ID_MARCA { get; set; }
        public decimal DESCONTO { get; set; }
    }
};
