/*
 * Modal page that edits a copy of the current delivery options (urgency, date, time and delivery
 * address) and writes them back to S.Instance.OpcoesDeEntrega only when confirmed. The constructor
 * reads terminal settings, picking one set when S.Instance.Orcamento is true and another when it
 * is false. It combines them with the client's zones, removes the cells of disabled features and
 * builds the list of blocked dates for the date picker. While the page is open, the urgent-switch
 * and address-picker handlers keep dependent cells in step. OK validates and saves, and Cancel
 * discards; either one then closes the modal and completes the task returned by Result.
 */
#region Using Directives

using System;
using System.Threading.Tasks;
using System.Collections.Generic;
using System.Linq;
using SQLite;
using Nextdata.Extensions;
using Xamarin.Forms;
using commerce.Controls;
using commerce.Infrastructure;
using commerce.DB;
using commerce.Models.Pedidos;
using commerce.Resources;
using commerce.Terminal;
using A;

#endregion

namespace commerce.Pages.Pedidos
{
    public partial class PedidoOptEntregaPage : BasePage
    {
        /// <summary>
        /// Feature flags filled by the constructor; for each flag that is false, the constructor
        /// removes the matching cell or section, and the handlers and OK_OnClick skip it.
        /// </summary>
        protected bool mbOptEntrega_Data;
        protected bool mbOptEntrega_Hora;
        protected bool mbOptEntrega_EnderecoEntrega;
        protected bool mbOptEntrega_EditarEnderecoEntrega;
        protected bool mbOptEntrega_BloqueiaFeriado;

        /// <summary>
        /// Starts from the setting and is then ANDed with every zone's PEDURGENTE, so urgency is
        /// offered only when all of the client's zones allow it.
        /// </summary>
        protected bool mbOptEntrega_PedUrgente;
        /// <summary>
        /// Cap compared in OK_OnClick against the count of urgent orders; reaching it rejects
        /// another urgent order.
        /// </summary>
        protected int muiOptEntrega_MaxUrgente;
        /// <summary>
        /// Scheduling horizon in days from today; zero or less turns off both the extra blocked
        /// dates and the upper-bound check.
        /// </summary>
        protected int muiOptEntrega_MaxDiasProgramacao;

        /// <summary>
        /// Completed by OK_OnClick with true or by CANCELAR_OnClick with false; callers await it
        /// through Result.
        /// </summary>
        TaskCompletionSource<bool> tcs;
        /// <summary>
        /// The page edits the object returned by Clone and assigns it back only in OK_OnClick, so
        /// cancelling leaves S.Instance.OpcoesDeEntrega as it was.
        /// </summary>
        PedidoOpcoesDeEntrega optEntrega;

        /// <summary>
        /// Largest MINDIASENT across the client's zones, or 0 when there are no zones; for example,
        /// zones with 2 and 5 give 5.
        /// </summary>
        protected int MinimoDiasEntrega;
        /// <summary>
        /// Stays null unless the date feature is enabled, which is why OK_OnClick checks for null
        /// before Contains.
        /// </summary>
        protected List<DateTime> DatasBloqueadas = null;

        public PedidoOptEntregaPage()
        {
            // Created before anything else, so Result returns a usable task as soon as the page
            // exists.
            tcs = new TaskCompletionSource<bool>();

            InitializeComponent();

            optEntrega = S.Instance.OpcoesDeEntrega.Clone();
            var settings = TerminalParams.Instance;
            if (!S.Instance.Orcamento)
            {
                mbOptEntrega_Data = settings.getBoolean(TerminalParams.OptEntrega_Data, false);
                mbOptEntrega_Hora = settings.getBoolean(TerminalParams.OptEntrega_Hora, false);
                mbOptEntrega_EnderecoEntrega = settings.getBoolean(TerminalParams.OptEntrega_EnderecoEntrega, false);
                mbOptEntrega_EditarEnderecoEntrega = settings.getBoolean(TerminalParams.OptEntrega_EditarEnderecoEntrega, false);
                mbOptEntrega_BloqueiaFeriado = settings.getBoolean(TerminalParams.OptEntrega_DataBloqFeriado, false);
                mbOptEntrega_PedUrgente = settings.getBoolean(TerminalParams.OptEntrega_PedUrgente, false);
                muiOptEntrega_MaxUrgente = settings.getInt(TerminalParams.OptEntrega_MaxPedUrgDia);
                muiOptEntrega_MaxDiasProgramacao = settings.getInt(TerminalParams.OptEntrega_MaxDiasProgramacao);
            }
            else
            {
                mbOptEntrega_Data = settings.getBoolean(TerminalParams.OptEntregaOrc_Data, false);
                mbOptEntrega_Hora = settings.getBoolean(TerminalParams.OptEntregaOrc_Hora, false);
                mbOptEntrega_EnderecoEntrega = settings.getBoolean(TerminalParams.OptEntregaOrc_EnderecoEntrega, false);
                mbOptEntrega_EditarEnderecoEntrega = settings.getBoolean(TerminalParams.OptEntregaOrc_EditarEnderecoEntrega, false);
                mbOptEntrega_BloqueiaFeriado = settings.getBoolean(TerminalParams.OptEntregaOrc_DataBloqFeriado, false);
                mbOptEntrega_PedUrgente = settings.getBoolean(TerminalParams.OptEntregaOrc_PedUrgente, false);
                muiOptEntrega_MaxUrgente = settings.getInt(TerminalParams.OptEntregaOrc_MaxPedUrgDia);
                muiOptEntrega_MaxDiasProgramacao = settings.getInt(TerminalParams.OptEntregaOrc_MaxDiasProgramacao);
            }

            // Definicao de regras para data entrega e habilitacao de funcoes
            MinimoDiasEntrega = 0;
            // One pass computes both zone rules: any zone without PEDURGENTE turns urgency off,
            // and the largest MINDIASENT wins.
            foreach (ZONA zona in S.Instance.ClienteZonas)
            {
                mbOptEntrega_PedUrgente = mbOptEntrega_PedUrgente && zona.PEDURGENTE;
                if (MinimoDiasEntrega < zona.MINDIASENT)
                {
                    MinimoDiasEntrega = zona.MINDIASENT;
                }
            }

            if (mbOptEntrega_PedUrgente)
            {
                PEDURGENTESwitchCell.On = optEntrega.Urgente;

                // When the saved options are already urgent, the date picker starts disabled,
                // matching what the toggle handler does.
                DATAPickerCell.IsEnabled = !optEntrega.Urgente;
                DATAPickerCell.IsEnabled = !optEntrega.Urgente;
            }
            else
            {
                // remover PEDURGENTE de DATASection
                DATASection.Remove(PEDURGENTESwitchCell);
                // Nulling the removed cell lets later code tell that the feature is off.
                PEDURGENTESwitchCell = null;
            }

            // lista os dias bloqueados
            if (mbOptEntrega_Data)
            {
                DatasBloqueadas = new List<DateTime>();

                // verifica se bloqueia feriado (independente de ZONA)
                if (mbOptEntrega_BloqueiaFeriado)
                {
                    // The query runs under the connection lock; ToList runs it first, and the time
                    // part is then dropped in memory so the entries compare equal to picker dates.
                    var vazio = Textos.Vazio();
                    var db = Util.Database.GetConnection(false);
                    using (db.Lock())
                        DatasBloqueadas.AddRange(
                            (from f in db.Table<FERIADO>()
                                 where f.DATA >= DateTime.Today
                                    && ((f.CIDADE == vazio)
                                     || (f.CIDADE == null)
                                     || (f.CIDADE == S.Instance.Cliente.CIDADE))
                                 select f).ToList().Select(f => f.DATA.Date));
                }

                // Blocks the 30 days just past the horizon; with a horizon of 10, days today+11
                // through today+40 are blocked. Later dates are caught by the check in OK_OnClick.
                if (muiOptEntrega_MaxDiasProgramacao > 0)
                {
                    for (int i = 1; i < 31; i++)
                    {
                        DatasBloqueadas.Add(DateTime.Today.AddDays(muiOptEntrega_MaxDiasProgramacao + i));
                    }
                }

                if (S.Instance.ClienteZonas.Count > 0)
                {
                    // Every day from today up to, but not including, the date returned for
                    // MinimoDiasEntrega is blocked; with a minimum of 0 the loop may add nothing.
                    DateTime dateAux = Util.Util.AdicionaDiasUteis(MinimoDiasEntrega, DateTime.Today, S.Instance.Cliente.CIDADE, mbOptEntrega_BloqueiaFeriado);
                    for (int i = 0; DateTime.Today.AddDays(i) < dateAux; i++)
                    {
                        DatasBloqueadas.Add(DateTime.Today.AddDays(i));
                    }

                    foreach (ZONA zona in S.Instance.ClienteZonas)
                    {
                        // adiciona dias bloqueados desde hoje ate 1 ano
                        for (int i = 0; i < 365; i++)
                        {
                            Int32 dia = 1;
                            // DIASENT is a weekday bitmask with bit n for DayOfWeek n, where
                            // Sunday is 0, and the shift binds before the AND. For example, 62
                            // allows Monday to Friday, and Saturday gives 1<<6 = 64, 64 & 62 = 0,
                            // so that day is blocked. Because every zone is checked, a day is
                            // blocked if any zone excludes it; duplicate entries do not affect
                            // Contains.
                            if ((dia << (int)DateTime.Today.AddDays(i).DayOfWeek & zona.DIASENT) == 0)
                            {
                                DatasBloqueadas.Add(DateTime.Today.AddDays(i));
                            }
                        }
                    }
                }

                DATAPickerCell.Date = optEntrega.Data;
                DATAPickerCell.BlockedDates = DatasBloqueadas;
            }
            else
            {
                // remover DATAPickerCell de DATASection
                DATASection.Remove(DATAPickerCell);
                DATAPickerCell = null;
            }

            if (mbOptEntrega_Hora)
            {
                // The same cell type serves as a time picker once this is set.
                HORAPickerCell.PickerType = DateTimePickerCell.DateTimePickerCellType.Time;
                HORAPickerCell.Time = optEntrega.Hora;
            }
            else
            {
                // remover HORAPickerCell DATASection
                DATASection.Remove(HORAPickerCell);
                HORAPickerCell = null;
            }

            if (mbOptEntrega_EnderecoEntrega)
            {
                var db = Util.Database.GetConnection(false);
                using (db.Lock())
                {
                    // Only this client's alternate addresses are loaded, sorted by name, as the
                    // picker's choices.
                    ENDEALTPickerCell.ItemsSource = db.Table<ENDEALT>().Where(e => e.ID_CLIENTE == S.Instance.Cliente.CLIENTE_ID).OrderBy(e => e.NOME).ToList();
                }

                ENDEALTPickerCell.OnChanged += ENDEALTPickerCell_OnChanged;

                // The individual fields are editable only with the edit flag on, but choosing an
                // alternate address still fills them through ENDEALTPickerCell_OnChanged.
                ENDERECOEntryCell.IsEnabled = mbOptEntrega_EditarEnderecoEntrega;
                BAIRROEntryCell.IsEnabled = mbOptEntrega_EditarEnderecoEntrega;
                CIDADEEntryCell.IsEnabled = mbOptEntrega_EditarEnderecoEntrega;
                UFPickerCell.IsEnabled = mbOptEntrega_EditarEnderecoEntrega;
                CEPEntryCell.IsEnabled = mbOptEntrega_EditarEnderecoEntrega;
                TELEFONEEntryCell.IsEnabled = mbOptEntrega_EditarEnderecoEntrega;
                FAXEntryCell.IsEnabled = mbOptEntrega_EditarEnderecoEntrega;
                EMAILEntryCell.IsEnabled = mbOptEntrega_EditarEnderecoEntrega;

                ENDEALTPickerCell.SelectedValue = optEntrega.EnderecoAlternativo;
                UFPickerCell.SelectedValue = optEntrega.UF;
                ENDERECOEntryCell.Text = optEntrega.Endereco;
                BAIRROEntryCell.Text = optEntrega.Bairro;
                CIDADEEntryCell.Text = optEntrega.Cidade;
                CEPEntryCell.Text = optEntrega.CEP;
                TELEFONEEntryCell.Text = optEntrega.Telefone;
                FAXEntryCell.Text = optEntrega.FAX;
                EMAILEntryCell.Text = optEntrega.EMail;
            }
            else
            {
                // remover ENDERECOSection
                ENDERECOTableView.Root.Remove(ENDERECOSection);
            }
        }

        /// <summary>
        /// Copies the chosen alternate address into every field, or clears all of them when the new
        /// value is not an ENDEALT, such as null.
        /// </summary>
        void ENDEALTPickerCell_OnChanged(object sender, EventArgs<Object> e)
        {
            var endeAlt = e.Value as ENDEALT;
            if (endeAlt != null)
            {
                ENDEALTPickerCell.SelectedValue = endeAlt;
                var db = Util.Database.GetConnection(false);
                using (db.Lock())
                {
                    // The state is looked up by ID_UF; sqlite-net's Find returns null when no row
                    // matches, which leaves the UF picker empty.
                    UFPickerCell.SelectedValue = db.Find<UF>(endeAlt.ID_UF);
                }
                ENDERECOEntryCell.Text = endeAlt.ENDERECO;
                BAIRROEntryCell.Text = endeAlt.BAIRRO;
                CIDADEEntryCell.Text = endeAlt.CIDADE;
                CEPEntryCell.Text = endeAlt.CEP;
                TELEFONEEntryCell.Text = endeAlt.TELEFONE;
                FAXEntryCell.Text = endeAlt.FAX;
                EMAILEntryCell.Text = endeAlt.EMAIL;
            }
            else
            {
                ENDEALTPickerCell.SelectedValue = null;
                UFPickerCell.SelectedValue = null;
                ENDERECOEntryCell.Text = Textos.Vazio();
                BAIRROEntryCell.Text = Textos.Vazio();
                CIDADEEntryCell.Text = Textos.Vazio();
                CEPEntryCell.Text = Textos.Vazio();
                TELEFONEEntryCell.Text = Textos.Vazio();
                FAXEntryCell.Text = Textos.Vazio();
                EMAILEntryCell.Text = Textos.Vazio();
            }
        }

        /// <summary>
        /// Urgent orders take a fixed date, so turning the switch on disables date and time editing
        /// and shows the date that OK_OnClick will store. The null checks cover cells the
        /// constructor removed.
        /// </summary>
        void PEDURGENTESwitchCell_OnChanged(object sender, ToggledEventArgs e)
        {
            if (HORAPickerCell != null)
            {
                HORAPickerCell.IsEnabled = !e.Value;
                HORAPickerCell.IsEnabled = !e.Value;
            }

            if (DATAPickerCell != null)
            {
                DATAPickerCell.IsEnabled = !e.Value;
                DATAPickerCell.IsEnabled = !e.Value;

                if (e.Value)
                {
                    DATAPickerCell.Date = Util.Util.AdicionaDiasUteis(1, DateTime.Today, S.Instance.Cliente.CIDADE, mbOptEntrega_BloqueiaFeriado);
                }
            }
        }

        public void OK_OnClick(object sender, EventArgs e)
        {
            // Every rejection path below calls ReleaseTapLock before returning, so the user can
            // correct the input and tap again.
            if (!AcquireTapLock())
                return;

            // definicao pedido urgente
            if (mbOptEntrega_PedUrgente)
            {
                optEntrega.Urgente = PEDURGENTESwitchCell.On;
            }

            // definicao de data
            if (mbOptEntrega_PedUrgente && PEDURGENTESwitchCell.On)
            {
                // The total is the stored PedUrgEmitidosHoje value plus the local PEDIDO rows
                // marked URGENTE. For example, with a stored count of 1, two urgent rows and a
                // maximum of 3, the total is 3 >= 3, so the order is rejected.
                int contPedidosteUrgHoje = TerminalParams.Instance.getInt(TerminalParams.PedUrgEmitidosHoje);

                var db = Util.Database.GetConnection(false);
                using (db.Lock())
                {
                    contPedidosteUrgHoje += db.Table<PEDIDO>().Where(p => p.URGENTE == 1).Count();
                }

                if (contPedidosteUrgHoje >= muiOptEntrega_MaxUrgente)
                {
                    DisplayAlert(AppResources.Atencao, AppResources.NumMaxPedUrgDia, AppResources.Ok);
                    ReleaseTapLock();
                    return;
                }

                // For urgent orders the picker value is ignored and the date is always recomputed
                // here.
                optEntrega.Data = Util.Util.AdicionaDiasUteis(1, DateTime.Today, S.Instance.Cliente.CIDADE, mbOptEntrega_BloqueiaFeriado);
            }
            else
            {
                if (mbOptEntrega_Data)
                {
                    // Checks run in order: blocked list, zone minimum, past date, then horizon;
                    // the first failure shows its own message and stops.
                    if (DatasBloqueadas != null && DatasBloqueadas.Contains(DATAPickerCell.Date))
                    {
                        DisplayAlert(AppResources.Atencao, AppResources.DataSelInv, AppResources.Ok);
                        ReleaseTapLock();
                        return;
                    }

                    // Repeats the zone minimum as an explicit rule with its own message,
                    // independent of whether the blocked list already covers those days.
                    if (MinimoDiasEntrega != 0 && DATAPickerCell.Date < Util.Util.AdicionaDiasUteis(MinimoDiasEntrega, DateTime.Today, S.Instance.Cliente.CIDADE, mbOptEntrega_BloqueiaFeriado))
                    {
                        DisplayAlert(AppResources.Atencao, AppResources.PedDataEntInfMinZona, AppResources.Ok);
                        ReleaseTapLock();
                        return;
                    }

                    if (DATAPickerCell.Date < DateTime.Today)
                    {
                        DisplayAlert(AppResources.Atencao, AppResources.DataEntMaiorHoje, AppResources.Ok);
                        ReleaseTapLock();
                        return;
                    }

                    if (muiOptEntrega_MaxDiasProgramacao > 0)
                    {
                        // With a horizon of 10, today+11 is rejected here; this also catches dates
                        // past the 30 blocked days added by the constructor.
                        if (DATAPickerCell.Date > DateTime.Today.AddDays(muiOptEntrega_MaxDiasProgramacao))
                        {
                            DisplayAlert(AppResources.Atencao, AppResources.DataSelInv, AppResources.Ok);
                            ReleaseTapLock();
                            return;
                        }
                    }

                    optEntrega.Data = DATAPickerCell.Date;
                }
            }

            if (mbOptEntrega_Hora)
            {
                optEntrega.Hora = HORAPickerCell.Time;
            }

            // definicao do endereco alternativo 
            if (mbOptEntrega_EnderecoEntrega)
            {
                // The address is copied from the cells even when they were read-only, so it
                // reflects any alternate address that was picked.
                optEntrega.EnderecoAlternativo = (ENDEALTPickerCell.SelectedValue as ENDEALT);
                optEntrega.Endereco = ENDERECOEntryCell.Text;
                optEntrega.Cidade = CIDADEEntryCell.Text;
                optEntrega.UF = (UFPickerCell.SelectedValue as UF);
                optEntrega.Bairro = BAIRROEntryCell.Text;
                optEntrega.CEP = CEPEntryCell.Text;
                optEntrega.Telefone = TELEFONEEntryCell.Text;
                optEntrega.EMail = EMAILEntryCell.Text;
                optEntrega.FAX = FAXEntryCell.Text;
            }

            // The edited copy replaces the shared options only after every check has passed.
            S.Instance.OpcoesDeEntrega = optEntrega;

            // The pop is not awaited, so the result is delivered while the page is still closing.
            Navigation.PopModalAsync();
            tcs.SetResult(true);
        }

        public Task<bool> Result()
        {
            return tcs.Task;
        }

        /// <summary>
        /// Discards the edited copy; S.Instance.OpcoesDeEntrega keeps its previous value.
        /// </summary>
        public void CANCELAR_OnClick(object sender, EventArgs e)
        {
            if (!AcquireTapLock())
                return;

            Navigation.PopModalAsync();
            tcs.SetResult(false);
        }
    }
}
