/*
 * Maps the CLIENTE row: stored columns plus [Ignore] properties that compute display text each
 * time they are read. CNPJ and CEP are stored as raw strings and formatted with patterns from
 * AppResources only when they are all digits of the expected length. The ID_*_DESCRICAO and
 * ID_*_NOME properties query Database.GetPropertyValueFromId on every read and, except for
 * ID_HOLDING_NOME, fall back to AppResources.ND. COR values become Xamarin.Forms colors, and
 * DESCIMP is read as bit flags. Nothing is cached, so each read repeats its lookup.
 */
using System;
using SQLite;
using commerce.Resources;
using commerce.Util;

namespace commerce.DB
{
    public class CLIENTE : SQLiteObject
    {
        [PrimaryKey]
        public Guid CLIENTE_ID { get; set; }

        [MaxLength(10)]
        public string CODIGO { get; set; }

        [MaxLength(50)]
        public string NOME { get; set; }

        [MaxLength(50)]
        public string RSOCIAL { get; set; }


        public bool PJ { get; set; }

        [MaxLength(20)]
        public string CNPJ { get; set; }

        /// <summary>
        /// A non-numeric CNPJ, e.g. one stored with punctuation, is returned as stored, as in
        /// CLIENTE_PND.
        /// </summary>
        [Ignore]
        public string CNPJ_FORMATADO { get {
                // Null or empty returns an empty string; CLIENTE_PND returns the null instead.
                if (string.IsNullOrEmpty(CNPJ)) return string.Empty;
                // Parsing to long drops leading zeros, which is why the pattern is chosen by the
                // string's length: "01234567000189" still has Length 14 while cnpj becomes
                // 1234567000189, and that number is what the pattern receives.
                if (!long.TryParse(CNPJ, out long cnpj)) return CNPJ;

                // A length of 14 takes the CNPJ format and 11 the CPF format; any other length
                // keeps this default.
                string cnpjFormat = NdUtils.getCnpj;
                if (CNPJ.Length == 14)
                {
                    cnpjFormat = AppResources.db_cliente_cnpj_format;
                }

                if (CNPJ.Length == 11)
                {
                    cnpjFormat = AppResources.db_cliente_cpf_format;
                }

                // Formatting uses the parsed number, not the stored text, so the pattern alone
                // decides the separators.
                return string.Format(cnpjFormat, cnpj);
            } }

        [MaxLength(50)]
        public string ENDERECO { get; set; }

        [Ignore]
        public string ENDERECO_COMPLETO
        {
            get
            {
                // Example: ENDERECO "Rua A", NUMERO "10" and COMPLEMENTO "Sala 2" give
                // endereco_formato filled with "Rua A" and "10", then NdUtils.Space and "Sala 2".
                // With NUMERO empty, the result is "Rua A", the separator and "Sala 2".
                string r = string.Empty;
                if (!string.IsNullOrEmpty(ENDERECO)) { r += ENDERECO; };
                // A non-empty NUMERO replaces r with the formatted pair, so the earlier append
                // counts only when there is no number; a null ENDERECO formats as empty text.
                if (!string.IsNullOrEmpty(NUMERO)) { r = string.Format(AppResources.endereco_formato, ENDERECO, NUMERO); }
                // Appended even when r is still empty, so a row with only COMPLEMENTO starts with
                // NdUtils.Space.
                if (!string.IsNullOrEmpty(COMPLEMENTO)) { r += NdUtils.Space + COMPLEMENTO; }
                return r;
            }
        }

        [MaxLength(30)]
        public string CIDADE { get; set; }

        public Guid ID_UF { get; set; }

        [Ignore]
        public string ID_UF_NOME
        {
            get
            {
                // Runs a lookup on every read and returns AppResources.ND when the UF name comes
                // back null; the ID_*_DESCRICAO properties below follow the same pattern with
                // their own tables.
                string r = (string)Database.GetPropertyValueFromId<UF>(NdUtils.PropNome, ID_UF, false);
                return r ?? AppResources.ND;
            }
        }

        [MaxLength(20)]
        public string NUMERO { get; set; }

        [MaxLength(60)]
        public string COMPLEMENTO { get; set; }

        [MaxLength(20)]
        public string BAIRRO { get; set; }

        [MaxLength(20)]
        public string INSCEST { get; set; }

        [MaxLength(20)]
        public string TELEFONE { get; set; }

        [MaxLength(60)]
        public string EMAIL { get; set; }

        [MaxLength(22)]
        public string FAX { get; set; }

        [MaxLength(16)]
        public string CEP { get; set; }


        [Ignore]
        public string CEP_FORMATADO
        {
            get
            {
                long cep;
                // A null CEP skips formatting and is returned as is.
                if (CEP != null && CEP.Length == 8 && long.TryParse(CEP, out cep)) { return string.Format(AppResources.db_cliente_cep_format, long.Parse(CEP)); }
                return CEP;
            }
        }


        public Guid ID_TABPRECO { get; set; }

        [Ignore]
        public string ID_TABPRECO_DESCRICAO
        {
            get
            {
                string r = (string)Database.GetPropertyValueFromId<TABPRECO>(NdUtils.PropDescricao, ID_TABPRECO, false);
                return r ?? AppResources.ND;
            }
        }


        public Guid ID_PORTADOR { get; set; }

        [Ignore]
        public string ID_PORTADOR_DESCRICAO
        {
            get
            {
                string r = (string)Database.GetPropertyValueFromId<PORTADOR>(NdUtils.PropDescricao, ID_PORTADOR, false);
                return r ?? AppResources.ND;
            }
        }


        public Guid ID_COND_PGTO { get; set; }

        [Ignore]
        public string ID_COND_PGTO_DESCRICAO
        {
            get
            {
                string r = (string)Database.GetPropertyValueFromId<COND_PGTO>(NdUtils.PropDescricao, ID_COND_PGTO, false);
                return r ?? AppResources.ND;
            }
        }

        public int STATUS { get; set; }
        //0 - Normal
        //1 - Bloqueado

        public int RASCUNHO { get; set; }

        [Ignore]
        public string STATUS_DESCRICAO
        {
            get
            {
                // Values other than 0 and 1 display NdUtils.Blank rather than throwing.
                switch (STATUS)
                {
                    case 0:
                        return AppResources.db_cliente_status_normal;
                    case 1:
                        return AppResources.db_cliente_status_bloqueado;
                    default:
                        return NdUtils.Blank;
                }
            }
        }
         


        public decimal LIMCRED { get; set; }


        public decimal LIMDESC { get; set; }


        public Guid ID_HOLDING { get; set; }

        [Ignore]
        public string ID_HOLDING_NOME
        {
            get
            {
                // No ND fallback here: a missing HOLDING yields null, unlike the sibling lookups.
                string r = (string)Database.GetPropertyValueFromId<HOLDING>(NdUtils.PropNome, ID_HOLDING, false);
                return r;
            }
        }


        public Guid ID_CATCLI { get; set; }

        [Ignore]
        public string ID_CATCLI_DESCRICAO
        {
            get
            {
                string r = (string)Database.GetPropertyValueFromId<CATCLIENTE>(NdUtils.PropDescricao, ID_CATCLI, false);
                return r ?? AppResources.ND;
            }
        }


        public Guid ID_TRANSP { get; set; }

        [Ignore]
        public string ID_TRANSP_DESCRICAO
        {
            get
            {
                string r = (string)Database.GetPropertyValueFromId<TRANSP>(NdUtils.PropNome, ID_TRANSP, false);
                return r ?? AppResources.ND;
            }
        }


        public Guid ID_FRETE { get; set; }

        [Ignore]
        public string ID_FRETE_DESCRICAO
        {
            get
            {
                string r = (string)Database.GetPropertyValueFromId<FRETE>(NdUtils.PropDescricao, ID_FRETE, false);
                return r ?? AppResources.ND;
            }
        }


        /// <summary>
        /// Bit field read by the three properties below, where 1 is PIS, 2 COFINS and 4 ICMS; for
        /// example, 6 sets COFINS and ICMS but not PIS, and higher bits are not read.
        /// </summary>
        public int DESCIMP { get; set; }

        [Ignore]
        public bool DESCIMP_PIS { get { return (DESCIMP & 1) != 0; } }

        [Ignore]
        public bool DESCIMP_COFINS { get { return (DESCIMP & 2) != 0; } }

        [Ignore]
        public bool DESCIMP_ICMS { get { return (DESCIMP & 4) != 0; } }


        public bool REQUERST { get; set; }


        public decimal DESC1 { get; set; }


        public decimal DESC2 { get; set; }


        public decimal DESC3 { get; set; }


        /// <summary>
        /// Held as a long, unlike the Guid links around it, and has no description lookup.
        /// </summary>
        public long ID_TIPOFAT { get; set; }


        public  Guid ID_RAMOATIVIDADE { get; set; }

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


        public uint COR { get; set; }

        [Ignore]
        public Xamarin.Forms.Color COR_COLOR
        {
            get
            {
                // A zero COR becomes Transparent; otherwise FromUint reads the value as packed
                // ARGB, so 0xFFFF0000 is opaque red. COR_COLOR1 and COR_COLOR2 pass their values
                // to FromUint with no zero check.
                if (COR == 0) { return Xamarin.Forms.Color.Transparent; }
                return Xamarin.Forms.Color.FromUint(COR);
            }
        }


        public uint COR1 { get; set; }

        [Ignore]
        public Xamarin.Forms.Color COR_COLOR1
        {
            get
            {
                return Xamarin.Forms.Color.FromUint(COR1);
            }
        }


        public uint COR2 { get; set; }

        [Ignore]
        public Xamarin.Forms.Color COR_COLOR2
        {
            get
            {
                return Xamarin.Forms.Color.FromUint(COR2);
            }
        }

        public DateTime ULTATU { get; set; }

        public Guid ID_DESCONTO { get; set; }

        [Ignore]
        public string ID_DESCONTO_DESCRICAO
        {
            get
            {
                string r = (string)Database.GetPropertyValueFromId<DESCONTO>(NdUtils.PropDescricao, ID_DESCONTO, false);
                return r ?? AppResources.ND;
            }
        }

        [MaxLength(16)]
        public string ZONA_ORDEM { get; set; }

        /// <summary>
        /// The Column attribute stores this property in ZONA_DESC, so raw SQL must use that name
        /// while code uses ZONA_DESCRICAO.
        /// </summary>
        [MaxLength(20)]
        [Column("ZONA_DESC")]
        public string ZONA_DESCRICAO { get; set; }

        public Guid ID_ZONA { get; set; }

        public int MIN_DIAS_ENTREGA { get; set; }

        public int DIAS_PARA_ENTREGA { get; set; }

        public int DIA_VISITA { get; set; }


        [MaxLength(500)]
        public string OBSPADRAONF {get;set;}


        public double LATITUDE { get; set; }
        public double LONGITUDE { get; set; }


        public double TOLERANCIA_GPS { get; set; }


        public bool ATUALIZARPROXIMAVISITA { get; set; }


        public DateTime DTULTPED { get; set; }


        [MaxLength(500)]
        public string OBS { get; set; }
    }
}
