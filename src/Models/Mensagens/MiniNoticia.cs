/*
 * Plain data holder: the outer Noticia class is empty, and the nested MiniNoticia carries a Guid
 * ID_FLASH, DATA_INICIO and DATA_FIM kept as strings, ASSUNTO and two bool flags. Every property
 * reads and writes its backing field directly, with no parsing or validation.
 */
using System;

namespace commerce.Models.Mensagens
{
    public class Noticia
    {
        public Noticia()
        {
        }

        /// <summary>
        /// jaLido and naoLido are stored separately; nothing here keeps one the opposite of the
        /// other.
        /// </summary>
        public class MiniNoticia
        {
            private Guid _iD_FLASH;
            private string _dATA_INICIO;
            private string _dATA_FIM;
            private string _aSSUNTO;
            private bool _jaLido;
            private bool _naoLido;

            public Guid ID_FLASH
            {
                get { return _iD_FLASH; }
                set { _iD_FLASH = value; }
            }

            public string DATA_INICIO
            {
                get { return _dATA_INICIO; }
                set { _dATA_INICIO = value; }
            }

            public string DATA_FIM
            {
                get { return _dATA_FIM; }
                set { _dATA_FIM = value; }
            }

            public string ASSUNTO
            {
                get { return _aSSUNTO; }
                set { _aSSUNTO = value; }
            }

            public bool jaLido
            {
                get { return _jaLido; }
                set { _jaLido = value; }
            }

            public bool naoLido
            {
                get { return _naoLido; }
                set { _naoLido = value; }
            }
        }
    }
}
