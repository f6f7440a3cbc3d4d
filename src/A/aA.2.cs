using A;
using commerce.DB;
using commerce.Infrastructure.Mvvm;
using commerce.Infrastructure.SQLite;
using commerce.ViewModels.Produtos;
using Nextdata.Extensions.Linq;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using commerce.Common;

namespace a
{
    internal partial class aA : commerce.ViewModels.Base
    {
        private async void AbrirFiltro()
        {
            if (AcquireTapLock())
            {
                global::A.x.avy produtos = Produtos.a();
                commerce.ViewModels.Produtos.ProdutosFiltro filtro = new commerce.ViewModels.Produtos.ProdutosFiltro(produtos.Estoque, produtos.Repres, produtos.Grupo, produtos.Subgrupo, produtos.GrupoEspecial, produtos.Kit, produtos.Genero, produtos.Linha, produtos.AgruparPorCodigoAlt, Pb, produtos.Favorito, produtos.PerfilCliente, produtos.CaixaAberta, produtos.Operacao, produtos.Marca, produtos.Preco, produtos.PrecoIntervalo, produtos.Colecao);
                SQLiteAsyncConnection db = commerce.Util.Database.a(false);
                // Stock location is locked to the preset one only when per-item stock locations
                // are off; with them on, the user may pick any location.
                if (ID_ESTOQUELOC != Guid.Empty && S.Instance.C().OptEstoque_UsarLocaisEstoquePorItem == false)
                {
                    filtro.ESTOQUELOCSItemsSource = await db.Table<ESTOQUELOC>().Where(w => w.ESTOQUELOC_ID == ID_ESTOQUELOC).ToListAsync();
                    filtro.ESTOQUELOCIsEnable = false;
                }
                // Each preset value below narrows its list to that single record and disables the
                // control so the user cannot change it.
                if (PA != Guid.Empty)
                {
                    filtro.REPRESItemsSource = await db.Table<REPRES>().Where(w => w.REPRES_ID == PA).ToListAsync();
                    filtro.REPRESIsEnable = false;
                }
                if (Pa != Guid.Empty)
                {
                    filtro.GRUPOSItemsSource = await db.Table<PRODGRUPO>().Where(w => w.PRODGRUPO_ID == Pa).ToListAsync();
                    filtro.GRUPOIsEnable = false;
                }
                if (PB != Guid.Empty)
                {
                    filtro.SUBGRUPOSItemsSource = await db.Table<PRODSUBGRUPO>().Where(w => w.PRODSUBGRUPO_ID == PB).ToListAsync();
                    filtro.SUBGRUPOIsEnable = false;
                }
                if (ID_PRODGRUPOESP != Guid.Empty)
                {
                    filtro.GRUPOESPItemsSource = await db.Table<PRODGRPESP>().Where(w => w.PRODGRPESP_ID == ID_PRODGRUPOESP).ToListAsync();
                    filtro.GRUPOESPIsEnable = false;
                }
                if (ID_FAVORITO != Guid.Empty)
                {
                    filtro.FAVORITOItemsSource = await db.Table<FAVORITO>().Where(w => w.FAVORITO_ID == ID_FAVORITO).ToListAsync();
                    filtro.FAVORITOIsEnable = false;
                }
                await base.a().PushModalAsync(PageName.ProdutosFiltroPage, filtro, true);
                var Result = await filtro.Result();
                // A null result means the dialog was dismissed, so the current filter and list are
                // left as they are.
                if (Result != null)
                {
                    Produtos.a().Dictionary = Result;
                    // With per-item stock locations on, the chosen stock location is handed on
                    // before the list is refreshed.
                    if (Produtos.a().Estoque != Guid.Empty && S.Instance.C().OptEstoque_UsarLocaisEstoquePorItem == true)
                    {
                        S.Instance.D().A(Produtos.a().Estoque);
                    }
                    W();
                    Property.Invalidate(nameof(Property.Hz));
                    A(nameof(Hz));
                }
                // The tap lock is released on cancel too. An exception in the awaited calls above
                // would skip this and leave it held.
                ReleaseTapLock();
            }
        }

        /// <summary>
        /// Reports whether any kit banner is shown to the user. Banners without a kit never count.
        /// </summary>
        private static async Task<bool> ExistemBanners()
        {
            SQLiteAsyncConnection db = commerce.Util.Database.a(false);
            HashSet<Guid> marcasbloqueadas = new HashSet<Guid>();
            // Blocked brands are loaded only while a customer is open; with none open the set
            // stays empty.
            if (S.Instance.Aberto)
            {
                List<commerce.Infrastructure.Tuple<Guid>> cells = await db.QueryAsync<commerce.Infrastructure.Tuple<Guid>>(commerce.SQL.GetQueryCertificadoAtivo(), S.Instance.Cliente.CLIENTE_ID);
                marcasbloqueadas = cells.Select(cell => cell.Item1).ToList().ToHashSet<Guid>();
            }
            // A kit banner is kept if it has no brand, no customer is open, or its brand is not
            // blocked for the open customer.
            List<BANNER> moreitems = await db.Table<BANNER>().Where(moreitems_1 => moreitems_1.ID_KIT != Guid.Empty &&
                  (moreitems_1.ID_MARCA == Guid.Empty ||
                  S.Instance.Aberto == false ||
                  !marcasbloqueadas.Contains(moreitems_1.ID_MARCA))).OrderBy(moreitems_2 => moreitems_2.ORDEM).ToListAsync();
            return (moreitems.Any());
        }
    }
}
