/*
 * Presents one customer record, read from the local database by CLIENTE_ID, as bindable text:
 * formatted postal code, document number and status, names looked up in related tables, extra
 * per-customer fields, bills with credit totals, and follow-up entries. Each derived value comes
 * from an async loader passed to Property.Get under its own property name. The record load passes
 * this instance as the listener, and NotifyTaskCompleted then raises changes for the record's
 * fields and invalidates the lookups built on them. The same instance also works as a confirmation
 * dialog: Ok, Cancel or a back press closes the modal once and completes the task handed out by
 * Result(), and a command opens the bills page bound to this view model.
 */
using commerce.Extensions;

using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;

using A;

using Xamarin.Forms;

using Nextdata.Extensions;


using commerce.Infrastructure.Mvvm;
using commerce.Pages.Clientes;
using commerce.DB;
using commerce.Util;
using commerce.Resources;
using commerce.Terminal;

namespace commerce.ViewModels.Clientes
{
    public class Cliente : Base, ITaskListener
    {
        /// <summary>
        /// Backing field for CLIENTE_ID; every query in this class looks up or filters by this
        /// value.
        /// </summary>
        private Guid _CLIENTE_ID;

        public Guid CLIENTE_ID
        {
            get { return _CLIENTE_ID; }
            set { SetProperty(ref _CLIENTE_ID, value); }
        }

        /// <summary>
        /// Text shown for a missing value.
        /// </summary>
        private static string ND => AppResources.ND;

        /// <summary>
        /// Loads the CLIENTE row whose key is CLIENTE_ID and passes this instance as the listener,
        /// which ties the load to NotifyTaskCompleted below. All plain string and id properties
        /// read through this, so they yield null while it is absent.
        /// </summary>
        private DB.CLIENTE database
        {
            get
            {
                return Property.Get(async () =>
                {
                    return await Database.GetAsyncConnection().FindAsync<DB.CLIENTE>(CLIENTE_ID);
                }, this, nameof(database));
            }
        }

        #region Tasks

        /// <summary>
        /// Created once per instance, so the dialog yields a single result. ReturnResult marks the
        /// first call before it closes the modal, so later taps or a back press after the first
        /// answer do nothing.
        /// </summary>
        private TaskCompletionSource<bool> taskCompletionSource = new TaskCompletionSource<bool>();

        /// <summary>
        /// Set by the first call to ReturnResult and never cleared, so an instance hands back only
        /// one answer.
        /// </summary>
        private bool resultReturned;

        /// <summary>
        /// Wires the three commands to their handlers; CLIENTE_ID is left empty and has to be
        /// assigned before the record can load.
        /// </summary>
        public Cliente()
        {
            OkCommand = new Command(Ok);
            CancelCommand = new Command(Cancel);
            ConfirmPageTitulosCommand = new Command(ConfirmPageTitulos);
        }

        #endregion Tasks

        #region Properties

        public string CODIGO
        {
            get { return database?.CODIGO; }
        }

        public string NOME
        {
            get { return database?.NOME; }
        }

        public string RSOCIAL
        {
            get { return database?.RSOCIAL; }
        }

        public string CNPJ
        {
            get { return database?.CNPJ; }
        }

        public string ENDERECO
        {
            get { return database?.ENDERECO; }
        }

        public string CEP
        {
            get { return database?.CEP; }
        }

        /// <summary>
        /// Postal code for display: null or empty shows ND, an 8-character value that parses as a
        /// long goes through the resource format, and anything else is returned as stored.
        /// </summary>
        public string CEP_FORMATADO
        {
            get
            {
                var cep = CEP;

                if (string.IsNullOrEmpty(cep))
                    return ND;

                // Example: "12345678" parses to 12345678 and is passed to the format, while
                // "12345-678" has 9 characters and comes back unchanged. Because the number is
                // formatted rather than the text, a leading zero in the stored value is not in the
                // formatted argument.
                if (cep.Length == 8 && long.TryParse(cep, out long cepValue))
                {
                    return string.Format(AppResources.db_cliente_cep_format, long.Parse(cep));
                }
                else
                {
                    return cep;
                }
            }
        }

        public int? STATUS
        {
            get { return database?.STATUS; }
        }

        /// <summary>
        /// Maps STATUS to text: 0 gives the normal label, 1 gives the blocked label, and a null or
        /// any other value gives ND.
        /// </summary>
        public string STATUS_DESCRICAO
        {
            get
            {
                var status = STATUS;

                if (!status.HasValue)
                    return ND;

                switch (status.Value)
                {
                    case 0:
                        return AppResources.db_cliente_status_normal;
                    case 1:
                        return AppResources.db_cliente_status_bloqueado;
                    default:
                        return ND;
                }
            }
        }

        public string CIDADE
        {
            get { return database?.CIDADE; }
        }

        public string INSCEST
        {
            get { return database?.INSCEST; }
        }

        public string EMAIL
        {
            get { return database?.EMAIL; }
        }

        public string TELEFONE
        {
            get { return database?.TELEFONE; }
        }

        public string FAX
        {
            get { return database?.FAX; }
        }

        public Guid? ID_UF
        {
            get { return database?.ID_UF; }
        }

        /// <summary>
        /// Resolves the state id to its name through the lookup cache, with its own cache entry and
        /// no listener. A null id or a missing row both show ND. The other *_DESCRICAO and *_NOME
        /// properties below follow this pattern with their own tables.
        /// </summary>
        public string ID_UF_NOME
        {
            get
            {
                return Property.Get(async () =>
                {
                    if (ID_UF == null)
                        return ND;

                    var uf = await Database.GetAsyncConnection().FindInCacheAsync<UF>(ID_UF);

                    return uf?.NOME ?? ND;
                }, (ITaskListener)null, nameof(ID_UF_NOME));
            }
        }

        public string NUMERO
        {
            get { return database?.NUMERO; }
        }

        public string COMPLEMENTO
        {
            get { return database?.COMPLEMENTO; }
        }

        public string BAIRRO
        {
            get { return database?.BAIRRO; }
        }

        public string CNPJ_FORMATADO
        {
            get
            {
                var cnpj = CNPJ;

                // A null or empty value shows ND. A length of 14 picks the CNPJ format and 11 the
                // CPF format. Any other length leaves the format empty, so string.Format returns an
                // empty string.
                if (string.IsNullOrEmpty(cnpj)) return ND;

                // Stays empty unless the length is 14 or 11; the two checks are independent, and
                // only one can match a given length.
                var format = string.Empty;

                if (cnpj.Length == 14)//Cnpj
                {
                    format = AppResources.db_cliente_cnpj_format;
                }

                if (cnpj.Length == 11)//Cpf
                {
                    format = AppResources.db_cliente_cpf_format;

                }
                // A value with non-digit characters such as punctuation is shown as stored.
                // Leading zeros are dropped before formatting.
                if (!long.TryParse(cnpj, out long cnpjValue))
                    return cnpj;

                // Example: "12345678901" has 11 characters, parses to 12345678901, and is
                // formatted with the CPF pattern. A 9-digit number parses but keeps the empty
                // format, giving an empty string.
                return string.Format(format, cnpjValue);
            }
        }

        public Guid? ID_CATCLI
        {
            get { return database?.ID_CATCLI; }
        }

        public string ID_CATCLI_DESCRICAO
        {
            get
            {
                return Property.Get(async () =>
                {
                    if (ID_CATCLI == null) return ND;

                    var catcli = await Database.GetAsyncConnection().FindInCacheAsync<CATCLIENTE>(ID_CATCLI);

                    return catcli?.DESCRICAO ?? ND;
                }, (ITaskListener)null, nameof(ID_CATCLI_DESCRICAO));
            }
        }

        public Guid? ID_RAMOATIVIDADE
        {
            get { return database?.ID_RAMOATIVIDADE; }
        }

        public string ID_RAMOATIVIDADE_DESCRICAO
        {
            get
            {
                return Property.Get(async () =>
                {
                    if (ID_RAMOATIVIDADE == null) return ND;

                    var ramoAtividade = await Database.GetAsyncConnection().FindInCacheAsync<RAMOATIVIDADE>(ID_RAMOATIVIDADE);

                    return ramoAtividade?.DESCRICAO ?? ND;
                }, (ITaskListener)null, nameof(ID_RAMOATIVIDADE_DESCRICAO));
            }
        }

        public Guid? ID_CLICONCEITO
        {
            get { return database?.ID_CLICONCEITO; }
        }

        public string ID_CLICONCEITO_DESCRICAO
        {
            get
            {
                return Property.Get(async () =>
                {
                    if (ID_CLICONCEITO == null) return ND;

                    var cliconceito = await Database.GetAsyncConnection().FindInCacheAsync<CLICONCEITO>(ID_CLICONCEITO);

                    return cliconceito?.DESCRICAO ?? ND;
                }, (ITaskListener)null, nameof(ID_CLICONCEITO_DESCRICAO));
            }
        }

        public Guid? ID_HOLDING
        {
            get { return database?.ID_HOLDING; }
        }

        public string ID_HOLDING_DESCRICAO
        {
            get
            {
                return Property.Get(async () =>
                {
                    if (ID_HOLDING == null) return ND;

                    var holding = await Database.GetAsyncConnection().FindInCacheAsync<HOLDING>(ID_HOLDING);

                    return holding?.NOME ?? ND;
                }, (ITaskListener)null, nameof(ID_HOLDING_DESCRICAO));
            }
        }

        public Guid? ID_TABPRECO
        {
            get { return database?.ID_TABPRECO; }
        }

        /// <summary>
        /// Unlike the sibling lookups, a missing id or missing price table yields null instead of
        /// ND.
        /// </summary>
        public string ID_TABPRECO_DESCRICAO
        {
            get
            {
                return Property.Get(async () =>
                {
                    if (ID_TABPRECO == null) return null;

                    var tabpreco = await Database.GetAsyncConnection().FindInCacheAsync<TABPRECO>(ID_TABPRECO);

                    return tabpreco?.DESCRICAO;
                }, (ITaskListener)null, nameof(ID_TABPRECO_DESCRICAO));
            }
        }


        public Guid? ID_PORTADOR
        {
            get { return database?.ID_PORTADOR; }
        }

        public string ID_PORTADOR_DESCRICAO
        {
            get
            {
                return Property.Get(async () =>
                {
                    if (ID_PORTADOR == null) return ND;

                    var portador = await Database.GetAsyncConnection().FindInCacheAsync<PORTADOR>(ID_PORTADOR);

                    return portador?.DESCRICAO ?? ND;
                }, (ITaskListener)null, nameof(ID_PORTADOR_DESCRICAO));
            }
        }

        public Guid? ID_COND_PGTO
        {
            get { return database?.ID_COND_PGTO; }
        }

        public string ID_COND_PGTO_DESCRICAO
        {
            get
            {
                return Property.Get(async () =>
                {
                    if (ID_COND_PGTO == null) return ND;

                    var cond_pgto = await Database.GetAsyncConnection().FindInCacheAsync<COND_PGTO>(ID_COND_PGTO);

                    return cond_pgto?.DESCRICAO ?? ND;
                }, (ITaskListener)null, nameof(ID_COND_PGTO_DESCRICAO));
            }
        }


        public Guid? ID_TRANSP
        {
            get { return database?.ID_TRANSP; }
        }

        public string ID_TRANSP_NOME
        {
            get
            {
                return Property.Get(async () =>
                {
                    if (ID_TRANSP == null) return ND;

                    var transp = await Database.GetAsyncConnection().FindInCacheAsync<TRANSP>(ID_TRANSP);

                    return transp?.NOME ?? ND;
                }, (ITaskListener)null, nameof(ID_TRANSP_NOME));
            }
        }

        public Guid? ID_DESCONTO
        {
            get { return database?.ID_DESCONTO; }
        }

        public string ID_DESCONTO_DESCRICAO
        {
            get
            {
                return Property.Get(async () =>
                {
                    if (ID_DESCONTO == null) return ND;

                    var desconto = await Database.GetAsyncConnection().FindInCacheAsync<DESCONTO>(ID_DESCONTO);

                    return desconto?.DESCRICAO ?? ND;
                }, (ITaskListener)null, nameof(ID_DESCONTO_DESCRICAO));
            }
        }

        public string ZONA_DESCRICAO
        {
            get { return database?.ZONA_DESCRICAO; }
        }

        public string OBS
        {
            get { return database?.OBS; }
        }

        #endregion Properties

        /// <summary>
        /// Builds a map from each extra-field name to this customer's value as text, or returns
        /// null when the terminal's flag array has its index 22 entry off. Each call to the loader
        /// reads every field definition and all of this customer's values.
        /// </summary>
        public Dictionary<string, string> InfoAdicionais
        {
            get
            {
                return Property.Get(async () =>
                {
                    if (!TerminalParams.Instance.getBooleanArray(TerminalParams.SHOW_INFO_ADICIONAIS_FIELD)[22])
                        return null;

                    // This local shadows the database property inside the lambda, so database
                    // below is the connection, not the customer row.
                    var database = Database.GetAsyncConnection(false);

                    var colunas = await database.Table<CLICAMPO>().ToListAsync();

                    var valoresPorCliente = await database.Table<CLICAMPOVAL>().Where(v => v.ID_CLIENTE == this.CLIENTE_ID).ToListAsync();

                    var valoresString = new Dictionary<string, string>();

                    foreach (var campo in colunas)
                    {
                        var valorString = string.Empty;

                        // Only the first stored value per field is used; a field with no value for
                        // this customer keeps an empty string.
                        var valor = valoresPorCliente.FirstOrDefault(v => v.ID_CLICAMPO == campo.CLICAMPO_ID);

                        if (valor != null)
                        {
                            // The field's type selects which value column is shown. Text falls
                            // back to ND when null, dates use the terminal's long date and short
                            // time format, and integers and decimals use ToString. Any other type
                            // leaves the string empty.
                            switch (campo.ID_TPCAMPO.ToLong())
                            {
                                case (long)global::A.TPCAMPO.TEXT:
                                    valorString = valor.VAL_TEXTO ?? AppResources.ND;
                                    break;
                                case (long)global::A.TPCAMPO.DATETIME:
                                    valorString = valor.VAL_DATA.ToString(TerminalParams.DATE_FORMAT_LONG_DATE_SHORT_TIME);
                                    break;
                                case (long)global::A.TPCAMPO.INTEGER:
                                    valorString = valor.VAL_INTEGER.ToString();
                                    break;
                                case (long)global::A.TPCAMPO.DECIMAL:
                                    valorString = valor.VAL_DECIMAL.ToString();
                                    break;
                                default:
                                    break;
                            }
                        }
                        // Dictionary.Add throws ArgumentException if two field definitions share
                        // the same NOME.
                        valoresString.Add(campo.NOME, valorString);
                    }

                    return valoresString;
                }, (ITaskListener)null, nameof(InfoAdicionais));
            }
        }

        #region ConfirmationPage

        /// <summary>
        /// When true, the back button answers the dialog with false instead of taking the base
        /// class's handling.
        /// </summary>
        public bool IsConfirmacaoPage { get; set; }

        public ICommand ConfirmPageTitulosCommand { get; set; }

        /// <summary>
        /// Opens the bills page as a modal inside a NavigationPage, bound to this same instance, so
        /// it reads Titulos from here. The tap lock is released only after the page's Result()
        /// completes, so the lock stays held for as long as the page is open.
        /// </summary>
        private async void ConfirmPageTitulos()
        {
            if (AcquireTapLock())
            {
                var page = new Cliente_TitulosPage();

                page.BindingContext = this;

                await ((App)Application.Current).PushModalAsync(new NavigationPage(page));

                await page.Result();

                ReleaseTapLock();
            }
        }

        /// <summary>
        /// Answers the confirmation dialog with true when the tap lock is obtained; the lock is not
        /// released here because ReturnResult closes the modal.
        /// </summary>
        private void Ok()
        {
            if (AcquireTapLock())
            {
                ReturnResult(true);
            }
        }

        /// <summary>
        /// Same as Ok but answers false.
        /// </summary>
        private void Cancel()
        {
            if (AcquireTapLock())
            {
                ReturnResult(false);
            }
        }

        #endregion ConfirmationPage

        /// <summary>
        /// On the confirmation page, a back press is answered as a cancel, and returning true
        /// reports it handled. Because ReturnResult ignores repeats, pressing back after Ok or
        /// Cancel changes nothing.
        /// </summary>
        internal override bool? OnBackButtonPressed(object sender, EventArgs e)
        {
            if (IsConfirmacaoPage)
            {
                ReturnResult(false);

                return true;
            }

            return base.OnBackButtonPressed(sender, e);
        }

        public void NotifyTaskStarting() { }

        /// <summary>
        /// Runs for the record load. It raises changes for every value read directly from the row,
        /// including the id properties. The name and description properties are invalidated by name
        /// instead, so they are computed again from the newly loaded ids. isSuccess is not
        /// consulted.
        /// </summary>
        public void NotifyTaskCompleted(bool? isSuccess)
        {
            OnPropertyChanged(nameof(CODIGO));
            OnPropertyChanged(nameof(NOME));
            OnPropertyChanged(nameof(RSOCIAL));
            OnPropertyChanged(nameof(CNPJ));
            OnPropertyChanged(nameof(ENDERECO));
            OnPropertyChanged(nameof(CEP));
            OnPropertyChanged(nameof(CEP_FORMATADO));
            OnPropertyChanged(nameof(STATUS));
            OnPropertyChanged(nameof(STATUS_DESCRICAO));
            OnPropertyChanged(nameof(CIDADE));
            OnPropertyChanged(nameof(INSCEST));
            OnPropertyChanged(nameof(EMAIL));
            OnPropertyChanged(nameof(TELEFONE));
            OnPropertyChanged(nameof(FAX));
            OnPropertyChanged(nameof(ID_UF));
            OnPropertyChanged(nameof(NUMERO));
            OnPropertyChanged(nameof(COMPLEMENTO));
            OnPropertyChanged(nameof(BAIRRO));
            OnPropertyChanged(nameof(CNPJ_FORMATADO));
            OnPropertyChanged(nameof(ID_CATCLI));
            OnPropertyChanged(nameof(ID_RAMOATIVIDADE));
            OnPropertyChanged(nameof(ID_CLICONCEITO));
            OnPropertyChanged(nameof(ID_HOLDING));
            OnPropertyChanged(nameof(ID_TABPRECO));
            OnPropertyChanged(nameof(ID_PORTADOR));
            OnPropertyChanged(nameof(ID_COND_PGTO));
            OnPropertyChanged(nameof(ID_TRANSP));
            OnPropertyChanged(nameof(ID_DESCONTO));
            OnPropertyChanged(nameof(ZONA_DESCRICAO));
            OnPropertyChanged(nameof(OBS));

            Property.Invalidate(nameof(ID_UF_NOME));
            Property.Invalidate(nameof(ID_CATCLI_DESCRICAO));
            Property.Invalidate(nameof(ID_RAMOATIVIDADE_DESCRICAO));
            Property.Invalidate(nameof(ID_CLICONCEITO_DESCRICAO));
            Property.Invalidate(nameof(ID_HOLDING_DESCRICAO));
            Property.Invalidate(nameof(ID_TABPRECO_DESCRICAO));
            Property.Invalidate(nameof(ID_PORTADOR_DESCRICAO));
            Property.Invalidate(nameof(ID_COND_PGTO_DESCRICAO));
            Property.Invalidate(nameof(ID_TRANSP_NOME));
            Property.Invalidate(nameof(ID_DESCONTO_DESCRICAO));
            Property.Invalidate(nameof(InfoAdicionais));
            Property.Invalidate(nameof(Acompanhamentos));
        }

        #region Custom Methods

        /// <summary>
        /// Loads the customer's bills and derives the open and overdue totals and the available
        /// credit from them. Example: an open bill of 100 due yesterday, a partially paid bill of
        /// 50 due next week, and a settled bill of 30 give TotalVencido 100 and TotalAberto 150.
        /// With LIMCRED 1000 and a validation flag on, the available credit is 850; with every flag
        /// off it stays 1000.
        /// </summary>
        public ClienteTitulos Titulos
        {
            get
            {
                return Property.Get(async () =>
                {
                    var ret = new ClienteTitulos();

                    var database = Database.GetAsyncConnection(false);

                    // The status filter in the WHERE clause turns the LEFT JOIN on TITULOSTATUS
                    // into an inner match, so bills with no status row are left out. In the NOME
                    // column, if TPTIT is missing on the non-ledger branch, the bracketed type
                    // becomes NULL. The columns after NOME are the ones the titles page shows.
                    ret.Titulos = await database.QueryAsync<ClienteTitulo>(@"                             
                                        SELECT 
                                        TITULO.TITULO_ID as TITULO_ID,
                                        TITULO.VENCIMENTO as VENCIMENTO,
                                        TITULO.SERIE as SERIE,
                                        TITULO.NUMERO as NUMERO,
                                        TITULO.PARCELA as PARCELA,
                                        TITULO.VALOR as VALOR,
                                        TITULOSTATUS.ID_TITULOSTATUS as ID_TITULOSTATUS,
                                        CASE WHEN TITULOSTATUS.LEDGER = -1 THEN COALESCE(TPTIT.NOME, TITULO.TIPO) ELSE '[' || TPTIT.NOME || ']' || COALESCE('' || TITULO.DESCRICAO, '') END as NOME,
                                        TITULO.SALDO as SALDO, TITULO.ORDEM as ORDEM, TITULO.DT_QUIT as DT_QUIT, TITULO.OBS as OBS,
                                        TITULOSTATUS.DESCRICAO as TITULOSTATUS
                                        FROM TITULO    
                                        LEFT JOIN TITULOSTATUS ON TITULO.ID_TITULOSTATUS = TITULOSTATUS.ID_TITULOSTATUS
                                        LEFT JOIN TPTIT ON TITULO.ID_TPTIT = TPTIT.ID_TPTIT
                                        WHERE TITULO.ID_CLIENTE = ? AND TITULOSTATUS.EXIBIR_MOVIMENTO = 1
                                        ORDER BY TITULO.VENCIMENTO ASC
                                        ", CLIENTE_ID);

                    // Reads the stored credit limit for this customer as a decimal separately from
                    // the bill query.
                    var limiteCredito = await database.ExecuteScalarAsync<decimal>($@"SELECT LIMCRED FROM CLIENTE WHERE CLIENTE_ID = ? ", CLIENTE_ID);

                    // Credit use is on when any of the four terminal validation flags is set; each
                    // flag defaults to false when absent.
                    ret.UsaLimiteCredito =
                         TerminalParams.Instance.getBoolean(TerminalParams.VALIDA_CLI_TITULO_VENC, false)
                      || TerminalParams.Instance.getBoolean(TerminalParams.VALIDA_CLI_TITULO_VENC_MODULO, false)
                      || TerminalParams.Instance.getBoolean(TerminalParams.VALIDA_CLI_LIMITE_CREDITO, false)
                      || TerminalParams.Instance.getBoolean(TerminalParams.VALIDA_CLI_LIMITE_CREDITO_MODULO, false);

                    foreach (var titulo in ret.Titulos)
                    {
                        // Only bills whose status is open, partially paid or awaiting clearing
                        // count toward the totals; all other statuses are listed but not summed.
                        if (
                            titulo.ID_TITULOSTATUS == TituloStatus.Aberto ||
                            titulo.ID_TITULOSTATUS == TituloStatus.QuitadoParcialmente ||
                            titulo.ID_TITULOSTATUS == TituloStatus.AguardandoCompensacao)
                        {
                            // The full VALOR is summed, not SALDO, and non-positive amounts are
                            // skipped.
                            if (titulo.VALOR > 0)
                            {
                                // The comparison is strict, so a bill due today counts as open but
                                // not overdue.
                                if (titulo.VENCIMENTO < DateTime.Today)
                                {
                                    ret.TotalVencido += titulo.VALOR;
                                }

                                ret.TotalAberto += titulo.VALOR;
                            }
                        }
                    }

                    // Red is assigned only when something is overdue; otherwise the colour keeps
                    // whatever ClienteTitulos sets by default.
                    if (ret.TotalVencido > 0)
                    {
                        ret.TotalVencidoCor = Color.Red;
                    }

                    // With credit use on, open bills reduce the limit and the result can go
                    // negative; with it off, the raw limit is shown.
                    if (ret.UsaLimiteCredito)
                    {
                        ret.LimiteDeCreditoDisponivel = limiteCredito - ret.TotalAberto;
                    }
                    else
                    {
                        ret.LimiteDeCreditoDisponivel = limiteCredito;
                    }

                    return ret;
                }, (ITaskListener)null, nameof(Titulos));
            }

        }

        /// <summary>
        /// This customer's follow-up entries, newest DATA first; NotifyTaskCompleted invalidates it
        /// together with the lookups.
        /// </summary>
        public List<ACOMP> Acompanhamentos
        {
            get
            {
                return Property.Get(async () =>
                {
                    return await Database.GetAsyncConnection().Table<ACOMP>().Where(w => w.ID_CLIENTE == this.CLIENTE_ID).OrderByDescending(o => o.DATA).ToListAsync();
                }, (ITaskListener)null, nameof(Acompanhamentos));
            }
        }

        #endregion Custom Methods

        /// <summary>
        /// The flag is set before the first await, so a second tap or back press during the pop
        /// returns at once. SetResult runs only after the modal is popped, so code awaiting
        /// Result() resumes once the page is gone. If PopModalAsync throws, SetResult is not
        /// reached and the task does not complete.
        /// </summary>
        private async void ReturnResult(bool ret)
        {
            if (resultReturned)
                return;

            resultReturned = true;

            await Navigation.PopModalAsync();

            taskCompletionSource.SetResult(ret);
        }

        /// <summary>
        /// Returns the same task on every call, so any number of callers can await the one answer
        /// from Ok, Cancel or the back button.
        /// </summary>
        public Task<bool> Result()
        {
            return taskCompletionSource.Task;
        }
    }
}
