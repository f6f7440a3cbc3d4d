/*
 * Backs a client edit screen whose fields hold either a pending-client record or a copy of an
 * existing client, and writes the result back as a CLIENTE_PND row. The constructor loads the
 * record chosen by id and flag, then derives every *_ISENABLE flag from a terminal boolean array
 * combined with CadastroNovo, so a loaded record that is not new opens with all fields disabled.
 * CEPCommand and CNPJCommand fill address and name fields from online lookups and raise change
 * notifications themselves, because the plain property setters do not. ValidCampos does not save
 * and Salvar does not validate, so a caller that wants checked data has to await ValidCampos and
 * test its result before calling Salvar. Salvar maps the selected lookup entities back to ids and
 * inserts or replaces the row by its key.
 */
using Acr.UserDialogs;
using commerce.DB;
using commerce.Infrastructure.Mvvm;
using commerce.Util;
using commerce.Util.WebServices;
using commerce.Util.WebServices.Models;
using System;
using System.Linq;
using System.Threading.Tasks;
using Xamarin.Forms;
using commerce.Terminal;

namespace commerce.ViewModels.Clientes.Pendentes
{
    /// <summary>
    /// Inherits AcquireTapLock, ReleaseTapLock, DisplayAlert, SetProperty and OnPropertyChanged
    /// from Base. Both commands do nothing when AcquireTapLock returns false, and they release the
    /// lock only after their lookup and alerts finish, so the lock is held for the whole lookup.
    /// </summary>
    public class ClienteEdit_Capa : Base
    {
        #region "Campos"
        /// <summary>
        /// Key of the pending-client row. It is Guid.Empty for a blank entry or when the data came
        /// from an existing CLIENTE, and after Salvar it holds the key read back from the saved
        /// object.
        /// </summary>
        private Guid _CLIENTEPND_ID;
        /// <summary>
        /// Loaded from the pending row and written back by Salvar. Nothing in this class changes
        /// it, and the CLIENTE branch of the constructor leaves it at 0.
        /// </summary>
        private int _SITUACAO;
        private Guid _ID_CLIENTE;
        private string _CODIGO;
        private bool _PJ;
        private string _CNPJ;
        private bool _CNPJ_ISENABLE;
        private string _NOME;
        private bool _NOME_ISENABLE;
        private string _RSOCIAL;
        private bool _RSOCIAL_ISENABLE;
        private string _INSCEST;
        private bool _INSCEST_ISENABLE;
        private string _CONTATO;
        private bool _CONTATO_ISENABLE;
        private string _CONTATOCEL;
        private bool _CONTATOCEL_ISENABLE;
        private string _CONTATOEMAIL;
        private bool _CONTATOEMAIL_ISENABLE;
        private string _TELEFONE;
        private bool _TELEFONE_ISENABLE;
        private string _TELEFONE2;
        private bool _TELEFONE2_ISENABLE;
        private string _FAX;
        private bool _FAX_ISENABLE;
        private string _CEP;
        private bool _CEP_ISENABLE;
        private string _ENDERECO;
        private bool _ENDERECO_ISENABLE;
        private string _COMPLEMENTO;
        private bool _COMPLEMENTO_ISENABLE;
        private string _BAIRRO;
        private bool _BAIRRO_ISENABLE;
        private string _CIDADE;
        private bool _CIDADE_ISENABLE;
        /// <summary>
        /// This and the other lookup fields (_ID_CATCLI, _ID_RAMOATIVIDADE, _ID_CLICONCEITO,
        /// _ID_ZONA) hold whole entities rather than ids. Salvar reduces each one to its key, and a
        /// null entity becomes Guid.Empty.
        /// </summary>
        private UF _ID_UF;
        private bool _ID_UF_ISENABLE;
        private string _EMAIL;
        private bool _EMAIL_ISENABLE;
        private string _EMAILCONT;
        private bool _EMAILCONT_ISENABLE;
        private string _EMAILNF;
        private bool _EMAILNF_ISENABLE;
        private CATCLIENTE _ID_CATCLI;
        private bool _ID_CATCLI_ISENABLE;
        private RAMOATIVIDADE _ID_RAMOATIVIDADE;
        private bool _ID_RAMOATIVIDADE_ISENABLE;
        private CLICONCEITO _ID_CLICONCEITO;
        private bool _ID_CLICONCEITO_ISENABLE;
        private string _SUFRAMA;
        private bool _SUFRAMA_ISENABLE;
        private ZONA _ID_ZONA;
        private bool _ID_ZONA_ISENABLE;
        /// <summary>
        /// _ID_ZONAMICRORREGIAO and _ZONAORDEM have no enable flag and no validation. They are read
        /// only from a pending row and are passed to Salvar unchanged.
        /// </summary>
        private Guid _ID_ZONAMICRORREGIAO;
        private string _ZONAORDEM;
        private string _OBS;
        private bool _OBS_ISENABLE;
        /// <summary>
        /// True for an empty id, for any copy of an existing client, and for a pending row whose
        /// attribute is New. Every enable flag is ANDed with it.
        /// </summary>
        private bool _CadastroNovo;
        #endregion

        #region "Propriedades"
        /// <summary>
        /// Except for CadastroNovo, these setters only store the value and raise no
        /// PropertyChanged. Code that changes a field after the view has read it must therefore
        /// call OnPropertyChanged itself, as both commands do after their lookups.
        /// </summary>
        public Guid CLIENTEPND_ID
        {
            get { return _CLIENTEPND_ID; }
            set { _CLIENTEPND_ID = value; }
        }

        public int SITUACAO
        {
            get { return _SITUACAO; }
            set { _SITUACAO = value; }
        }
        public Guid ID_CLIENTE
        {
            get { return _ID_CLIENTE; }
            set { _ID_CLIENTE = value; }
        }

        public string CODIGO
        {
            get { return _CODIGO; }
            set { _CODIGO = value; }
        }

        public bool PJ
        {
            get { return _PJ; }
            set { _PJ = value; }
        }
        public string CNPJ
        {
            get { return _CNPJ; }
            set { _CNPJ = value; }
        }

        /// <summary>
        /// Like every enable flag, it is set once at the end of the constructor. Assigning it later
        /// raises no notification.
        /// </summary>
        public bool CNPJ_ISENABLE
        {
            get { return _CNPJ_ISENABLE; }
            set
            {
                _CNPJ_ISENABLE = value;
            }
        }

        public string NOME
        {
            get { return _NOME; }
            set { _NOME = value; }
        }

        public bool NOME_ISENABLE
        {
            get { return _NOME_ISENABLE; }
            set { _NOME_ISENABLE = value; }
        }

        public string RSOCIAL
        {
            get { return _RSOCIAL; }
            set { _RSOCIAL = value; }
        }

        public bool RSOCIAL_ISENABLE
        {
            get { return _RSOCIAL_ISENABLE; }
            set { _RSOCIAL_ISENABLE = value; }
        }

        public string INSCEST
        {
            get { return _INSCEST; }
            set { _INSCEST = value; }
        }

        public bool INSCEST_ISENABLE
        {
            get { return _INSCEST_ISENABLE; }
            set
            {
                _INSCEST_ISENABLE = value;
            }
        }

        public string CONTATO
        {
            get { return _CONTATO; }
            set { _CONTATO = value; }
        }

        public bool CONTATO_ISENABLE
        {
            get { return _CONTATO_ISENABLE; }
            set { _CONTATO_ISENABLE = value; }
        }

        public string CONTATOCEL
        {
            get { return _CONTATOCEL; }
            set { _CONTATOCEL = value; }
        }

        public bool CONTATOCEL_ISENABLE
        {
            get { return _CONTATOCEL_ISENABLE; }
            set { _CONTATOCEL_ISENABLE = value; }
        }

        public string CONTATOEMAIL
        {
            get { return _CONTATOEMAIL; }
            set { _CONTATOEMAIL = value; }
        }

        public bool CONTATOEMAIL_ISENABLE
        {
            get { return _CONTATOEMAIL_ISENABLE; }
            set { _CONTATOEMAIL_ISENABLE = value; }
        }

        public string TELEFONE
        {
            get { return _TELEFONE; }
            set { _TELEFONE = value; }
        }

        public bool TELEFONE_ISENABLE
        {
            get { return _TELEFONE_ISENABLE; }
            set { _TELEFONE_ISENABLE = value; }
        }

        public string TELEFONE2
        {
            get { return _TELEFONE2; }
            set { _TELEFONE2 = value; }
        }

        public bool TELEFONE2_ISENABLE
        {
            get { return _TELEFONE2_ISENABLE; }
            set { _TELEFONE2_ISENABLE = value; }
        }

        public string FAX
        {
            get { return _FAX; }
            set { _FAX = value; }
        }

        public bool FAX_ISENABLE
        {
            get { return _FAX_ISENABLE; }
            set { _FAX_ISENABLE = value; }
        }

        public string CEP
        {
            get { return _CEP; }
            set { _CEP = value; }
        }

        public bool CEP_ISENABLE
        {
            get { return _CEP_ISENABLE; }
            set { _CEP_ISENABLE = value; }
        }

        public string ENDERECO
        {
            get { return _ENDERECO; }
            set { _ENDERECO = value; }
        }

        public bool ENDERECO_ISENABLE
        {
            get { return _ENDERECO_ISENABLE; }
            set { _ENDERECO_ISENABLE = value; }
        }

        public string COMPLEMENTO
        {
            get { return _COMPLEMENTO; }
            set { _COMPLEMENTO = value; }
        }

        public bool COMPLEMENTO_ISENABLE
        {
            get { return _COMPLEMENTO_ISENABLE; }
            set { _COMPLEMENTO_ISENABLE = value; }
        }

        public string BAIRRO
        {
            get { return _BAIRRO; }
            set { _BAIRRO = value; }
        }

        public bool BAIRRO_ISENABLE
        {
            get { return _BAIRRO_ISENABLE; }
            set { _BAIRRO_ISENABLE = value; }
        }

        public string CIDADE
        {
            get { return _CIDADE; }
            set { _CIDADE = value; }
        }

        public bool CIDADE_ISENABLE
        {
            get { return _CIDADE_ISENABLE; }
            set { _CIDADE_ISENABLE = value; }
        }

        public UF ID_UF
        {
            get { return _ID_UF; }
            set { _ID_UF = value; }
        }

        public bool ID_UF_ISENABLE
        {
            get { return _ID_UF_ISENABLE; }
            set { _ID_UF_ISENABLE = value; }
        }

        public string EMAIL
        {
            get { return _EMAIL; }
            set { _EMAIL = value; }
        }

        public bool EMAIL_ISENABLE
        {
            get { return _EMAIL_ISENABLE; }
            set { _EMAIL_ISENABLE = value; }
        }
        public string EMAILCONT
        {
            get { return _EMAILCONT; }
            set { _EMAILCONT = value; }
        }

        public bool EMAILCONT_ISENABLE
        {
            get { return _EMAILCONT_ISENABLE; }
            set { _EMAILCONT_ISENABLE = value; }
        }
        public string EMAILNF
        {
            get { return _EMAILNF; }
            set { _EMAILNF = value; }
        }

        public bool EMAILNF_ISENABLE
        {
            get { return _EMAILNF_ISENABLE; }
            set { _EMAILNF_ISENABLE = value; }
        }

        public CATCLIENTE ID_CATCLI
        {
            get { return _ID_CATCLI; }
            set { _ID_CATCLI = value; }
        }
        public bool ID_CATCLI_ISENABLE
        {
            get { return _ID_CATCLI_ISENABLE; }
            set { _ID_CATCLI_ISENABLE = value; }
        }

        public RAMOATIVIDADE ID_RAMOATIVIDADE
        {
            get { return _ID_RAMOATIVIDADE; }
            set { _ID_RAMOATIVIDADE = value; }
        }

        public bool ID_RAMOATIVIDADE_ISENABLE
        {
            get { return _ID_RAMOATIVIDADE_ISENABLE; }
            set { _ID_RAMOATIVIDADE_ISENABLE = value; }
        }

        public CLICONCEITO ID_CLICONCEITO
        {
            get { return _ID_CLICONCEITO; }
            set { _ID_CLICONCEITO = value; }
        }

        public bool ID_CLICONCEITO_ISENABLE
        {
            get { return _ID_CLICONCEITO_ISENABLE; }
            set { _ID_CLICONCEITO_ISENABLE = value; }
        }

        public string SUFRAMA
        {
            get { return _SUFRAMA; }
            set { _SUFRAMA = value; }
        }

        public bool SUFRAMA_ISENABLE
        {
            get { return _SUFRAMA_ISENABLE; }
            set { _SUFRAMA_ISENABLE = value; }
        }

        public ZONA ID_ZONA
        {
            get { return _ID_ZONA; }
            set { _ID_ZONA = value; }
        }

        public bool ID_ZONA_ISENABLE
        {
            get { return _ID_ZONA_ISENABLE; }
            set { _ID_ZONA_ISENABLE = value; }
        }

        public Guid ID_ZONAMICRORREGIAO
        {
            get { return _ID_ZONAMICRORREGIAO; }
            set { _ID_ZONAMICRORREGIAO = value; }
        }

        public string ZONAORDEM
        {
            get { return _ZONAORDEM; }
            set { _ZONAORDEM = value; }
        }

        public string OBS
        {
            get { return _OBS; }
            set { _OBS = value; }
        }

        public bool OBS_ISENABLE
        {
            get { return _OBS_ISENABLE; }
            set { _OBS_ISENABLE = value; }
        }

        /// <summary>
        /// The same terminal flag also lets ValidCampos accept a CPF as well as a CNPJ, so the
        /// label and the validation follow one setting. When the flag is false or missing (default
        /// false), the label is the CNPJ-only text.
        /// </summary>
        public String LabelCPFCNPJ
        {
            get
            {
                return TerminalParams.Instance.getBoolean(TerminalParams.PJPFLABELINTYUPUBXLVX, false) ? Resources.AppResources.CPFCNPJ : Resources.AppResources.CNPJ;
            }
        }

        /// <summary>
        /// The same flag selects the RG label when set and the state registration label otherwise.
        /// INSCEST gets only the blank check in ValidCampos whichever label is shown.
        /// </summary>
        public String LabelInscricaoRG
        {
            get
            {
                return TerminalParams.Instance.getBoolean(TerminalParams.PJPFLABELINTYUPUBXLVX, false) ? Resources.AppResources.RG : Resources.AppResources.InscricaoEstadual;
            }
        }

        /// <summary>
        /// The private setter goes through SetProperty, so a change here raises notification,
        /// unlike the field properties. Only the constructor assigns it.
        /// </summary>
        public bool CadastroNovo
        {
            get { return _CadastroNovo; }
            private set { SetProperty(ref _CadastroNovo, value); }
        }
        #endregion

        /// <summary>
        /// Both commands are built before any data is loaded. The record is then chosen as follows:
        /// an empty id gives a blank entry, CliPendente false reads CLIENTE by id, and true reads
        /// CLIENTE_PND by id. Loading uses the synchronous connection under its lock, so
        /// construction blocks until the reads finish.
        /// </summary>
        public ClienteEdit_Capa(Guid id, bool CliPendente = true)
        {
            // Fills street, district, city and state from the CEP the user typed. An empty CEP or
            // a failed connection check each shows an alert. A null lookup result leaves the
            // fields unchanged and shows nothing.
            this.CEPCommand = new Command(async (e) =>
            {
                if (AcquireTapLock())
                {
                    if (!String.IsNullOrEmpty(CEP))
                    {
                        if (await Util.Util.IsConnect())
                        {
                            // The loading overlay is disposed at the end of this using block,
                            // before the tap lock is released.
                            using (UserDialogs.Instance.Loading(Resources.AppResources.AguardeElipsis))
                            {
                                var cep = new A.ConsultaCep();
                                // The CEP passes through SomenteNumeros before the lookup. The CEP
                                // property itself keeps the form the user typed.
                                await cep.RunAsync(Util.Util.SomenteNumeros(CEP));
                                var result = await cep.Result();
                                if (result != null)
                                {
                                    this.BAIRRO = result.BAIRRO;
                                    this.CIDADE = result.LOCALIDADE;
                                    this.ENDERECO = result.LOGRADOURO;
                                    // The state comes from the local UF table by its SIGLA. With
                                    // no matching row, FirstOrDefaultAsync gives null, which
                                    // clears ID_UF; if the state is required, ValidCampos then
                                    // reports it as blank.
                                    this.ID_UF = await Database.GetAsyncConnection(false).Table<UF>().Where(f => f.SIGLA == result.UF).FirstOrDefaultAsync();
                                    // These calls are needed because the setters above do not
                                    // notify. Without them the view would keep showing the old
                                    // values.
                                    OnPropertyChanged(nameof(this.BAIRRO));
                                    OnPropertyChanged(nameof(this.CIDADE));
                                    OnPropertyChanged(nameof(this.ENDERECO));
                                    OnPropertyChanged(nameof(this.ID_UF));
                                }
                            }
                        }
                        else
                            await DisplayAlert(Resources.AppResources.Atencao, Resources.AppResources.FalhaConectarServidor, Resources.AppResources.Ok);
                    }
                    else
                        await DisplayAlert(Resources.AppResources.Atencao, Resources.AppResources.CEPEmBranco, Resources.AppResources.Ok);
                    // Reached on every path inside the lock, including both alert branches, so the
                    // next tap can run.
                    this.ReleaseTapLock();
                }
            });

            // Fills the name, company name and full address from a CNPJ lookup. Unlike CEPCommand,
            // the loading overlay opens first, so the empty and invalid alerts appear while it is
            // still up.
            this.CNPJCommand = new Command(async (e) =>
            {
                if (AcquireTapLock())
                {
                    using (UserDialogs.Instance.Loading(Resources.AppResources.AguardeElipsis))
                    {
                        // Each early return releases the tap lock itself, because returning skips
                        // the ReleaseTapLock after the using block.
                        if (string.IsNullOrEmpty(CNPJ))
                        {
                            await DisplayAlert(Resources.AppResources.Atencao, Resources.AppResources.CNPJEmBranco, Resources.AppResources.Ok);
                            this.ReleaseTapLock();
                            return;
                        }
                        else
                        {
                            // Only validaCNPJ is applied here, whatever the terminal flag says. A
                            // CPF typed into this field therefore stops at the invalid alert, even
                            // where ValidCampos would accept it.
                            if (!Util.Util.validaCNPJ(this.CNPJ))
                            {
                                await DisplayAlert(Resources.AppResources.msgAlertTitle, Resources.AppResources.CNPJInvalido, Resources.AppResources.Ok);
                                this.ReleaseTapLock();
                                return;
                            }
                            else
                            {
                                if (!await Util.Util.IsConnect())
                                {
                                    await DisplayAlert(Resources.AppResources.Atencao, Resources.AppResources.FalhaConectarServidor, Resources.AppResources.Ok);
                                    this.ReleaseTapLock();
                                    return;
                                }
                                else
                                {
                                    if (await Util.Util.IsConnect())
                                    {
                                        var cnpj = new Util.WebServices.ConsultaCNPJ.ConsultaCNPJReceitaFederal();
                                        // The digits from SomenteNumeros go to the lookup, and
                                        // CNPJ keeps its typed form.
                                        await cnpj.RunAsync(Util.Util.SomenteNumeros(this.CNPJ));
                                        var result = await cnpj.Result();
                                        if (result != null)
                                        {
                                            // NomeFantasia feeds NOME and Nome feeds RSOCIAL,
                                            // matching the trade-name and company-name messages in
                                            // ValidCampos. These writes ignore the enable flags,
                                            // so they also fill fields the user cannot edit.
                                            this.NOME = result.NomeFantasia;
                                            this.RSOCIAL = result.Nome;
                                            this.CEP = result.Cep;
                                            // A comma joins the street and number only when a
                                            // number exists. For example, "Rua A" with "12" gives
                                            // "Rua A, 12", while "Rua A" with an empty number
                                            // gives "Rua A " with a trailing space.
                                            this.ENDERECO = result.Logradouro + (String.IsNullOrEmpty(result.Numero) ? " " : ", ") + result.Numero;
                                            this.COMPLEMENTO = result.Complemento;
                                            this.BAIRRO = result.Bairro;
                                            this.CIDADE = result.Municipio;
                                            // Uses the same SIGLA lookup as CEPCommand. A state
                                            // abbreviation with no local row leaves ID_UF null.
                                            this.ID_UF = await Database.GetAsyncConnection(false).Table<UF>().Where(f => f.SIGLA == result.Uf).FirstOrDefaultAsync();

                                            // CEP is notified here because this lookup overwrites
                                            // it, unlike CEPCommand, which never writes CEP.
                                            this.OnPropertyChanged(nameof(this.NOME));
                                            this.OnPropertyChanged(nameof(this.RSOCIAL));
                                            this.OnPropertyChanged(nameof(this.CEP));
                                            this.OnPropertyChanged(nameof(this.ENDERECO));
                                            this.OnPropertyChanged(nameof(this.COMPLEMENTO));
                                            this.OnPropertyChanged(nameof(this.BAIRRO));
                                            this.OnPropertyChanged(nameof(this.CIDADE));
                                            this.OnPropertyChanged(nameof(this.ID_UF));
                                        }
                                    }
                                    else
                                    {
                                        await DisplayAlert(Resources.AppResources.Atencao, Resources.AppResources.FalhaConectarServidor, Resources.AppResources.Ok);
                                    }
                                }
                            }
                        }
                    }
                    this.ReleaseTapLock();
                }
            });

            // Guid.Empty gives a blank entry. Nothing is read, every field stays null or default,
            // and CadastroNovo is true, so each field's enable flag comes from the terminal array
            // alone.
            if (id == Guid.Empty)
                CadastroNovo = true;
            else
            {
                // A copy of an existing client always counts as new, so its fields can be edited.
                // This holds even when Find returns null and the form stays empty.
                if (!CliPendente)
                {
                    CadastroNovo = true;
                    // The lock is held until every related lookup below has run on the same
                    // connection.
                    var conn = Database.GetConnection(false);
                    using (conn.Lock())
                    {
                        var CliPND = conn.Find<CLIENTE>(id);
                        if (CliPND != null)
                        {
                            // Guid.Empty leaves the pending row without a key of its own.
                            // ID_CLIENTE keeps the link to the source client.
                            this.CLIENTEPND_ID = Guid.Empty;
                            this.ID_CLIENTE = id;
                            this.CODIGO = CliPND.CODIGO;
                            this.PJ = CliPND.PJ;
                            this.CNPJ = CliPND.CNPJ;
                            this.NOME = CliPND.NOME;
                            this.RSOCIAL = CliPND.RSOCIAL;
                            this.INSCEST = CliPND.INSCEST;
                            // Contact data comes from the first CONTATO row with this client id.
                            // If there is none, the null-conditional reads leave all three contact
                            // fields null.
                            CONTATO cli = conn.Find<CONTATO>(f => f.ID_CLIENTE == id);
                            this.CONTATO = cli?.NOME;
                            this.CONTATOCEL = cli?.TELEFONE;
                            this.CONTATOEMAIL = cli?.EMAIL;
                            // TELEFONE2, EMAILCONT, EMAILNF, SUFRAMA, OBS, SITUACAO,
                            // ID_ZONAMICRORREGIAO and ZONAORDEM are not read in this branch and
                            // keep their defaults.
                            this.TELEFONE = CliPND.TELEFONE;
                            this.FAX = CliPND.FAX;
                            this.CEP = CliPND.CEP;
                            this.ENDERECO = CliPND.ENDERECO;
                            this.COMPLEMENTO = CliPND.COMPLEMENTO;
                            this.BAIRRO = CliPND.BAIRRO;
                            this.CIDADE = CliPND.CIDADE;
                            // Each id column is turned into its entity by a separate Find. An id
                            // with no matching row gives null, and Salvar later writes that null
                            // back as Guid.Empty.
                            this.ID_UF = conn.Find<UF>(f => f.UF_ID == CliPND.ID_UF);
                            this.EMAIL = CliPND.EMAIL;
                            this.ID_CATCLI = conn.Find<CATCLIENTE>(f => f.CATCLI_ID == CliPND.ID_CATCLI);
                            this.ID_RAMOATIVIDADE = conn.Find<RAMOATIVIDADE>(f => f.RAMOATIVIDADE_ID == CliPND.ID_RAMOATIVIDADE);
                            this.ID_CLICONCEITO = conn.Find<CLICONCEITO>(f => f.CLICONCEITO_ID == CliPND.ID_CLICONCEITO);
                            this.ID_ZONA = conn.Find<ZONA>(f => f.ZONA_ID == CliPND.ID_ZONA);
                        }
                    }

                }
                else
                {
                    var conn = Database.GetConnection(false);
                    using (conn.Lock())
                    {
                        // Reads the pending row by primary key. If none exists, every field stays
                        // default and CadastroNovo stays false, so all fields open disabled.
                        var CliPND = conn.Find<CLIENTE_PND>(id);
                        if (CliPND != null)
                        {
                            // Both keys are kept, so Salvar's InsertOrReplaceAsync targets this
                            // same row and keeps its link to the client.
                            this.CLIENTEPND_ID = CliPND.CLIENTEPND_ID;
                            this.ID_CLIENTE = CliPND.ID_CLIENTE;
                            this.SITUACAO = CliPND.SITUACAO;
                            this.CODIGO = CliPND.CODIGO;
                            this.PJ = CliPND.PJ;
                            this.CNPJ = CliPND.CNPJ;
                            this.NOME = CliPND.NOME;
                            this.RSOCIAL = CliPND.RSOCIAL;
                            this.INSCEST = CliPND.INSCEST;
                            this.CONTATO = CliPND.CONTATO;
                            this.CONTATOEMAIL = CliPND.CONTATOEMAIL;
                            this.CONTATOCEL = CliPND.CONTATOCEL;
                            this.TELEFONE = CliPND.TELEFONE;
                            this.TELEFONE2 = CliPND.TELEFONE2;
                            this.FAX = CliPND.FAX;
                            this.CEP = CliPND.CEP;
                            this.ENDERECO = CliPND.ENDERECO;
                            this.COMPLEMENTO = CliPND.COMPLEMENTO;
                            this.BAIRRO = CliPND.BAIRRO;
                            this.CIDADE = CliPND.CIDADE;
                            this.ID_UF = conn.Find<UF>(f => f.UF_ID == CliPND.ID_UF);
                            this.EMAIL = CliPND.EMAIL;
                            this.EMAILCONT = CliPND.EMAILCONT;
                            this.EMAILNF = CliPND.EMAILNF;
                            this.ID_CATCLI = conn.Find<CATCLIENTE>(f => f.CATCLI_ID == CliPND.ID_CATCLI);
                            this.ID_RAMOATIVIDADE = conn.Find<RAMOATIVIDADE>(f => f.RAMOATIVIDADE_ID == CliPND.ID_RAMOATIVIDADE);
                            this.ID_CLICONCEITO = conn.Find<CLICONCEITO>(f => f.CLICONCEITO_ID == CliPND.ID_CLICONCEITO);
                            this.SUFRAMA = CliPND.SUFRAMA;
                            this.ID_ZONA = conn.Find<ZONA>(f => f.ZONA_ID == CliPND.ID_ZONA);
                            this.ID_ZONAMICRORREGIAO = CliPND.ID_ZONAMICRORREGIAO;
                            this.ZONAORDEM = CliPND.ZONAORDEM;
                            this.OBS = CliPND.OBS;

                            // Only a row still marked New opens editable. For example, a row whose
                            // attribute is anything other than New sets CadastroNovo false, and
                            // then every *_ISENABLE below is false whatever the terminal array
                            // holds.
                            CadastroNovo = CliPND.__ATTRIB__ == SQLiteObject.enuAttrib.New;
                        }
                    }
                }
            }

            // The array must hold at least 28 entries, since index 27 is read. Each entry is ANDed
            // with CadastroNovo: with entry 0 true and CadastroNovo false, NOME_ISENABLE is false,
            // and with both true it is true.
            var EnableCampos = TerminalParams.Instance.getBooleanArray(TerminalParams.DDSESCEXOKYMOXEYGO);
            NOME_ISENABLE = EnableCampos[0] && CadastroNovo;
            RSOCIAL_ISENABLE = EnableCampos[1] && CadastroNovo;
            CNPJ_ISENABLE = EnableCampos[2] && CadastroNovo;
            INSCEST_ISENABLE = EnableCampos[3] && CadastroNovo;
            // Entries 4, 20 and 21 are not read here. ValidCampos reads the same position for each
            // field in both of its arrays, so a field added to the form needs one index used in
            // both places.
            CONTATO_ISENABLE = EnableCampos[5] && CadastroNovo;
            CONTATOEMAIL_ISENABLE = EnableCampos[26] && CadastroNovo;
            CONTATOCEL_ISENABLE = EnableCampos[27] && CadastroNovo;
            TELEFONE_ISENABLE = EnableCampos[6] && CadastroNovo;
            TELEFONE2_ISENABLE = EnableCampos[22] && CadastroNovo;
            FAX_ISENABLE = EnableCampos[7] && CadastroNovo;
            ENDERECO_ISENABLE = EnableCampos[8] && CadastroNovo;
            COMPLEMENTO_ISENABLE = EnableCampos[25] && CadastroNovo;
            CEP_ISENABLE = EnableCampos[9] && CadastroNovo;
            BAIRRO_ISENABLE = EnableCampos[10] && CadastroNovo;
            CIDADE_ISENABLE = EnableCampos[11] && CadastroNovo;
            ID_UF_ISENABLE = EnableCampos[12] && CadastroNovo;
            EMAIL_ISENABLE = EnableCampos[13] && CadastroNovo;
            EMAILCONT_ISENABLE = EnableCampos[23] && CadastroNovo;
            EMAILNF_ISENABLE = EnableCampos[24] && CadastroNovo;
            ID_CATCLI_ISENABLE = EnableCampos[14] && CadastroNovo;
            ID_RAMOATIVIDADE_ISENABLE = EnableCampos[15] && CadastroNovo;
            ID_CLICONCEITO_ISENABLE = EnableCampos[18] && CadastroNovo;
            SUFRAMA_ISENABLE = EnableCampos[16] && CadastroNovo;
            ID_ZONA_ISENABLE = EnableCampos[19] && CadastroNovo;
            OBS_ISENABLE = EnableCampos[17] && CadastroNovo;
        }

        #region "Métodos"

        /// <summary>
        /// Runs the required-field checks in a fixed order and returns false at the first failure
        /// after awaiting its alert, so each call shows only one message. A check runs only when
        /// both the required entry and the enable entry at that position are true. CadastroNovo
        /// plays no part here, so required fields are still checked on a record whose fields opened
        /// disabled.
        /// </summary>
        internal async Task<bool> ValidCampos()
        {
            var config = TerminalParams.Instance;
            var EnableCampos = config.getBooleanArray(TerminalParams.DDSESCEXOKYMOXEYGO);
            // Both arrays are read at positions up to 27, so each must hold at least 28 entries.
            var ObrigCampos = config.getBooleanArray(TerminalParams.WSNHFYRIROYWWKPM);
            var db = Database.GetConnection(false);

            // The lock covers every check, including the awaited alerts and the blocked e-mail
            // query.
            using (db.Lock())
            {
                // CNPJ is checked first. A blank or whitespace value stops at the blank message
                // before any format check runs.
                if (ObrigCampos[2] && EnableCampos[2])
                {
                    if (String.IsNullOrWhiteSpace(CNPJ))
                    {
                        await this.DisplayAlert(Resources.AppResources.Atencao, Resources.AppResources.CNPJ_ + " " + Resources.AppResources.EmBranco, Resources.AppResources.Ok);
                        return false;
                    }
                    // With the terminal flag on, either a valid CNPJ or a valid CPF passes; with
                    // it off or missing, only a CNPJ passes. The invalid message is the CNPJ text
                    // in both cases.
                    if (config.getBoolean(TerminalParams.PJPFLABELINTYUPUBXLVX, false))
                    {
                        if (!Util.Util.validaCNPJ(CNPJ) && !Util.Util.validaCPF(CNPJ))
                        {
                            await this.DisplayAlert(Resources.AppResources.Atencao, Resources.AppResources.CNPJInvalido, Resources.AppResources.Ok);
                            return false;
                        }
                    }
                    else if (!Util.Util.validaCNPJ(CNPJ))
                    {
                        await this.DisplayAlert(Resources.AppResources.Atencao, Resources.AppResources.CNPJInvalido, Resources.AppResources.Ok);
                        return false;
                    }
                }
                // The name, company name, registration and contact fields are checked only for
                // blank or whitespace, not for format.
                if (ObrigCampos[0] && EnableCampos[0] && String.IsNullOrWhiteSpace(NOME))
                {
                    await this.DisplayAlert(Resources.AppResources.Atencao, Resources.AppResources.NomeFantasia + " " + Resources.AppResources.EmBranco, Resources.AppResources.Ok);
                    return false;
                }
                if (ObrigCampos[1] && EnableCampos[1] && String.IsNullOrWhiteSpace(RSOCIAL))
                {
                    await this.DisplayAlert(Resources.AppResources.Atencao, Resources.AppResources.RazaoSocial + " " + Resources.AppResources.EmBranco, Resources.AppResources.Ok);
                    return false;
                }
                if (ObrigCampos[3] && EnableCampos[3] && String.IsNullOrWhiteSpace(INSCEST))
                {
                    await this.DisplayAlert(Resources.AppResources.Atencao, Resources.AppResources.InscrEstadual + " " + Resources.AppResources.EmBranco, Resources.AppResources.Ok);
                    return false;
                }
                if (ObrigCampos[5] && EnableCampos[5] && String.IsNullOrWhiteSpace(CONTATO))
                {
                    await this.DisplayAlert(Resources.AppResources.Atencao, Resources.AppResources.NomeContato + " " + Resources.AppResources.EmBranco, Resources.AppResources.Ok);
                    return false;
                }
                if (ObrigCampos[26] && EnableCampos[26] && String.IsNullOrWhiteSpace(CONTATOEMAIL))
                {
                    await this.DisplayAlert(Resources.AppResources.Atencao, Resources.AppResources.EmailContato + " " + Resources.AppResources.EmBranco, Resources.AppResources.Ok);
                    return false;
                }
                if (ObrigCampos[27] && EnableCampos[27] && String.IsNullOrWhiteSpace(CONTATOCEL))
                {
                    await this.DisplayAlert(Resources.AppResources.Atencao, Resources.AppResources.CelularContato + " " + Resources.AppResources.EmBranco, Resources.AppResources.Ok);
                    return false;
                }
                // Phone is checked for blank first and then for format through validaTelefone,
                // each with its own message. TELEFONE2 repeats the same pattern at entry 22.
                if (ObrigCampos[6] && EnableCampos[6])
                {
                    if (String.IsNullOrWhiteSpace(TELEFONE))
                    {
                        await this.DisplayAlert(Resources.AppResources.Atencao, Resources.AppResources.Telefone + " " + Resources.AppResources.EmBranco, Resources.AppResources.Ok);
                        return false;
                    }
                    if (!Util.Util.validaTelefone(TELEFONE))
                    {
                        await this.DisplayAlert(Resources.AppResources.Atencao, Resources.AppResources.TELEFONEInvalido, Resources.AppResources.Ok);
                        return false;
                    }
                }
                if (ObrigCampos[22] && EnableCampos[22])
                {
                    if (String.IsNullOrWhiteSpace(TELEFONE2))
                    {
                        await this.DisplayAlert(Resources.AppResources.Atencao, Resources.AppResources.Telefone2 + " " + Resources.AppResources.EmBranco, Resources.AppResources.Ok);
                        return false;
                    }
                    if (!Util.Util.validaTelefone(TELEFONE2))
                    {
                        await this.DisplayAlert(Resources.AppResources.Atencao, Resources.AppResources.Telefone2 + " " + Resources.AppResources.Invalido, Resources.AppResources.Ok);
                        return false;
                    }
                }
                if (ObrigCampos[7] && EnableCampos[7] && String.IsNullOrWhiteSpace(FAX))
                {
                    await this.DisplayAlert(Resources.AppResources.Atencao, Resources.AppResources.Fax + " " + Resources.AppResources.EmBranco, Resources.AppResources.Ok);
                    return false;
                }
                // CEP is checked before ENDERECO although its index is higher, so the message the
                // user sees follows the order of these blocks, not the index order.
                if (ObrigCampos[9] && EnableCampos[9] && String.IsNullOrWhiteSpace(CEP))
                {
                    await this.DisplayAlert(Resources.AppResources.Atencao, Resources.AppResources.CEP + " " + Resources.AppResources.EmBranco, Resources.AppResources.Ok);
                    return false;
                }
                if (ObrigCampos[8] && EnableCampos[8] && String.IsNullOrWhiteSpace(ENDERECO))
                {
                    await this.DisplayAlert(Resources.AppResources.Atencao, Resources.AppResources.Endereco + " " + Resources.AppResources.EmBranco, Resources.AppResources.Ok);
                    return false;
                }
                if (ObrigCampos[25] && EnableCampos[25] && String.IsNullOrWhiteSpace(COMPLEMENTO))
                {
                    await this.DisplayAlert(Resources.AppResources.Atencao, Resources.AppResources.Complemento + " " + Resources.AppResources.EmBranco, Resources.AppResources.Ok);
                    return false;
                }
                if (ObrigCampos[10] && EnableCampos[10] && String.IsNullOrWhiteSpace(BAIRRO))
                {
                    await this.DisplayAlert(Resources.AppResources.Atencao, Resources.AppResources.Bairro + " " + Resources.AppResources.EmBranco, Resources.AppResources.Ok);
                    return false;
                }
                if (ObrigCampos[11] && EnableCampos[11] && String.IsNullOrWhiteSpace(CIDADE))
                {
                    await this.DisplayAlert(Resources.AppResources.Atencao, Resources.AppResources.Cidade + " " + Resources.AppResources.EmBranco, Resources.AppResources.Ok);
                    return false;
                }
                // The state, like the other lookups, fails when no entity is selected. There is no
                // string to trim here.
                if (ObrigCampos[12] && EnableCampos[12] && ID_UF == null)
                {
                    await this.DisplayAlert(Resources.AppResources.Atencao, Resources.AppResources.Estado + " " + Resources.AppResources.EmBranco, Resources.AppResources.Ok);
                    return false;
                }
                if (ObrigCampos[13] && EnableCampos[13])
                {
                    if (String.IsNullOrWhiteSpace(EMAIL))
                    {
                        await this.DisplayAlert(Resources.AppResources.Atencao, Resources.AppResources.Email + " " + Resources.AppResources.EmBranco, Resources.AppResources.Ok);
                        return false;
                    }
                    if (!Util.Util.validaEmail(EMAIL))
                    {
                        await this.DisplayAlert(Resources.AppResources.Atencao, Resources.AppResources.EmailInvalido, Resources.AppResources.Ok);
                        return false;
                    }

                    // The blocked-list match compares upper-cased strings, so a difference in
                    // letter case still matches, and any matching row blocks the address. This
                    // query runs only when EMAIL is both required and enabled, after the format
                    // check has passed.
                    if (db.Table<EMAILCADBLOQ>().Count(f =>
                             f.EMAIL.ToUpper() == EMAIL.ToUpper()) > 0)
                    {
                        await this.DisplayAlert(Resources.AppResources.Atencao, Resources.AppResources.Email + " " + Resources.AppResources.Bloqueado, Resources.AppResources.Ok);
                        return false;
                    }
                }
                // EMAILCONT and EMAILNF get blank and format checks but, unlike EMAIL, no
                // blocked-list query.
                if (ObrigCampos[23] && EnableCampos[23])
                {
                    if (String.IsNullOrWhiteSpace(EMAILCONT))
                    {
                        await this.DisplayAlert(Resources.AppResources.Atencao, Resources.AppResources.EmailContato + " " + Resources.AppResources.EmBranco, Resources.AppResources.Ok);
                        return false;
                    }
                    if (!Util.Util.validaEmail(EMAILCONT))
                    {
                        await this.DisplayAlert(Resources.AppResources.Atencao, Resources.AppResources.EMAILCONT + " " + Resources.AppResources.Invalido, Resources.AppResources.Ok);
                        return false;
                    }
                }
                if (ObrigCampos[24] && EnableCampos[24])
                {
                    if (String.IsNullOrWhiteSpace(EMAILNF))
                    {
                        await this.DisplayAlert(Resources.AppResources.Atencao, Resources.AppResources.EmailNF + " " + Resources.AppResources.EmBranco, Resources.AppResources.Ok);
                        return false;
                    }
                    if (!Util.Util.validaEmail(EMAILNF))
                    {
                        await this.DisplayAlert(Resources.AppResources.Atencao, Resources.AppResources.EMAILNF + " " + Resources.AppResources.Invalido, Resources.AppResources.Ok);
                        return false;
                    }
                }
                // The customer group, activity and concept lookups fail only when null, with one
                // message each.
                if (ObrigCampos[14] && EnableCampos[14] && ID_CATCLI == null)
                {
                    await this.DisplayAlert(Resources.AppResources.Atencao, Resources.AppResources.GrupodeCliente + " " + Resources.AppResources.EmBranco, Resources.AppResources.Ok);
                    return false;
                }
                if (ObrigCampos[15] && EnableCampos[15] && ID_RAMOATIVIDADE == null)
                {
                    await this.DisplayAlert(Resources.AppResources.Atencao, Resources.AppResources.Ramodeatividade + " " + Resources.AppResources.EmBranco, Resources.AppResources.Ok);
                    return false;
                }
                if (ObrigCampos[18] && EnableCampos[18] && ID_CLICONCEITO == null)
                {
                    await this.DisplayAlert(Resources.AppResources.Atencao, Resources.AppResources.ConceitoCliente + " " + Resources.AppResources.EmBranco, Resources.AppResources.Ok);
                    return false;
                }
                // SUFRAMA and OBS use IsNullOrEmpty, so a value of only spaces passes these two
                // checks, unlike the other text fields. Flags as the constructor enables the
                // fields: 18 concept, 16 SUFRAMA, 17 notes.
                if (ObrigCampos[16] && EnableCampos[16] && String.IsNullOrEmpty(SUFRAMA))
                {
                    await this.DisplayAlert(Resources.AppResources.Atencao, Resources.AppResources.Suframa + " " + Resources.AppResources.EmBranco, Resources.AppResources.Ok);
                    return false;
                }
                if (ObrigCampos[17] && EnableCampos[17] && String.IsNullOrEmpty(OBS))
                {
                    await this.DisplayAlert(Resources.AppResources.Atencao, Resources.AppResources.OBS + " " + Resources.AppResources.EmBranco, Resources.AppResources.Ok);
                    return false;
                }
                // A missing region is reported only when both flag 19 entries are set. The
                // constructor sets the region enable flag from the same entry.
                if (ObrigCampos[19] && EnableCampos[19] && ID_ZONA == null)
                {
                    await this.DisplayAlert(Resources.AppResources.Atencao, Resources.AppResources.Regiao + " " + Resources.AppResources.EmBranco, Resources.AppResources.Ok);
                    return false;
                }
            }

            // Reached when every required and enabled field has passed, or when no field was
            // required.
            return true;
        }
        /// <summary>
        /// Builds a new CLIENTE_PND from the current properties and writes it with
        /// InsertOrReplaceAsync, which replaces any row with the same primary key. It does not call
        /// ValidCampos and does not change CadastroNovo or any enable flag.
        /// </summary>
        internal async Task Salvar()
        {
            // Each lookup entity is reduced to its key, with null written as Guid.Empty. For
            // example, with no state selected the row gets ID_UF = Guid.Empty. Text fields are
            // copied as they stand, including null.
            var cli = new CLIENTE_PND
            {
                CLIENTEPND_ID = CLIENTEPND_ID,
                ID_CLIENTE = ID_CLIENTE,
                CODIGO = CODIGO,
                NOME = NOME,
                RSOCIAL = RSOCIAL,
                PJ = PJ,
                CNPJ = CNPJ,
                ENDERECO = ENDERECO,
                COMPLEMENTO = COMPLEMENTO,
                CIDADE = CIDADE,
                ID_UF = ID_UF?.UF_ID ?? Guid.Empty,
                BAIRRO = BAIRRO,
                INSCEST = INSCEST,
                TELEFONE = TELEFONE,
                TELEFONE2 = TELEFONE2,
                EMAIL = EMAIL,
                EMAILCONT = EMAILCONT,
                EMAILNF = EMAILNF,
                FAX = FAX,
                CEP = CEP,
                CONTATO = CONTATO,
                CONTATOCEL = CONTATOCEL,
                CONTATOEMAIL = CONTATOEMAIL,
                SUFRAMA = SUFRAMA,
                ID_CATCLI = ID_CATCLI?.CATCLI_ID ?? Guid.Empty,
                ID_RAMOATIVIDADE = ID_RAMOATIVIDADE?.RAMOATIVIDADE_ID ?? Guid.Empty,
                ID_CLICONCEITO = ID_CLICONCEITO?.CLICONCEITO_ID ?? Guid.Empty,
                ID_ZONA = ID_ZONA?.ZONA_ID ?? Guid.Empty,
                ID_ZONAMICRORREGIAO = ID_ZONAMICRORREGIAO,
                ZONAORDEM = ZONAORDEM,
                OBS = OBS,
                SITUACAO = SITUACAO

            };

            // Uses the async connection, unlike the locked synchronous connection used for loading
            // and validation.
            var db = Database.GetAsyncConnection(false);
            await db.InsertOrReplaceAsync(cli);

            // Copies the key from the saved object back into the view model, so a later Salvar on
            // this instance builds its row with that key.
            this.CLIENTEPND_ID = cli.CLIENTEPND_ID;

        }
        #endregion

        #region Commands
        /// <summary>
        /// Assigned once in the constructor. It runs the CEP lookup and ignores its command
        /// parameter.
        /// </summary>
        public Command CEPCommand { get; set; }

        /// <summary>
        /// Assigned once in the constructor. It runs the CNPJ lookup and ignores its command
        /// parameter.
        /// </summary>
        public Command CNPJCommand { get; set; }
        #endregion Commands
    }
}
