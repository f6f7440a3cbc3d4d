/*
 * Builds the list of subpedidos for the current order, each as an index, title, final total and
 * status colour. The list is built lazily on first read and cached in _subpedidos until
 * RefreshSubpedidos clears it and notifies the view to read it again. Saving is delegated to a
 * PedidoFechamento created for index 1, which receives the signature callback. Opening a single
 * subpedido pushes its own PedidoFechamento page with saving hidden.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;

using aka;

using commerce.Models.Pedidos;
using commerce.Infrastructure;
using commerce.Infrastructure.Db.Queries;
using commerce.Infrastructure.Mvvm;
using commerce.Infrastructure.SQLite;
using commerce.Resources;
using commerce.Util;
using commerce.Terminal;

using Nextdata.Extensions;

using SignaturePad.Forms;
using commerce.DB;
using A;

using Xamarin.Forms;
using commerce.Common;

namespace commerce.ViewModels.Pedidos
{
    public class PedidoSubpedidos : Base
    {
        /// <summary>
        /// Null means the list has not been built yet, or RefreshSubpedidos has discarded it.
        /// </summary>
        private List<Infrastructure.Tuple<Int32, String, decimal, Xamarin.Forms.Color>> _subpedidos = null;
        ICommand _GravaCommand;

        //Configurações sobre como renderizar a assinatura, e quais informações são necessárias renderizar.
        internal Func<SignatureImageFormat, ImageConstructionSettings, Task<Stream>> ObterImagemAssinaturaAsync;

        public bool AssinaturaIsVisible
        {
            // Requires both the signature option and H().A() greater than 1.
            get { return S.Instance.C().OptPedido_UsaAssinatura && S.Instance.H().A() > 1; }
        }

        internal PedidoSubpedidos()
        {
            // A budget uses the title from terminal parameters, and any other order uses the
            // pedidos resource.
            Title = S.Instance.Orcamento ? TerminalParams.Instance.getString(TerminalParams.ttl_orcamento) : AppResources.pedidos;

            GravaCommand = new Command(GravaCommand_Execute);
        }

        public List<Infrastructure.Tuple<Int32, String, decimal, Color>> Subpedidos
        {
            get
            {

                //Optte por popular o array de dados no ato (lazy) em vez de fazer o usuário esperar um tempo por este array no construtor desta classe.
                if (_subpedidos == null)
                {
                    var CONN = Database.GetConnection();

                    // The list is built while the connection lock named after this property is
                    // held. _subpedidos is assigned only at the end, so readers on this path never
                    // see a partial list.
                    using (CONN.Lock(nameof(Subpedidos)))
                    {
                        var ret = new List<Infrastructure.Tuple<Int32, String, decimal, Color>>();

                        var title_pedido = S.Instance.Orcamento ? TerminalParams.Instance.getString(TerminalParams.lbl_orcamento) : AppResources.Pedido;

                        // Items are listed in ascending order of A(), which is also the index
                        // stored in Item1.
                        foreach (commerce.Models.Pedidos.PedidoSubpedido sp in S.Instance.H().OrderBy(om => om.A()))
                        {
                            // The base title combines the subpedido index with the word for order
                            // or budget. Suffixes are appended only for the separations that are
                            // switched on.
                            var title_subpedido = String.Format(Queries.title_subpedido, sp.A(), title_pedido);

                            // Checa a configuração de separar por estoque local.
                            if (S.Instance.C().OptPedido_SepararPorLocalDeEstoque)
                            {
                                var estloc = CONN.FindInCache<ESTOQUELOC>(sp.E());

                                // When the stock location is not in the cache, the numeric id is
                                // shown instead. For example, a missing location whose E()
                                // converts to 3 gets the suffix followed by "3".
                                title_subpedido += Queries.subpedido_suffix_estloc +
                                    (estloc?.DESCRICAO ?? sp.E().ToLong().ToString());
                            }

                            // Checa a configuração de separar por representada.
                            if (S.Instance.C().OptPedido_SepararPorRepres)
                            {
                                var repres = CONN.FindInCache<REPRES>(sp.d());

                                title_subpedido += Queries.subpedido_suffix_repres +
                                    (repres?.DESCRICAO ?? sp.d().ToLong().ToString());

                            }

                            // Green marks a subpedido for which A(out mensagem) returns true, and
                            // red marks the rest. The message itself is discarded.
                            ret.Add(new Infrastructure.Tuple<Int32, String, decimal, Color>(

                                sp.A(), // Índice do subpedido
                                title_subpedido,
                                sp.C().TotalFinal, //Valor final
                                sp.A(out String mensagem) ? Color.Green : Color.Red //Cor de identificação

                            ));

                        }

                        _subpedidos = ret;
                    }

                }

                return _subpedidos;
            }
        }

        public ICommand GravaCommand
        {
            get { return _GravaCommand; }
            private set { _GravaCommand = value; }
        }


        void GravaCommand_Execute(object parameter)
        {
            // Saving always runs through PedidoFechamento for index 1, and its command executes
            // immediately with a null parameter.
            var vm = new PedidoFechamento(1)
            {
                ObterImagemAssinaturaAsync = ObterImagemAssinaturaAsync
            };

            vm.GravaCommand.Execute(null);
        }

        async internal void AbrirSubpedido(int subpedidoId)
        {
            // A tap made while the lock is held is ignored. The lock is released only after the
            // push completes.
            if (!AcquireTapLock())
                return;

            // The pushed page is shown with GravarIsVisible false, so a single subpedido cannot be
            // saved from there.
            await a().PushAsync(PageName.PedidoFechamentoPage, new PedidoFechamento(subpedidoId)
            {
                GravarIsVisible = false
            }, true);


            ReleaseTapLock();
        }

        /// <summary>
        /// Força a consulta a lista de subpedidos a refazer os registros desde o banco, porque algum item proveniente do "HMARKET" foi atualizado rentemente (recentemente), qualquer que seja.
        /// </summary>
        public void RefreshSubpedidos()
        {
            // Clearing the cache and then notifying makes bound views re-read Subpedidos, which
            // rebuilds the list from the current data.
            _subpedidos = null;

            NotifyPropertyChanged(nameof(Subpedidos));
        }

    }
}
