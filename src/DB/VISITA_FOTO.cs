/*
 * SQLite row for a visit photo. Setting FOTO also rebuilds IMG as a stream source over the bytes,
 * and IMG is marked Ignore so it is not stored as a column.
 */
using System;
using System.IO;
using SQLite;
using Xamarin.Forms;

namespace commerce.DB
{
    public class VISITA_FOTO : SQLiteObject
    {
        [PrimaryKey]
        public Guid VISITAFOTO_ID { get; set; }

        public Guid ID_VISITA { get; set; }
        public string NOME { get; set; }

        private byte[] _foto;

        public byte[] FOTO
        {
            get => _foto;
            set
            {
                _foto = value;
                // The lambda reads _foto each time the image loads, so every load opens a new
                // MemoryStream over the bytes held at that moment.
                IMG = ImageSource.FromStream(() => new MemoryStream(_foto));
            }
        }

        [Ignore]
        public ImageSource IMG { get; set; }
    }
}
