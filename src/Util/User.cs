/*
 * Static helpers around the logged-in user id in App.Id. They check that someone is logged in and
 * decide whether access may continue from the user's expiry state, showing dialogs as needed.
 * Others move a user's expiry date into the past, read a Usuario from the local database under a
 * lock, or fetch one through UsersFacade with a base URI and CGCCPF.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using commerce.DB;
using commerce.Models;
using commerce.Services.Helpers;
using commerce.Services.Service;
using commerce.ViewModels.Services;
using commerce.Resources;
using Acr.UserDialogs;
using commerce.Models.Nextdata.Body;
using Xamarin.Forms;

namespace commerce.Util
{
    class User
    {
        internal static Dictionary<string,Usuario> UsuariosCollection;

        /// <summary>
        /// validação de acesso ao menu do programa (validade senha do usuário)
        /// </summary>
        /// <returns></returns>
        async internal static Task<bool> validaUsuarioAcesso()
        {
            // Only checks that an id is set; nothing is read from the database, although the
            // method is async.
            int? usuarioLogado = App.Id;

            return usuarioLogado != null;
        }
        async internal static Task removeAcesso(string NROMATRICULA)
        {
            Usuario usuario = await Database.getAsyncConnection(false).
                   Table<Usuario>().Where(x => x.NROMATRICULA == NROMATRICULA).FirstOrDefaultAsync();

            if(usuario != null)
            { 
            // Moves DATAEXPIRACAO five days before now; nothing happens when no user has that
            // NROMATRICULA. The read uses getAsyncConnection(false) and the write
            // getAsyncConnection(true).
            usuario.DATAEXPIRACAO = DateTime.Now.AddDays(-5);
            await Database.getAsyncConnection(true).UpdateAsync(usuario);
            }
        }
     
        /// <summary>
        /// validação de acesso ao menu do programa (validade senha do usuário)
        /// </summary>
        /// <returns></returns>
        async static internal Task<bool> validaUsuarioAcess()
        {
          
            var Ss = DependencyService.Get<IMessageServices>();
            int? usuarioLogado = App.Id;
            Usuario usuario = await Database.getAsyncConnection(false).Table<Usuario>().Where(x => x.id == usuarioLogado).FirstOrDefaultAsync();


            // A missing user, or a seExpirou result equal to AppResources.atualizacaoDepois, asks
            // to change user: OK opens identifier entry and returns false, while Cancel lets
            // access continue with true.
            if (usuario == null || usuario.seExpirou() == AppResources.atualizacaoDepois)
            {
                if (await UserDialogs.Instance.ConfirmAsync(AppResources.indentificado+"\n\r"+AppResources.TrocarUsuario,
                     AppResources.Atencao, AppResources.Ok,AppResources.Cancel))
                {
                    await App.Naviga.inserirIndentificador();
                    return false;
                }
                return true;

            }
            

            var message = "";
            // esta_Inspirando blocks access with an alert; the nearing-expiry check below only
            // adds a message and still returns true.
            if (usuario.esta_Inspirando())
            {
                await Ss.DisplayAlert(AppResources.Atencao, usuario.seExpirouPorqueEstaInspirando(), AppResources.Ok);
                return false;
            }
            if (usuario.verificaSeVencendo())
            {
                message += "\r" + usuario.verificaSeVencendo();
            }
            if (message !="")
                await Ss.DisplayAlert(AppResources.Atencao, message, AppResources.Ok);
            return true;
        }
        public static Usuario Get(int? UserId)
        {
            // Synchronous read under the connection lock, labelled with the caller's name. It
            // returns null when no row has that id; DevolveUsuario does the same lookup.
            using (var connection = Database.getConnection(false).Lock("User.Get"))
            {
                var Usuario = connection.Table<Usuario>().FirstOrDefault(x => x.id == UserId);
                return Usuario;
            }
        }
        public static Usuario DevolveUsuario(int? UsuariologadoId)
        {
            using (var connection = Database.getConnection(false).Lock("User.DevolveUsuario"))
            {
                var usuarioLogado = connection.Table<Usuario>().FirstOrDefault(x => x.id == UsuariologadoId);
                return usuarioLogado;
            }
        }
        public static Task<Usuario> DevolveUsuarioNextdataAsync(int UsuariologadoId, string baseUri, string cgccpf,
            bool? permiteBaixarUsuariosNaoCredenciados = false)
        {
            // permiteBaixarUsuariosNaoCredenciados defaults to false and is passed to UsersFacade
            // unchanged.
            return UsersFacade.FindNextdataAsync(baseUri, cgccpf, UsuariologadoId, permiteBaixarUsuariosNaoCredenciados);
        }
    }
}
