/*
 * Maps one product row for the sqlite-net store and adds display values worked out on read. The
 * stored columns are plain auto-properties, while every [Ignore] member is computed on each get
 * and never written to the table. Most of the computed members look up a description by Guid in a
 * related table through Util.Database.GetPropertyValueFromId and fall back to the ND resource
 * text. COR_OPERACAO is the one cached value: it derives a highlight colour from the state of A.S
 * and keeps it in a private field. Its setter replaces that value and raises PropertyChanged so
 * bound views redraw.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using SQLite;
using Xamarin.Forms;
using commerce.Terminal;

namespace commerce.DB
{
    /// <summary>
    /// PropertyChanged is raised only from the COR_OPERACAO setter, so changes to any other
    /// property do not notify bound views.
    /// </summary>
    public class PRODUTO : SQLiteObject, System.ComponentModel.INotifyPropertyChanged
    {
        /// <summary>
        /// sqlite-net needs a public parameterless constructor to build instances when it reads
        /// rows.
        /// </summary>
        public PRODUTO() { }

        /// <summary>
        /// COR_OPERACAO matches items by this key. The extra Indexed asks for an index besides the
        /// one the primary key already has.
        /// </summary>
        [PrimaryKey, Indexed]
        public Guid PRODUTO_ID { get; set; }

        /// <summary>
        /// MaxLength only shapes the declared column in sqlite-net, and SQLite itself does not
        /// reject longer text.
        /// </summary>
        [MaxLength(30)]
        public string CODIGO { get; set; }

        [MaxLength(30)]
        public string REFERENCIA { get; set; }

        [MaxLength(100)]
        public string NOME { get; set; }

        /// <summary>
        /// Besides being indexed, CODIGOALT is the first key COR_OPERACAO uses to find a matching
        /// item in A.S.Instance.g().
        /// </summary>
        [MaxLength(30), Indexed]
        public string CODIGOALT { get; set; }

        [MaxLength(10)]
        public string UNIDADEMEDIDA { get; set; }

        // -------------------------------------------------------------------------------------------------------------------

        public Guid ID_MARCA { get; set; }

        /// <summary>
        /// Every *_DESC member follows this pattern and queries on each get. The lookup returns
        /// object, and `as string` turns a missing row or a non-string value into null. The ?? then
        /// shows the ND resource text instead.
        /// </summary>
        [Ignore]
        public string MARCA_DESC => Util.Database.GetPropertyValueFromId<MARCA>(TerminalParams.Instance.db(), ID_MARCA) as string ?? Resources.AppResources.ND;

        // -------------------------------------------------------------------------------------------------------------------

        [Indexed]
        public Guid ID_GRUPO { get; set; }

        /// <summary>
        /// Same lookup, against PRODGRUPO keyed by ID_GRUPO. Binding many products repeats the
        /// query once per row and per read.
        /// </summary>
        [Ignore]
        public string NOME_GRUPO => Util.Database.GetPropertyValueFromId<PRODGRUPO>(TerminalParams.Instance.db(), ID_GRUPO) as string ?? Resources.AppResources.ND;

        // -------------------------------------------------------------------------------------------------------------------

        [Indexed]
        public Guid ID_SUBG { get; set; }

        [Ignore]
        public string NOME_SUBGRUPO => Util.Database.GetPropertyValueFromId<PRODSUBGRUPO>(TerminalParams.Instance.db(), ID_SUBG) as string ?? Resources.AppResources.ND;

        // -------------------------------------------------------------------------------------------------------------------

        [Ignore]
        public string QUANT_ESTOQUE => A.S.leEstoqueStr(PRODUTO_ID);

        public decimal IPI { get; set; }

        public decimal ICMS { get; set; }

        public decimal COMIS { get; set; }

        [MaxLength(16)]
        public string CODB { get; set; }

        public decimal PLIQ { get; set; }

        [MaxLength(20)]
        public string DIMENSOES { get; set; }

        public decimal PBRUTO { get; set; }

        public int ATRIB { get; set; }

        // -------------------------------------------------------------------------------------------------------------------

        [Ignore]
        public string ATRIB_DESC
        {
            get
            {
                // Only 0 and 1 have their own labels; any other value, negatives included, falls
                // to the Flex text. ATRIB == 1 is also the case COR_OPERACAO tests for its
                // price-colour highlight.
                switch (ATRIB)
                {
                    case 0:  return Resources.AppResources.Normal;
                    case 1:  return Resources.AppResources.CoresPreco;
                    default: return Resources.AppResources.Flex;
                }
            }
        }
        // -------------------------------------------------------------------------------------------------------------------

        public Guid ID_REPRES { get; set; }

        [Ignore]
        public string REPRES_DESC => Util.Database.GetPropertyValueFromId<REPRES>(TerminalParams.Instance.db(), ID_REPRES) as string ?? Resources.AppResources.ND;

        // -------------------------------------------------------------------------------------------------------------------
        
        public Guid ID_PRODGRPESP { get; set; } 


        [Ignore]
        public string PRODGRPESP_DESC => Util.Database.GetPropertyValueFromId<PRODGRPESP>(TerminalParams.Instance.db(), ID_PRODGRPESP) as string ?? Resources.AppResources.ND;

        // -------------------------------------------------------------------------------------------------------------------

        public bool EMBFECHADA { get; set; }

        // -------------------------------------------------------------------------------------------------------------------

        [Ignore]
        public string EMBFECHADA_DESC => EMBFECHADA ? Resources.AppResources.sim : Resources.AppResources.nao;

        // -------------------------------------------------------------------------------------------------------------------

        public decimal EMBALAGEM { get; set; }

        public decimal FRACIONAMENTO { get; set; }

        public decimal VALORPEDMIN { get; set; }

        public decimal VALORFLEXMIN { get; set; }

        public decimal FLEXMIN { get; set; }

        public DateTime DTINIFAT { get; set; }

        public DateTime DTFIMFAT { get; set; }

        public bool ESTNMOSTRAR { get; set; }

        public bool ESTNCONFERIR { get; set; }

        public int EXIGEAUT { get; set; }

        public int BLOCVENDA { get; set; }

        public int BLOCBONIF { get; set; }

        public int BLOCTROCA { get; set; }

        public string AVISOINCLUSAO { get; set; }

        public int BLOQCOMODATO { get; set; }

        public int BLOQBRINDE { get; set; }

        public int MOSTRAREMCAT { get; set; }

        public bool CONTROLAFLEX { get; set; }

        public bool CONTROLAFLEXBONIF { get; set; }

        public bool CONTROLAFLEXTROCA { get; set; }

        public bool CONTROLAFLEXCOMODATO { get; set; }

        public bool CONTROLAFLEXBRINDE { get; set; }

        public bool LIBERAKITFECHADO { get; set; }

        public int CST { get; set; }

        // -------------------------------------------------------------------------------------------------------------------

        [Ignore]
        public string CST_FORMATADO
        {
            get
            {
                // D3 pads to at least three digits, so CST 40 becomes "040-" and CST 5 becomes
                // "005-". The switch reads the middle digit t[1] and, for 4 and 5, the last digit
                // t[2].
                var t = CST.ToString("D3") + "-";

                switch (t[1])
                {
                    case '0': t += Resources.AppResources.cstT0; break;
                    case '1': t += Resources.AppResources.cstT1; break;
                    case '2': t += Resources.AppResources.cstT2; break;
                    case '3': t += Resources.AppResources.cstT3; break;
                    // For a middle digit of 4, only a last digit of 0 takes cstT4. For example,
                    // CST 40 gives "040-" + cstT4, while CST 41 gives "041-" + cstT4N; the 5 case
                    // below works the same way.
                    case '4': t += t[2] == '0' ? Resources.AppResources.cstT4 : Resources.AppResources.cstT4N; break;
                    case '5': t += t[2] == '0' ? Resources.AppResources.cstT5 : Resources.AppResources.cstT5N; break;
                    case '6': t += Resources.AppResources.cstT6; break;
                    case '7': t += Resources.AppResources.cstT7; break;
                    // Middle digits 8 and 9 reach this default label. For values over 999 the
                    // string has four digits, so t[1] is the second of four: 1234 gives "1234-"
                    // and t[1] is '2'.
                    default: t += Resources.AppResources.cstTn; break;
                }

                return t;
            }
        }

        // -------------------------------------------------------------------------------------------------------------------

        [MaxLength(20)]
        public string NCM { get; set; }

        public Guid ID_PRODORIGEM { get; set; }

        // -------------------------------------------------------------------------------------------------------------------

        [Ignore]
        public string ID_PRODORIGEM_DESC => Util.Database.GetPropertyValueFromId<PRODORIG>(TerminalParams.Instance.db(), ID_PRODORIGEM) as string ?? Resources.AppResources.ND;

        // -------------------------------------------------------------------------------------------------------------------

        public Guid ID_PRODGRADE { get; set; }

        public int GRADEFECHADA { get; set; }

        public int OCINICIAL { get; set; }

        public int OCFINAL { get; set; }

        public Guid ID_PRODGENERO { get; set; }

        // -------------------------------------------------------------------------------------------------------------------

        [Ignore]
        public string PRODGENERO_DESC => Util.Database.GetPropertyValueFromId<PRODGENERO>(TerminalParams.Instance.db(), ID_PRODGENERO) as string ?? Resources.AppResources.ND;

        // -------------------------------------------------------------------------------------------------------------------

        public Guid ID_PRODCOLECAO { get; set; }

        // -------------------------------------------------------------------------------------------------------------------

        [Ignore]
        public string PRODCOLECAO_DESC => Util.Database.GetPropertyValueFromId<PRODCOLECAO>(TerminalParams.Instance.db(), ID_PRODCOLECAO) as string ?? Resources.AppResources.ND;

        // -------------------------------------------------------------------------------------------------------------------

        public int INCCXABERTAPED { get; set; }

        public Guid ID_PRODLINHA { get; set; }

        // -------------------------------------------------------------------------------------------------------------------

        [Ignore]
        public string PRODLINHA_DESC => Util.Database.GetPropertyValueFromId<PRODLINHA>(TerminalParams.Instance.db(), ID_PRODLINHA) as string ?? Resources.AppResources.ND;

        // -------------------------------------------------------------------------------------------------------------------

        public Guid ID_PRODCOR1 { get; set; }

        // -------------------------------------------------------------------------------------------------------------------

        [Ignore]
        public string PRODCOR1_DESC => Util.Database.GetPropertyValueFromId<PRODCOR>(TerminalParams.Instance.db(), ID_PRODCOR1) as string ?? Resources.AppResources.ND;

        /// <summary>
        /// Reads the first colour column named by dbIgnoreGridCalc. A null result becomes 0.
        /// </summary>
        [Ignore]
        public int PRODCOR1_COR1 => (int?) Util.Database.GetPropertyValueFromId<PRODCOR>(TerminalParams.Instance.dbIgnoreGridCalc(), ID_PRODCOR1) ?? 0;

        /// <summary>
        /// The second colour of the same row.
        /// </summary>
        [Ignore]
        public int PRODCOR1_COR2 => (int?) Util.Database.GetPropertyValueFromId<PRODCOR>(nameof(PRODCOR.COR2), ID_PRODCOR1) ?? 0;

        
        public Guid ID_PRODCOR2 { get; set; }

        // -------------------------------------------------------------------------------------------------------------------

        [Ignore]
        public string PRODCOR2_DESC => Util.Database.GetPropertyValueFromId<PRODCOR>(TerminalParams.Instance.db(), ID_PRODCOR2) as string ?? Resources.AppResources.ND;

        /// <summary>
        /// Same pair of colour reads as for ID_PRODCOR1, but keyed by the second colour id. The
        /// (int?) unboxing needs the returned value to be a boxed int or null, and null yields 0.
        /// </summary>
        [Ignore]
        public int PRODCOR2_COR1 => (int?) Util.Database.GetPropertyValueFromId<PRODCOR>(TerminalParams.Instance.dbIgnoreGridCalc(), ID_PRODCOR2) ?? 0;

        [Ignore]
        public int PRODCOR2_COR2 => (int?)Util.Database.GetPropertyValueFromId<PRODCOR>(nameof(PRODCOR.COR2), ID_PRODCOR2) ?? 0;

        // -------------------------------------------------------------------------------------------------------------------

        [MaxLength(500)]
        public string OBS { get; set; }

        // -------------------------------------------------------------------------------------------------------------------

        public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Transparent doubles as the "not yet derived" marker, so whenever the field holds
        /// Transparent the getter derives the colour again.
        /// </summary>
        private Color _corselecionadoColor = Color.Transparent;

        [Ignore]
        public Color COR_OPERACAO
        {
            get
            {
                var c = Color.Transparent;

                if (_corselecionadoColor == Color.Transparent)
                {
                    // When A.S.Instance.Aberto is false nothing is looked up and c stays
                    // Transparent, so the next read tries again.
                    if (A.S.Instance.Aberto)
                    {
                        Dictionary<Guid, int> dc = A.S.CoresPreco;

                        // The id test below runs after this one, so an item matched by PRODUTO_ID
                        // decides the colour. The Count > 0 checks only skip the scans on an empty
                        // list.
                        if (A.S.Instance.g().Count > 0 && A.S.Instance.g().Any(x => x.CODIGOALT == CODIGOALT))
                            c = A.S.CorProdutoOperacao(A.S.Instance.g().Find(x => x.CODIGOALT == CODIGOALT), false);

                        // If no item matches by id, ATRIB 1 takes the PedidoCorCorPreco setting,
                        // and otherwise an entry for this id in A.S.CoresPreco is used. Both
                        // values are ORed with 0xFF000000 to fill the alpha byte before
                        // Color.FromUint reads them as ARGB, so a stored 0x3366CC becomes opaque
                        // 0xFF3366CC.
                        if (A.S.Instance.g().Count > 0 && A.S.Instance.g().Any(x => x.ID_PRODUTO == PRODUTO_ID))
                            c = A.S.CorProdutoOperacao(A.S.Instance.g().Find(x => x.ID_PRODUTO == PRODUTO_ID), false);
                        else if (ATRIB == 1) // CORES DE PREÇO
                            c = Color.FromUint((uint)(0xFF000000 | TerminalParams.Instance.getInt("PedidoCorCorPreco")));
                        else if (dc.ContainsKey(PRODUTO_ID))
                            c = Color.FromUint((uint)(0xFF000000 | A.S.CoresPreco[PRODUTO_ID]));
                    }

                    // A Transparent result is stored too, but since Transparent is the marker,
                    // that product is derived again on every read.
                    _corselecionadoColor = c;
                }

                return _corselecionadoColor;
            }
            // An assigned colour overrides the derived one until the next assignment. Assigning
            // Color.Transparent clears it, so the next get derives the colour again from A.S.
            set
            {
                _corselecionadoColor = value;
                // Raising the event after the field changes lets bound views read the new colour
                // straight away.
                PropertyChanged?.Invoke(this, new System.ComponentModel.PropertyChangedEventArgs(nameof(COR_OPERACAO)));
            }
        }

        public int ORDEM { get; set; }

        public decimal PCUSTO { get; set; }

        public decimal PREPOSICAO { get; set; }

        public decimal PSUGESTAO { get; set; }

        // Named by the catalogue's query (A.ProdutosViewModel): kit, opened box, the codes and the
        // figures of the configured order.
        public Guid ID_KITPROD { get; set; }
        public int PR_CAIXAABERTA { get; set; }
        public string PR_CODFORNECPRINC { get; set; }
        public string PR_CODFABRICA { get; set; }
        public string PR_CODNATURAL { get; set; }
        public string PR_CODINTERNO { get; set; }
        public string PR_CODPRINCIPAL { get; set; }
        public decimal PR_DEC2 { get; set; }
        public decimal PR_QTBASE { get; set; }
        public decimal PR_PESO { get; set; }
    }
}
