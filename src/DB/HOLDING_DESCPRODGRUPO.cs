/*
 * Has the same shape as HOLDING_DESCMARCA, with ID_PRODGRUPO in place of ID_MARCA. It holds a
 * decimal DESCONTO per combination and is indexed on ID_HOLDING only.
 */
using SQLite;
using System;

namespace commerce.DB
{
    public class HOLDING_DESCPRODGRUPO : SQLiteObject
    {
        [PrimaryKey]
        public Guid HOLDINGDESCPRODGRUPO_ID { get; set; }

        [Indexed]
        public Guid ID_HOLDING { get; set; }
        public Guid ID_ESTOQUELOC { get; set; }
        public Guid ID_TABPRECO { get; set; }
        public Guid ID_PRODGRUPO { get; set; }
        public decimal DESCONTO { get; set; }
    }
};
