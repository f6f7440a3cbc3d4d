/*
 * Runs the checks a terminal makes before work may go on: each returns true to allow and false to
 * block, reading switches and limits from TerminalParams, stored times from ControlInfo, rows from
 * the local async database and device facts from the IoC resolver. Most checks allow when their
 * enabling parameter is off or a value fails to parse, so unset configuration does not block. The
 * checks share no state beyond the static version fields, and no call order is needed among them.
 * ConsultaCep fetches an address over HTTP and hands it out through a task that RunAsync
 * completes, with null on failure.
 */
using System; 
using System.Linq;
using System.Reflection;
using System.Threading.Tasks;
using commerce.Util;
using Xamarin.Forms;
using commerce.Terminal;

namespace A
{
    internal static class Validacoes
    {
        /// <summary>
        /// Blocks when the switch under aka.bje.Qh() is on and today has a FERIADO row with no city
        /// or with the city aka.bje.G(). A database error also blocks, unlike most checks here.
        /// </summary>
        internal static async Task<bool> VerificaFeriado()
        {
            if (!TerminalParams.Instance.getBoolean(aka.bje.Qh(), false))
            {
                return true;
            }

            var db = commerce.Util.Database.GetAsyncConnection(false);
            try
            {
                // DateTime equality compares ticks, so only rows whose DATA holds today at
                // midnight match.
                var feriados = await db.Table<commerce.DB.FERIADO>().Where(a => a.DATA == DateTime.Today &&
                                                                            (a.CIDADE == null || a.CIDADE == aka.bje.G())).CountAsync();
                if (feriados > 0)
                {
                    return false;
                }
            }
            catch ( Exception ex)
            {
                Log.AppendError(ex, aka.bje.QI(), aka.bje.Qi(), 33);
                return false;
            }
            return true;
        }

        /// <summary>
        /// Takes the lunch window from the ZONA row with the lowest ZONA_ID. With no row or a read
        /// error, both bounds stay zero and the window counts as absent.
        /// </summary>
        internal static async Task<bool> VerificaHorarioAlmoco(int tolerancia)
        {
            var horarioAlmoco = TimeSpan.FromSeconds(0);
            var horarioFimAlmoco = TimeSpan.FromSeconds(0);
            var db = commerce.Util.Database.GetAsyncConnection(false);
            try
            {
                var zona = await db.Table<commerce.DB.ZONA>().OrderBy(a => a.ZONA_ID).FirstOrDefaultAsync();
                if (zona != null)
                {
                    horarioAlmoco = zona.HORA_ALMOCO_INI.TimeOfDay;
                    horarioFimAlmoco = zona.HORA_ALMOCO_FIM.TimeOfDay;
                }
            }
            catch (Exception ex)
            {
                Log.AppendError(ex, aka.bje.Qj(), aka.bje.Qi(), 57);
            }
            // The tolerance delays only the start. For a 12:00–13:00 window with tolerancia 10,
            // the check blocks from 12:10 through 13:00 inclusive. A window whose end precedes its
            // start can never block.
            if ( horarioAlmoco != horarioFimAlmoco &&
                    DateTime.Now.TimeOfDay >= horarioAlmoco.Add(TimeSpan.FromMinutes(tolerancia)) &&
                    DateTime.Now.TimeOfDay <= horarioFimAlmoco)
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// Applies two independent rules to the last sync time stored under aka.bje.bx(), each with
        /// its own switch. With both switches off, or no sync recorded (MinValue), the check
        /// allows.
        /// </summary>
        internal static bool VerificaPeriodoSincronizacao()
        {
            if (!TerminalParams.Instance.getBoolean(aka.bje.CV(), false) &&
                !TerminalParams.Instance.getBoolean(aka.bje.Cv(), false))
            {
                return true;
            }
            var ultimaSincronizacao = ControlInfo.GetDatetime(aka.bje.bx());
            if ( ultimaSincronizacao != DateTime.MinValue)
            {
                if (TerminalParams.Instance.getBoolean(aka.bje.CV(), false))
                {
                    // Subtracts CW hours from the last sync, so this rule blocks only when the
                    // clock reads earlier than that point. For example, with a sync at 10:00 and
                    // CW 2, it blocks before 08:00.
                    var day = ultimaSincronizacao.AddHours(-TerminalParams.Instance.getInt(aka.bje.CW()));
                    if (DateTime.Now < day)
                    {
                        return false;
                    }
                }

                if (TerminalParams.Instance.getBoolean(aka.bje.Cv(), false))
                {
                    // Blocks once Cw days have passed since the last sync. With a sync on Monday
                    // at 10:00 and Cw 3, it blocks after Thursday at 10:00.
                    var day = ultimaSincronizacao.AddDays(TerminalParams.Instance.getInt(aka.bje.Cw()));
                    if (DateTime.Now > day)
                    {
                        return false;
                    }
                }
            }
            return true;
        }

        /// <summary>
        /// The weekday rule applies only when getLong(Cs) is positive. The boolean array is then
        /// indexed by DayOfWeek, which runs from Sunday = 0 to Saturday = 6.
        /// </summary>
        internal static bool VerificaHorarioPermitido(int tolerancia)
        {
            if (TerminalParams.Instance.getLong(aka.bje.Cs()) > 0)
            {
                if (!TerminalParams.Instance.getBooleanArray(aka.bje.Cs())[(int) DateTime.Today.DayOfWeek])
                {
                    return false;
                }
            }
            
            // A failed TryParse leaves TimeSpan.Zero, so when both times are missing or invalid,
            // inicio equals fim and the time rule is skipped.
            TimeSpan.TryParse(TerminalParams.Instance.getString(aka.bje.CX()), out var inicio);
            TimeSpan.TryParse(TerminalParams.Instance.getString(aka.bje.Cx()), out var fim);

            // The tolerance extends only the end. For 08:00–18:00 with tolerancia 15, the check
            // allows from 08:00 to 18:15. A range whose start is not before its end is never
            // checked.
            if (inicio < fim)
            {
                if ( DateTime.Now.TimeOfDay < inicio ||
                     DateTime.Now.TimeOfDay > fim.Add(TimeSpan.FromMinutes(tolerancia)))
                {
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// When switch CY is on and a sync is recorded, allows only once the clock reaches the time
        /// stored under Cy.
        /// </summary>
        internal static bool VerificaProximaSincronizacao()
        {
            if (!TerminalParams.Instance.getBoolean(aka.bje.CY(), false))
            {
                return true;
            }

            var ultimaSincronizacao = ControlInfo.GetDatetime(aka.bje.bx());
            if (ultimaSincronizacao == DateTime.MinValue)
            {
                return true;
            }

            return DateTime.Now >= ControlInfo.GetDatetime(aka.bje.Cy());
        }

        /// <summary>
        /// Compares this assembly's version with the version text in parameter CZ. Text that does
        /// not parse allows.
        /// </summary>
        internal static bool VerificaVersaoMinima()
        {
            if (Version.TryParse(TerminalParams.Instance.getString(aka.bje.CZ()), out var versao))
            {
                var currentVersion = new System.Reflection.AssemblyName(typeof(Validacoes).GetTypeInfo().Assembly.FullName).Version;
                return currentVersion >= versao;
            }
            return true;
        }

        /// <summary>
        /// Built once from the aka.bje.cE() text when the class is initialised. new Version throws
        /// if that text does not parse.
        /// </summary>
        internal static Version VersaoObrigatoria = new Version(aka.bje.cE());

        // The minimum version the company asks for, set when the main menu reads it (VersaoServidor).
        internal static Version VersaoMinima;

        /// <summary>
        /// Picks the required firmware version parameter by RuntimePlatform, one key per matching
        /// platform. Other platforms, or values that do not parse, allow.
        /// </summary>
        internal static bool VerificaVersaoFirmware()
        {
            Version versao, firmware;
            string deviceOS = Device.RuntimePlatform;
            if (deviceOS == aka.bje.Cz())
            {
                if (Version.TryParse(TerminalParams.Instance.getString(aka.bje.ca()), out versao))
                {
                    versao = new Version(TerminalParams.Instance.getString(aka.bje.ca()));
                }
                else
                {
                    return true;
                }
            }
            else if (deviceOS == aka.bje.cA())
            {
                if (Version.TryParse(TerminalParams.Instance.getString(aka.bje.cB()), out versao))
                {
                    versao = new Version(TerminalParams.Instance.getString(aka.bje.cB()));
                }
                else
                {
                    return true;
                }
            }
            else
            {
                return true;
            }

            var firmwareVersion = commerce.Infrastructure.IoC.Resolver.Resolve<commerce.Services.Platform.Device.IDevice>().FirmwareVersion;
            while (firmwareVersion.Count(f => f == '.') < 3)
            {
                firmwareVersion += aka.bje.cb();
            }
            if (!Version.TryParse(firmwareVersion, out firmware))
            {
                return true;
            }

            return firmware >= versao;
        }

        /// <summary>
        /// When switch cC is on, the assembly version must be at least VersaoObrigatoria.
        /// </summary>
        internal static bool VerificaVersaoObrigatoria()
        {
            if(TerminalParams.Instance.getBoolean(aka.bje.cC(), false))
            {
                var currentVersion = new System.Reflection.AssemblyName(
                    typeof(Validacoes).GetTypeInfo().Assembly.FullName
                ).Version;

                return currentVersion >= VersaoObrigatoria;
            }
            return true;
        }

        /// <summary>
        /// Allows only when AvailableSpace exceeds 100 * 1024 * 1024 = 104,857,600.
        /// </summary>
        internal static bool VerificaEspacoLivre() => commerce.Infrastructure.IoC.Resolver.Resolve<commerce.Services.Platform.Device.IStorageInfo>().AvailableSpace > 100 * 1024 * 1024;

        /// <summary>
        /// Splits parameter cc with the pattern aka.bje.cD(), reading hours from piece 1 and
        /// minutes from piece 3. A missing parameter or a piece that fails to parse allows.
        /// </summary>
        internal static bool VerificaFusoHorario(bool MostraMensagens)
        {
            commerce.Services.Platform.Device.IDevice device = commerce.Infrastructure.IoC.Resolver.Resolve<commerce.Services.Platform.Device.IDevice>();
            var timeZoneOffset = device.TimeZoneOffset;
            string _ntpServer1 = TerminalParams.Instance.getString(aka.bje.cc());
            if (!string.IsNullOrEmpty(_ntpServer1))
            {
                var ntpOffsetPortuguese = System.Text.RegularExpressions.Regex.Split(_ntpServer1, aka.bje.cD());
                double ntpOffset = 0;
                if (!double.TryParse(ntpOffsetPortuguese[1], out double ntpOffsetHora))
                {
                    return true;
                }
                if (!double.TryParse(ntpOffsetPortuguese[3], out double ntpOffsetMinutos))
                {
                    return true;
                }
                // If the hour piece contains aka.bje.cd(), the minutes are subtracted. Hour -3
                // with the marker and 30 minutes gives -180 - 30 = -210. Hour 5 without the marker
                // and 30 minutes gives 330.
                if (ntpOffsetPortuguese[1].Contains(aka.bje.cd()))
                {
                    ntpOffset = ntpOffsetHora * 60 - ntpOffsetMinutos;
                }
                else
                {
                    ntpOffset = ntpOffsetHora * 60 + ntpOffsetMinutos;
                }
                // TimeZoneOffset is scaled by 60 and must equal the minute figure exactly.
                return device.TimeZoneOffset * 60 == ntpOffset;
            }
            return true;
        }

        /// <summary>
        /// Asks Permissoes for GPS permission only when any of the three switches is on, passing
        /// MostraMensagens through.
        /// </summary>
        internal static async Task<bool> VerificaReceptores(bool MostraMensagens)
        {
            if (TerminalParams.Instance.getBoolean(aka.bje.JC(), false) ||
                TerminalParams.Instance.getBoolean(aka.bje.Jc(), false)  ||
                TerminalParams.Instance.getBoolean(aka.bje.JD(), false)  
            ){
                return await new commerce.Views.Permissoes().VerificaPermissaoGps(MostraMensagens);
            }
            return true;
        } 

        /// <summary>
        /// Checks camera permission unconditionally through a new Permissoes instance.
        /// </summary>
        internal static async Task<bool> ValidaReceptor( bool MostraMensagens)
        {
            return await new commerce.Views.Permissoes().VerificaPermissaoCamera(MostraMensagens);
        }

        /// <summary>
        /// Checks gallery permission unconditionally through a new Permissoes instance.
        /// </summary>
        internal static async Task<bool> ValidaReceptorSecundario( bool MostraMensagens)
        {
            return await new commerce.Views.Permissoes().VerificaPermissaoGaleria(MostraMensagens);
        }
    }

    /// <summary>
    /// Works as a one-shot lookup: callers await Result() while RunAsync completes the shared
    /// TaskCompletionSource. A second RunAsync on the same instance throws
    /// InvalidOperationException, because the source can be completed only once.
    /// </summary>
    internal class ConsultaCep
    {
        /// <summary>
        /// May be awaited before or after RunAsync starts, since the task exists from construction.
        /// </summary>
        public Task<commerce.Util.WebServices.Models.Endereco> Result()
        {
            return resultado.Task;
        }

        private TaskCompletionSource<commerce.Util.WebServices.Models.Endereco> resultado = new TaskCompletionSource<commerce.Util.WebServices.Models.Endereco>();

        public async Task RunAsync( string cep )
        {
            try
            {
                using (var client = new System.Net.Http.HttpClient())
                {
                    client.BaseAddress = new Uri(aka.bje.QK());
                    client.DefaultRequestHeaders.Accept.Clear();
                    client.DefaultRequestHeaders.Accept.Add(new System.Net.Http.Headers.MediaTypeWithQualityHeaderValue(aka.bje.Jg()));
                    client.DefaultRequestHeaders.Accept.Add(new System.Net.Http.Headers.MediaTypeWithQualityHeaderValue(aka.bje.Qk()));
                    // The request path is aka.bje.QL() followed by cep as given, resolved against
                    // the BaseAddress from aka.bje.QK().
                    using (System.Net.Http.HttpResponseMessage response = await client.GetAsync(aka.bje.QL() + cep))
                    {
                        if (response.IsSuccessStatusCode)
                        {
                            var content = await response.Content.ReadAsStringAsync();
                            // Returning here skips the null fallback below.
                            resultado.SetResult(Newtonsoft.Json.JsonConvert.DeserializeObject<commerce.Util.WebServices.Models.Endereco>(content));
                            return;
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                Log.AppendError(ex, aka.bje.Ql(), aka.bje.QM(), 46);
            }
            // Reached on a non-success status or on any exception, including a deserialisation
            // failure, so awaiting callers get null rather than an exception.
            resultado.SetResult(null);
        }
    }
}
