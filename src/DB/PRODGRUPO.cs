/*
 * Maps the PRODGRUPO table, whose rows tie a group to an ID_REPRES and ID_MARCA and hold FATPROG
 * settings, display order and bool flags. An unmapped ID_REPRES_DESC is also exposed; it turns
 * ID_REPRES into a display string on each read.
 */
using SQLite;
using System;
using commerce.Terminal;

namespace commerce.DB
{
    public class PRODGRUPO : SQLiteObject
    {
        [SQLite.PrimaryKey]
        public Guid PRODGRUPO_ID { get; set; }
        public Guid ID_REPRES { get; set; }
        /// <summary>
        /// Not stored: every read looks ID_REPRES up through
        /// Util.Database.GetPropertyValueFromId&lt;REPRES&gt; on the terminal's database and falls
        /// back to AppResources.ND when the result is null.
        /// </summary>
        [SQLite.Ignore]
        public string ID_REPRES_DESC
        {
            get
            {
                return (string)Util.Database.GetPropertyValueFromId<REPRES>(TerminalParams.Instance.db(), ID_REPRES, false) ?? Resources.AppResources.ND;
            }
        }
        public Guid ID_MARCA { get; set; }
        [SQLite.MaxLength(100)]
        public string DESCRICAO { get; set; }
        public int FATPROG_USAR { get; set; }
        public decimal FATPROG_VLMIN { get; set; }
        public int FATPROG_NMESES { get; set; }
        public decimal FLEXMIN { get; set; }
        public bool MOSTRAREMCAT { get; set; }
        public uint USARSEMANAFAT { get; set; }
        public int ORDEM { get; set; }
        public bool LIBERAKITFECHADO { get; set; }
        // The description the catalogue's text search reads (A.ProdutosViewModel).
        public string PK_DESCRICAO { get; set; }
    }
}
