/*
 * Maps a SQLite row with length-capped FROM, TO, STO, SUBJ and BODY text, a DATA and an integer
 * ATRIB. Three unstored properties turn DATA and ATRIB into Xamarin.Forms display values. Because
 * the same ATRIB test drives both the subject colour and the FROM font, the two always change
 * together.
 */
using SQLite;
using System;
using Xamarin.Forms;

namespace commerce.DB
{
    public class INBOX : SQLiteObject
    {
        [PrimaryKey]
        public Guid INBOX_ID { get; set; }
        public int ATRIB { get; set; }
        public DateTime DATA { get; set; }

        [MaxLength(60)]
        public string FROM { get; set; }

        [MaxLength(60)]
        public string TO { get; set; }

        [MaxLength(160)]
        public string STO { get; set; }

        [MaxLength(80)]
        public string SUBJ { get; set; }

        /// <summary>
        /// Chooses the format by day. A DATA that falls on today's date is formatted with the time
        /// resource, and a DATA on any other day is formatted with dd_MMMM.
        /// </summary>
        [Ignore]
        public string DATAFORMATADA
        {
            get
            {
                return DATA.ToString(DATA.Date == DateTime.Today ? Resources.AppResources.time : Resources.AppResources.dd_MMMM);
            }
        }

        /// <summary>
        /// An ATRIB of 1 gives Black; 0, 2 or any other value gives Gray.
        /// </summary>
        [Ignore]
        public Color SUBJ_FONTCOLOR
        {
            get
            {
                if (ATRIB == 1)
                {
                    return Color.Black;
                }
                else
                {
                    return Color.Gray;
                }
            }
        }

        /// <summary>
        /// Uses the same ATRIB test as SUBJ_FONTCOLOR: 1 gives Bold, and every other value gives
        /// None.
        /// </summary>
        [Ignore]
        public FontAttributes FROM_FONTATTR
        {
            get
            {
                if (ATRIB == 1)
                {
                    return FontAttributes.Bold;
                }
                else
                {
                    return FontAttributes.None;
                }
            }
        }

        [MaxLength(500)]
        public string BODY { get; set; }
    }
};
