/*
 * Maps a named photo row tied to ID_CLIENTEPND. Setting FOTO also sets IMG to an ImageSource whose
 * factory opens a new MemoryStream over _foto each time the image is loaded.
 */
using System;
using SQLite;
using Xamarin.Forms;
namespace commerce.DB
{
    public class CLIENTE_PND_FOTO : SQLiteObject
    {
        [PrimaryKey]
        public Guid CLIENTEPNDFOTO_ID { get; set; }

        public Guid ID_CLIENTEPND { get; set; }

        [MaxLength(60)]
        public string NOME { get; set; }

        byte[] _foto;

        public byte[] FOTO { get { return _foto; } set { _foto = value; IMG = ImageSource.FromStream(() => new System.IO.MemoryStream(_foto)); } }

        [Ignore]
        public ImageSource IMG
        {
            get;
            set;
        }

    }
}
