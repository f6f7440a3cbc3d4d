/*
 * Maps the CLIENTE_PND row, a record with its own CLIENTEPND_ID key and an ID_CLIENTE link to
 * CLIENTE. Many string properties keep a backing field whose setter passes the value through
 * Truncate with the column length, while NOME, CODIGO, ENDERECO and others rely on attributes
 * alone. Computed [Ignore] properties format CNPJ, look up names by Guid through
 * Database.GetPropertyValueFromId with an AppResources.ND fallback, and choose a status icon from
 * __ATTRIB__ and SITUACAO on every read.
 */
using System;
using SQLite;
using Xamarin.Forms;
using System.Reflection;
using commerce.Resources;
using commerce.Util;
using Nextdata.Extensions;

namespace commerce.DB
{
    public class CLIENTE_PND : SQLiteObject
    {
        [PrimaryKey]
        public Guid CLIENTEPND_ID { get; set; }

        public Guid ID_CLIENTE { get; set; }

        [MaxLength(10)]
        public string CODIGO { get; set; }

        [MaxLength(70)]
        public string NOME { get; set; }

        [MaxLength(70)]
        public string RSOCIAL { get; set; }

        [MaxLength(0)]
        public bool PJ { get; set; }

        [MaxLength(30)]
        public string CNPJ { get; set; }

        /// <summary>
        /// Backing field for BAIRRO; this and the fields below it each pair with a setter that
        /// calls Truncate using the same length as the property's MaxLength attribute, here 80.
        /// </summary>
        string _BAIRRO;
        [MaxLength(80)]
        public string BAIRRO { get { return _BAIRRO; } set { _BAIRRO = value.Truncate(80); } }

        [Ignore]
        public string CNPJ_FORMATADO
        {
            get
            {
                long validacnpj;
                // A null CNPJ fails TryParse and is returned as null, where CLIENTE returns an
                // empty string; text with punctuation is returned as stored.
                if (!long.TryParse(CNPJ, out validacnpj)) { return CNPJ; }

                // Lengths other than 14 or 11, such as a 12-digit value, keep NdUtils.getCnpj as
                // the pattern.
                string cnpjFormat = NdUtils.getCnpj;
                if (CNPJ.Length == 14)
                {
                    cnpjFormat = AppResources.db_cliente_cnpj_format;
                }

                if (CNPJ.Length == 11)
                {
                    cnpjFormat = AppResources.db_cliente_cpf_format;
                }

                // long.Parse cannot throw here because TryParse already succeeded on the same
                // string with the same default number style.
                return string.Format(cnpjFormat, long.Parse(CNPJ));
            }
        }


        [MaxLength(110)]
        public string ENDERECO { get; set; }

        /// <summary>
        /// Unlike its neighbours, COMPLEMENTO has no MaxLength and no truncating setter.
        /// </summary>
        public string COMPLEMENTO { get; set; }

        [MaxLength(70)]
        public string CIDADE { get; set; }

        public Guid ID_UF { get; set; }

        [Ignore]
        public string ID_UF_NOME
        {
            get
            {
                // Looks up the UF name on each read; a null result shows AppResources.ND, and the
                // two description properties below work the same way.
                string r = (string)Database.GetPropertyValueFromId<UF>(NdUtils.PropNome, ID_UF, false);
                return r ?? AppResources.ND;
            }
        }

        string _INSCEST;
        [MaxLength(20)]
        public string INSCEST { get { return _INSCEST; } set { _INSCEST = value.Truncate(20); } }

        string _TELEFONE;
        [MaxLength(20)]
        public string TELEFONE { get { return _TELEFONE; } set { _TELEFONE = value.Truncate(20); } }

        string _TELEFONE2;
        [MaxLength(20)]
        public string TELEFONE2 { get { return _TELEFONE2; } set { _TELEFONE2 = value.Truncate(20); } }

        string _EMAIL;
        [MaxLength(70)]
        public string EMAIL { get { return _EMAIL; } set { _EMAIL = value.Truncate(70); } }

        string _EMAILCONT;
        [MaxLength(70)]
        public string EMAILCONT { get { return _EMAILCONT; } set { _EMAILCONT = value.Truncate(70); } }

        string _EMAILNF;
        [MaxLength(70)]
        public string EMAILNF { get { return _EMAILNF; } set { _EMAILNF = value.Truncate(70); } }

        string _FAX;
        [MaxLength(16)]
        public string FAX { get { return _FAX; } set { _FAX = value.Truncate(16); } }

        string _CEP;
        [MaxLength(16)]
        public string CEP { get { return _CEP; } set { _CEP = value.Truncate(16); } }


        string _CONTATO;
        [MaxLength(80)]
        public string CONTATO { get { return _CONTATO; } set { _CONTATO = value.Truncate(80); } }

        string _CONTATOCEL;
        [MaxLength(20)]
        public string CONTATOCEL { get { return _CONTATOCEL; } set { _CONTATOCEL = value.Truncate(20); } }

        string _CONTATOEMAIL;
        [MaxLength(70)]
        public string CONTATOEMAIL { get { return _CONTATOEMAIL; } set { _CONTATOEMAIL = value.Truncate(70); } }

        string _SUFRAMA;
        [MaxLength(70)]
        public string SUFRAMA { get { return _SUFRAMA; } set { _SUFRAMA = value.Truncate(70); } }

        public Guid ID_CATCLI { get; set; }

        public Guid ID_RAMOATIVIDADE { get; set; }

        [Ignore]
        public string ID_RAMOATIVIDADE_DESCRICAO
        {
            get
            {
                string r = (string)Database.GetPropertyValueFromId<RAMOATIVIDADE>(NdUtils.PropDescricao, ID_RAMOATIVIDADE, false);
                return r ?? AppResources.ND;
            }
        }


        public Guid ID_CLICONCEITO { get; set; }

        [Ignore]
        public string ID_CLICONCEITO_DESCRICAO
        {
            get
            {
                string r = (string)Database.GetPropertyValueFromId<CLICONCEITO>(NdUtils.PropDescricao, ID_CLICONCEITO, false);
                return r ?? AppResources.ND;
            }
        }



        public Guid ID_ZONA { get; set; }

        public Guid ID_ZONAMICRORREGIAO { get; set; }

        public string ZONAORDEM { get; set; }

        public DateTime DT_RECEBIMENTO { get; set; }

        [MaxLength(500)]
        public string OBS { get; set; }

        [Ignore]
        [Obfuscation(Exclude = true)]
        public ImageSource ICONSITUCAO
        {
            get
            {
                // A row whose __ATTRIB__ is enuAttrib.New always shows imgPND24; otherwise
                // SITUACAO picks the icon, where 1 gives imgPND10, 2 gives imgPND8 and any other
                // value imgPND9.
                switch (__ATTRIB__)
                {
                    case enuAttrib.New:
                        _iconsituacao = ImageSource.FromFile(AppFiles.imgPND24);
                        break;
                    default:
                        switch (SITUACAO)
                        {
                            case 1: _iconsituacao = ImageSource.FromFile(AppFiles.imgPND10); break;
                            case 2: _iconsituacao = ImageSource.FromFile(AppFiles.imgPND8); break;
                            default: _iconsituacao = ImageSource.FromFile(AppFiles.imgPND9); break;
                        }
                        break;
                }
                // Each read builds a fresh ImageSource with ImageSource.FromFile and stores it in
                // _iconsituacao before returning it.
                return _iconsituacao;
            }
            set { _iconsituacao = value; }
        }
        /// <summary>
        /// Read by ICONSITUCAO whenever __ATTRIB__ is not enuAttrib.New.
        /// </summary>
        public int SITUACAO { get; set; }

        ImageSource _iconsituacao;
    }
}
