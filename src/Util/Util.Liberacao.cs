using System;
using System.Linq;
using System.Threading.Tasks;
using commerce.DB;
using commerce.Resources;
using Nextdata.Extensions;
using Xamarin.Forms;

namespace commerce.Util
{
    /// <summary>
    /// Operation keys: codes the office gives the salesperson to release a blocked operation, by
    /// type (2 KM without authorisation, 4 cancelling a sync, 5 and 6 visits without sync). A code
    /// is good once: the used ones are kept in CHAVELIB.
    /// </summary>
    static partial class Util
    {
        /// <summary>
        /// 0 when codigo is a key of tipo not used before, 4 when it has been used already, 1 when it
        /// is no key of tipo.
        /// </summary>
        internal static async Task<int> validaChaveDeOperacao(int codigo, int tipo)
        {
            if (await Database.GetAsyncConnection().ExecuteScalarAsync<int>("SELECT COUNT(*) FROM CHAVELIB WHERE CHAVE = ?", codigo.ToGuid()) > 0)
                return 4;
            return ChaveEmitida(codigo, tipo) ? 0 : 1;
        }

        /// <summary>
        /// The office's rule telling which codes it issues for a key type is not part of this
        /// project, so no code is taken as a key: every check that needs one stays closed.
        /// </summary>
        static bool ChaveEmitida(long codigo, int tipo) => false;

        /// <summary>
        /// Marks codigo used (CHAVELIB row with the time of use).
        /// </summary>
        internal static void utilizaChaveDeOperacao(int codigo) =>
            Database.GetConnection().Insert(new CHAVELIB { DATA = DateTime.Now, CHAVE = codigo.ToGuid() });

        /// <summary>
        /// True when a key of tipo was used today: it releases its operation for the rest of the day.
        /// </summary>
        internal static async Task<bool> verificaLiberacaoDiaria(int tipo)
        {
            var usadas = await Database.GetAsyncConnection().QueryAsync<CHAVELIB>("SELECT * FROM CHAVELIB WHERE DATA >= ?", DateTime.Today);
            return usadas.Any(c => ChaveEmitida(c.CHAVE.ToLong(), tipo));
        }

        /// <summary>
        /// Asks for the key that cancels a running sync (type 4); true when a good one was typed,
        /// which is then marked used.
        /// </summary>
        internal static async Task<bool> A()
        {
            var texto = await Application.Current.MainPage.DisplayPromptAsync(AppResources.ChaveDeAcesso, AppResources.DigiteCodigoLiberacao, AppResources.Ok, AppResources.Cancelar, keyboard: Keyboard.Numeric);
            if (!int.TryParse(texto, out var codigo) || await validaChaveDeOperacao(codigo, 4) != 0)
                return false;
            utilizaChaveDeOperacao(codigo);
            return true;
        }
    }
}
