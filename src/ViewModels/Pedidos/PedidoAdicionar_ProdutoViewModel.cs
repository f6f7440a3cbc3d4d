/*
 * View-model actions for an order's price list screen. They open a product for adding, load an
 * existing order line into the edit fields, and exchange size-grid quantities with a modal grid
 * dialog. They also apply a price picked from a modal price list, open or leave the details page,
 * show formatted stock, and reprice by quantity. Tap-driven actions run only after AcquireTapLock
 * succeeds and release it when done, so overlapping taps are ignored.
 */
using System;
using System.Linq;
using commerce.Infrastructure.Mvvm;
using commerce.ViewModels.Services;
using commerce.Models.Pedidos;
using commerce.DB;
using commerce.Util;
using commerce.Resources;
using commerce.ViewModels.Pedidos;
using Xamarin.Forms;
using commerce.Common;

namespace a
{
    partial class PedidoListaPrecosViewModel : commerce.ViewModels.Base
    {
        public async void Adicionar(object args)
        {
            if (AcquireTapLock()) {
                // Only a Guid is forwarded as the page argument; any other value, null included,
                // shows the select-a-product alert.
                if (args is Guid) {
                    await a().PushAsync(PageName.ProdutoTabPage, args, true);
                } else {
                    await B().DisplayAlert(AppResources.Atencao, AppResources.VoceDeveSelProd, AppResources.Ok);
                }
                ReleaseTapLock();
            }
        }

        /// <summary>
        /// Copies an existing order line into the edit fields, then opens the details page when Pf
        /// is true or pushes the price list page otherwise.
        /// </summary>
        public async void Selecionar(PedidoProduto pedidoProduto)
        {
            Log.DebugWriteLine(aka.bje.aJa(), aka.bje.aDe());
            // While PG is true, Estoque skips the product's AVISOINCLUSAO alert.
            PG = true;

            global::A.S.Instance.D().A(pedidoProduto.ID_ESTOQUELOC);
            global::A.S.Instance.IDTabPreco = pedidoProduto.ID_TABPRECO;

            c(pedidoProduto.ID_PRODUTO);

            // Index 0 plus grid positions 1 to 20, the positions VerGrade exchanges with the grid
            // dialog.
            A(new decimal[21]);
            for (var i = 0; i < 21; i++)
                Z()[i] = pedidoProduto.QNTGRADE[i];

            // The line's operation is taken only if U() lists it; otherwise OPERACAO keeps its
            // current value.
            if (U().Count > 0 && U().Contains(pedidoProduto.ID_PEDPRODOPERACAO))
                OPERACAO = pedidoProduto.ID_PEDPRODOPERACAO;

            PW = pedidoProduto.QUANTIDADE;
            Py = pedidoProduto.PRECOUNIT;
            PX = pedidoProduto.PRECOVEN;
            PU = pedidoProduto.DESC1;
            Px = pedidoProduto.PRECOVENST;
            // PZ takes the order subtotal as it stands when the line is selected.
            PZ = global::A.S.Instance.Totais.Subtotal;
            
            A(aka.bje.Hg());
            A(aka.bje.HH());
            A(aka.bje.Hm());
            A(aka.bje.Hp());
            A(aka.bje.wr());
            A(aka.bje.HR());
            A(aka.bje.HQ());
            A(aka.bje.hu());
            T();
            R();
            CamposAddFocused = true;
            if (Pf)
                PaginaPrecosDetalhes(false);
            else {
                await a().PushAsync(PageName.PedidoListaPrecosPage, this, true);
            }
            Log.DebugWriteLine(aka.bje.aJB(), aka.bje.aDe());
        }

        public async void VerGrade() {
            if (AcquireTapLock()) {
                if (Pg) {
                    var viewModel = new PedidoListaPrecos_Grade(Produto.ID_PRODGRADE, Produto.GradeOcorrenciaInicial, Produto.GradeOcorrenciaFinal, (int)Produto.EMBALAGEM, Produto.UNIDADEMEDIDA, Produto.PRODUTO_ID, Produto.GradeFechada);
                    // Index 0 is not sent to the dialog, only positions 1 to 20.
                    viewModel.gravaQuantidades(Z()[1], Z()[2], Z()[3], Z()[4], Z()[5], Z()[6], Z()[7], Z()[8], Z()[9], Z()[10], Z()[11], Z()[12], Z()[13], Z()[14], Z()[15], Z()[16], Z()[17], Z()[18], Z()[19], Z()[20]);
                    await DependencyService.Get<INavigationService>().PushModalAsync(PageName.PedidoListaPrecos_GradePage, viewModel, true);
                    if (await viewModel.Result())
                    {
                        viewModel.leQuantidades(out Z()[1], out Z()[2], out Z()[3], out Z()[4], out Z()[5], out Z()[6], out Z()[7], out Z()[8], out Z()[9], out Z()[10], out Z()[11], out Z()[12], out Z()[13], out Z()[14], out Z()[15], out Z()[16], out Z()[17], out Z()[18], out Z()[19], out Z()[20]);
                        // Index 0 is left out of the total: with Z()[0]=4, Z()[1]=2, Z()[2]=3 and
                        // the rest 0, Sum is 9 and PW becomes 5.
                        var total = Z().Sum() - Z()[0];
                        PW = total;
                    }
                    // Runs whether the dialog was confirmed or cancelled.
                    t();
                    viewModel = null;
                }
                ReleaseTapLock();
            }
        }

        public async void PaginaPrecos() {
            if (N() && Produto != null) {
                var viewModel = new global::commerce.ProdutosPrecosViewModel(Produto.PRODUTO_ID);
                viewModel.Modal();
                // A null result means no price was chosen, so Py and the totals are left as they
                // were.
                decimal? result = await viewModel.Result();
                if (result != null) {
                    Py = (decimal)result;
                    T();
                }
            }
        }

        public async void PaginaPrecosDetalhes(bool bMostrarLisgatem) {
            // PS blocks a second call while a navigation is still pending.
            if (!PS) {
                PS = true;
                if (bMostrarLisgatem) {
                    await a().PopAsync();
                } else {
                    await a().PushAsync(PageName.PedidoListaPrecosDetalhesPage, this, true);
                }
                PS = false;
            }
        }

        public async void Estoque() {
            if (AcquireTapLock()) {
                // A call made while CamposAddFocused is false only sets it; the stock work runs on
                // a call made while it is true and then clears it, so the two kinds of call
                // alternate.
                if (!CamposAddFocused) {
                    CamposAddFocused = true;
                } else if (Produto != null) {
                    // A null or empty warning shows no alert, since a null length compared with 0
                    // is false.
                    if (!PG && Produto.AVISOINCLUSAO?.Length > 0) {
                        await B().DisplayAlert(AppResources.Atencao, Produto.AVISOINCLUSAO, AppResources.Ok);
                    }
                    z();
                    Produto.ESTOQUE_FORMATADO = string.Format(aka.bje.aDC(), global::A.S.Instance.D().leEstoqueStr(Produto.PRODUTO_ID), Produto.UNIDADEMEDIDA);
                    A(aka.bje.fR());
                    CamposAddFocused = false;
                }
                ReleaseTapLock();
            }
        }

        public async void TO_QUANTIDADE() {
            if (Produto == null) return;
            // Only products with UsaPrecoQnt reload the table price for the current quantity and
            // kit; T() runs in either case.
            if (Produto.UsaPrecoQnt) {
                Produto.LoadEstatisticas(QUANTIDADE, ID_KITPROMO);
                PRECOUNIT = Produto.PrecoTab;
            }
            T();
        }
    }
}
