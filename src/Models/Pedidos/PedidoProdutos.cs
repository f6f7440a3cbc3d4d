/*
 * Holds the product lines of the order being edited and the rules that decide whether a product
 * may join it. The list members wrap a private List<PedidoProduto>. Every Add, AddNoBck, Insert,
 * Remove, RemoveAt and Clear sets DeveRecalcularSubpedidos on A.S.Instance.subPedidos(), and Add,
 * Remove and Clear also write the matching change through PedidoBck. BuscaItensDoSGP shows the
 * intended order of calls: validaProduto runs first, the first code it returns is inspected, and
 * only then is AdicionaProduto called. AdicionaProduto repeats a few blocking checks, builds a new
 * PedidoProduto stamped with the order-level values held in A.S.Instance, and hands it to Add.
 * ProdutoIncluso, ProdutoInclusoSemRegras and ProdutosDoPedido only read the list.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using SQLite;
using commerce.DB;
using commerce.Infrastructure;
using commerce.ViewModels;
using commerce.Util;
using commerce.Infrastructure.SQLite;
using commerce.Resources;
using commerce.ViewModels.Pedidos;

namespace commerce.Models.Pedidos
{
    /// <summary>
    /// Exposes the order's lines through IList&lt;PedidoProduto&gt; by passing each member to the
    /// private list. Side effects are added only in the mutators: the DeveRecalcularSubpedidos flag
    /// and, for Add, Remove and Clear, the matching PedidoBck call. The indexer setter and Insert
    /// change the list without touching PedidoBck.
    /// </summary>
    public class PedidoProdutos : Base, IList<PedidoProduto>
    {
        /// <summary>
        /// Backing store for every list member. Order is insertion order, and nothing here rejects
        /// duplicates. The casts to IList&lt;PedidoProduto&gt; in the members below only select the
        /// interface form of the same List calls.
        /// </summary>
        List<PedidoProduto> data = new List<PedidoProduto>();
        public PedidoProdutos()
        {
        }

        /// <summary>
        /// Reads and writes go straight to the backing list, so an index outside 0..Count-1 throws
        /// ArgumentOutOfRangeException. The setter replaces an item in place without setting
        /// DeveRecalcularSubpedidos and without any PedidoBck call for either the old or the new
        /// item.
        /// </summary>
        public PedidoProduto this[int index] {
            get {
                return ((IList<PedidoProduto>)data) [index];
            }
            set {
                ((IList<PedidoProduto>)data) [index] = value;
            }
        }

        public int Count {
            get {
                return ((IList<PedidoProduto>)data).Count;
            }
        }

        /// <summary>
        /// Always false here, because the backing store is a List&lt;PedidoProduto&gt;, which
        /// reports itself as writable through IList.
        /// </summary>
        public bool IsReadOnly {
            get {
                return ((IList<PedidoProduto>)data).IsReadOnly;
            }
        }

        /// <summary>
        /// Appends the item and writes a backup row only for an item that has none yet. An item
        /// whose PEDPRODBCK_ID is Guid.Empty is converted to PEDIDO_PRODUTO_BCK and inserted. The
        /// row's PEDIDO_PRODUTO_ID is then copied onto the item, and this is the id that Remove
        /// later passes to DeleteItem and PedidoProduto_ValidadoKit uses to find the line. An item
        /// that already carries a non-empty PEDPRODBCK_ID is appended without a second insert.
        /// </summary>
        public void Add(PedidoProduto item)
        {
            // The flag is set before anything else, and the item is appended before the backup
            // insert, so if InsertItem throws, the item is already in the list and the flag is
            // already raised.
            A.S.Instance.subPedidos().DeveRecalcularSubpedidos = true;
            ((IList<PedidoProduto>)data).Add(item);
            if (item.PEDPRODBCK_ID == Guid.Empty) {
                // pedidoProdutoAdicionado.PEDIDO_PRODUTO_ID is read only after InsertItem has run,
                // and that value is the one stored on the line.
                var pedidoProdutoAdicionado = item.ConvertTo<PEDIDO_PRODUTO_BCK>();
                PedidoBck.InsertItem(pedidoProdutoAdicionado);
                item.PEDPRODBCK_ID = pedidoProdutoAdicionado.PEDIDO_PRODUTO_ID;
            }
        }

        /// <summary>
        /// Appends a batch with no PedidoBck writes, whatever each item's PEDPRODBCK_ID holds. The
        /// flag is raised once for the whole batch, even when itens is empty. A null itens throws
        /// as soon as the foreach starts.
        /// </summary>
        internal void AddNoBck(List<PedidoProduto> itens)
        {
            A.S.Instance.subPedidos().DeveRecalcularSubpedidos = true;
            foreach (PedidoProduto itemBck in itens) {
                ((IList<PedidoProduto>)data).Add(itemBck);
            }
        }

        /// <summary>
        /// Empties the in-memory list and then removes the backup rows in one step through
        /// PedidoBck.ClearItens, instead of calling DeleteItem for each line.
        /// </summary>
        public void Clear()
        {
            A.S.Instance.subPedidos().DeveRecalcularSubpedidos = true;
            ((IList<PedidoProduto>)data).Clear();
            PedidoBck.ClearItens();
        }

        /// <summary>
        /// Membership uses PedidoProduto's Equals, so whether two separately built items with equal
        /// fields count as the same depends on that type. ProdutoIncluso and
        /// ProdutoInclusoSemRegras match on key fields instead.
        /// </summary>
        public bool Contains(PedidoProduto item)
        {
            return ((IList<PedidoProduto>)data).Contains(item);
        }

        /// <summary>
        /// Copies the lines in list order starting at arrayIndex. List&lt;T&gt;.CopyTo throws when
        /// the array does not have room for Count items from that index.
        /// </summary>
        public void CopyTo(PedidoProduto[] array, int arrayIndex)
        {
            ((IList<PedidoProduto>)data).CopyTo(array, arrayIndex);
        }

        /// <summary>
        /// Returns the backing list's enumerator. Adding or removing lines while a foreach or LINQ
        /// query over this collection is running therefore throws InvalidOperationException on the
        /// next step; ProdutoIncluso, ProdutosDoPedido and PedidoProduto_ValidadoKit all iterate
        /// the collection this way.
        /// </summary>
        public System.Collections.Generic.IEnumerator<PedidoProduto> GetEnumerator()
        {
            return ((IList<PedidoProduto>)data).GetEnumerator();
        }

        /// <summary>
        /// Returns the position of the first item that equals the argument under Equals, or -1 when
        /// there is none.
        /// </summary>
        public int IndexOf(PedidoProduto item)
        {
            return ((IList<PedidoProduto>)data).IndexOf(item);
        }

        /// <summary>
        /// Places the item at index, where 0..Count is valid and Count appends. It raises the
        /// recalculation flag, but no backup row is written and PEDPRODBCK_ID is left as it is.
        /// </summary>
        public void Insert(int index, PedidoProduto item)
        {
            A.S.Instance.subPedidos().DeveRecalcularSubpedidos = true;
            ((IList<PedidoProduto>)data).Insert(index, item);
        }

        /// <summary>
        /// Removes the first line that matches all four keys through Remove(PedidoProduto), which
        /// also brings its billing reset and backup delete. When no line matches, nothing is
        /// removed, but the recalculation flag has still been raised.
        /// </summary>
        public void Remove(Guid ProdutoID, Guid PedProdOperacaoID, Guid KitPromId, Guid EstoquelocId)
        {
            A.S.Instance.subPedidos().DeveRecalcularSubpedidos = true;
            // Each key is compared exactly, so a line with Guid.Empty in ID_KITPROM or
            // ID_ESTOQUELOC matches only when the corresponding argument is Guid.Empty too. Only
            // the first match is taken.
            PedidoProduto ped = ((IList<PedidoProduto>)data).Where(f => f.ID_PRODUTO == ProdutoID && f.ID_PEDPRODOPERACAO == PedProdOperacaoID && f.ID_KITPROM == KitPromId && f.ID_ESTOQUELOC == EstoquelocId).FirstOrDefault();
            if (ped != null)
            {
                Remove(ped);
            }
        }

        /// <summary>
        /// Removes one line, may reset the order's and the line's subpedido payment settings, and
        /// then deletes the line's backup row. The return value is List.Remove's result. When no
        /// equal item was in the list it is false, but the reset and DeleteItem still run.
        /// </summary>
        public bool Remove(PedidoProduto item)
        {
            A.S.Instance.subPedidos().DeveRecalcularSubpedidos = true;
            // SUBPEDIDO is captured before the removal because it is needed afterwards to look up
            // the subpedido whose settings are reset.
            int subPedidoId = item.SUBPEDIDO;
            var removido = ((IList<PedidoProduto>)data).Remove(item);

            // The reset runs only when OptFinanceiro_CondPgto is on and
            // OptFinanceiro_TabPrecoDaCondPgto is off. In that mode, removing any line clears the
            // order's Condicao, whatever line it was.
            if((A.S.Instance.parEmpresa().OptFinanceiro_CondPgto) && (!A.S.Instance.parEmpresa().OptFinanceiro_TabPrecoDaCondPgto)) {
                // With Condicao now null, the next line built by AdicionaProduto stores Guid.Empty
                // as its ID_COND_PGTO until a condition is set again.
                A.S.Instance.OpcoesDeFaturamento.Condicao = null;
                // AnoMes encodes the current year and month as Year * 100 + Month. For example, a
                // year value Y in month 7 gives Y*100 + 7, so the month always sits in the last
                // two digits.
                A.S.Instance.OpcoesDeFaturamento.AnoMes = (DateTime.Today.Year * 100) + DateTime.Today.Month;

                // The subpedido is found by the number captured before the removal. When the
                // lookup yields null, the null-conditional test below skips the subpedido reset.
                PedidoSubpedido subped = A.S.Instance.subPedidos()[subPedidoId];
                // A subpedido is reset only when it has OpcoesDeFaturamento of its own and
                // A.S.Instance.condPgtoFixa() is false.
                if ((subped?.OpcoesDeFaturamento() != null) && !A.S.Instance.condPgtoFixa()) {
                    // The changes are made on the object Clone returns and are applied through
                    // subped.Atualiza. Besides Condicao and AnoMes, this copy also has Semana set
                    // to 0, which the order-level reset above leaves untouched.
                    var opcoesDeFaturamentoSubped = subped?.OpcoesDeFaturamento().Clone();

                    opcoesDeFaturamentoSubped.Condicao = null;
                    opcoesDeFaturamentoSubped.AnoMes = (DateTime.Today.Year * 100) + DateTime.Today.Month;
                    opcoesDeFaturamentoSubped.Semana = 0;
                    subped.Atualiza(opcoesDeFaturamentoSubped);
                }
            }

            // Runs whether or not the item was found in the list and passes the item's
            // PEDPRODBCK_ID. For an item placed with AddNoBck or Insert, that id is whatever the
            // item already carried.
            PedidoBck.DeleteItem(item.PEDPRODBCK_ID);
            
            return removido;
        }

        /// <summary>
        /// Reads the item at index, throwing ArgumentOutOfRangeException outside 0..Count-1, and
        /// removes it through Remove(PedidoProduto). That call deletes the first equal item, which
        /// is the one at index unless an equal item sits earlier. The flag is raised here and again
        /// inside Remove.
        /// </summary>
        public void RemoveAt(int index)
        {
            A.S.Instance.subPedidos().DeveRecalcularSubpedidos = true;
            var itemBck = ((IList<PedidoProduto>)data)[index];
            Remove(itemBck);
        }

        /// <summary>
        /// Non-generic form required by IEnumerable; it returns the same backing-list enumerator as
        /// the generic member.
        /// </summary>
        System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
        {
            return ((IList<PedidoProduto>)data).GetEnumerator();
        }

        /// <summary>
        /// Returns the first line for which predicate is true, or null when none is. The lambda
        /// only adapts the Func to the Predicate&lt;T&gt; that List.Find expects.
        /// </summary>
        internal PedidoProduto Find(Func<PedidoProduto, bool> predicate)
        {
            return data.Find(x => predicate(x));
        }

        /// <summary>
        /// Passes an existing line's values field by field into the full overload, so the same
        /// blocking checks and order-level stamping apply. p itself is not added; a new
        /// PedidoProduto is built from its values. Its PRECOTAB_ORIGINAL feeds the PRECOTABORIGINAL
        /// parameter.
        /// </summary>
        public bool AdicionaProduto(PedidoProduto p, out string s)
        {

            return (AdicionaProduto(p.ID_PRODUTO, p.ID_TABPRECO, p.QUANTIDADE, p.PRECOTAB, p.PRECOUNIT, p.PRECOVEN, p.ID_GRADE, p.DESCABS, p.DESC1, p.DESC2, p.DESC3, p.DESC4, p.DESC5, p.DESC6, p.DESC7, p.DESC8, p.DESC9, p.DESC10, p.ID_PEDPRODOPERACAO, p.QNTATEND, p.MULT, p.CODPROMO, p.BONIF, p.OBS, p.FLEX, p.ID_REPRES, p.ID_PRODGRPESP, p.ID_PRODSUBGRUPO, p.SUBST, p.PRECOVENST, p.PRECOCOMIS, p.PRECODESCAUT, p.PRECOFATORDESC, p.ID_KITPROM, p.ID_PRODGRUPO, p.CONTROLAFLEX, p.ID_CLIDSCGPRD, p.CONTROLAFLEXTROCA, p.CONTROLAFLEXBONIF, p.CONTROLAFLEXCOMODATO, p.CONTROLAFLEXBRINDE, p.ID_PRODGRPDESC, p.QNTGRADE, p.QNTKIT, p.CONTROLAFLEXKIT, p.ID_PRODORIGEM, p.ID_ESTOQUELOC, p.ID_MARCA, p.PRECOTAB_ORIGINAL, p.PRECOFLEX, p.DESCCLI, p.LIBERAKITFECHADO, p.PRECOCUSTO, p.PRECOREPOSICAO, out s));
        }

        /// <summary>
        /// Adds one product line after a short chain of blocking checks. The first failed check
        /// returns false with its message in s; success returns true with the message from
        /// aka.bje.Dd(). The checks run in this order: an operation id must be given; the
        /// produtosBloqueados() group, subgroup and product rules unless the line is a kit line
        /// with LIBERAKITFECHADO; brand and stock-location blocking; then the ID_PRODGRPESP rule.
        /// Prices, quantities and discounts are stored exactly as passed, without the limit stages
        /// validaProduto runs.
        /// </summary>
        public  bool AdicionaProduto(Guid ID_PRODUTO, Guid ID_TABPRECO, decimal QUANTIDADE, decimal PRECOTAB, 
                                     decimal PRECOUNIT, decimal PRECOVEN, Guid ID_GRADE, decimal DESCABS, 
                                     decimal DESC1, decimal DESC2, decimal DESC3, decimal DESC4, decimal DESC5, 
                                     decimal DESC6, decimal DESC7, decimal DESC8, decimal DESC9, decimal DESC10, 
                                     Guid ID_PEDPRODOPERACAO, decimal QNTATEND, decimal MULT, string CODPROMO, 
                                     decimal BONIF, string OBS, decimal FLEX, Guid ID_REPRES, Guid ID_PRODGRPESP, 
                                     Guid ID_PRODSUBGRUPO, decimal SUBST, decimal PRECOVENST, decimal PRECOCOMIS, 
                                     decimal PRECODESCAUT, decimal PRECOFATORDESC, Guid ID_KITPROM, 
                                     Guid ID_PRODGRUPO, bool CONTROLAFLEX, 
                                     Guid ID_CLIDSCGPRD, 
                                     bool CONTROLAFLEXTROCA, 
                                     bool CONTROLAFLEXBONIF, 
                                     bool CONTROLAFLEXCOMODATO, 
                                     bool CONTROLAFLEXBRINDE,
                                     Guid ID_PRODGRPDESC,
                                     decimal [] QNTGRADE,
                                     decimal QNTKIT,
                                     bool CONTROLAFLEXKIT,
                                     Guid ID_PRODORIGEM,
                                     Guid ID_ESTOQUELOC,
                                     Guid ID_MARCA,
                                     decimal PRECOTABORIGINAL,
                                     decimal PRECOFLEX,
                                     decimal DESCCLI,
                                     bool LIBERAKITFECHADO,
                                     decimal PRECOCUSTO,
                                     decimal PRECOREPOSICAO,
                                     out string s)
        {
            // A local copy of ID_PRODGRPESP, which the query below compares against each existing
            // line's ID_PRODGRPESP.
            Guid ID_PRODGRPESPP = ID_PRODGRPESP;

            // Guid.Empty means no operation was given. This check runs before every other one, and
            // like all failures here it returns before anything is changed.
            if (ID_PEDPRODOPERACAO == Guid.Empty)
            {
                s = aka.bje.aBG();
                return false;
            }
            // The eight produtosBloqueados() checks are skipped only for a kit line (ID_KITPROM
            // set) whose LIBERAKITFECHADO is true. Any other line goes through all eight in order
            // and stops at the first hit. Group checks use ID_PRODGRUPO, subgroup checks use
            // ID_PRODSUBGRUPO, and product checks use ID_PRODUTO.
            if ((ID_KITPROM == Guid.Empty) || !LIBERAKITFECHADO)
            {
                if (A.S.Instance.produtosBloqueados().IsProductGroupBonusByClient(ID_PRODGRUPO))
                {
                    s = aka.bje.aBg();
                    return false;
                }

                if (A.S.Instance.produtosBloqueados().IsProductGroupBonusByActivityBranchByClient(ID_PRODGRUPO))
                {
                    s = aka.bje.aBH();
                    return false;
                }

                if (A.S.Instance.produtosBloqueados().IsProductGroupBonusByActivityBranchByClientSubGrupos(ID_PRODSUBGRUPO))
                {
                    s = aka.bje.aBh();
                    return false;
                }

                if (A.S.Instance.produtosBloqueados().IsProductGroupBonusByActivityBranchByClientProdutos(ID_PRODUTO))
                {
                    s = aka.bje.aBI();
                    return false;
                }

                if (A.S.Instance.produtosBloqueados().IsProductGroupConceptBonusByClient(ID_PRODGRUPO))
                {
                    s = aka.bje.aBi();
                    return false;
                }

                if (A.S.Instance.produtosBloqueados().IsProductGroupConceptBonusByClientSubGrupos(ID_PRODSUBGRUPO))
                {
                    s = aka.bje.aBJ();
                    return false;
                }

                if (A.S.Instance.produtosBloqueados().IsProductGroupConceptBonusByClientProdutos(ID_PRODUTO))
                {
                    s = aka.bje.aBj();
                    return false;
                }

                if (A.S.Instance.produtosBloqueados().IsProductGroupBonusByProvenanceProducts(ID_PRODUTO))
                {
                    s = aka.bje.aBK();
                    return false;
                }
            }

            // IsBlockedBrandStock applies to every line, kit or not, and is checked with the
            // line's ID_MARCA and ID_ESTOQUELOC.
            if (A.S.Instance.produtosBloqueados().IsBlockedBrandStock(ID_MARCA, ID_ESTOQUELOC))
            {
                s = aka.bje.aBk();
                return false;
            }

            // Unless OptPedido_PermMultGrpEsp is on, the new line is refused when any line already
            // in A.S.Instance.pedido() has a non-empty ID_PRODGRPESP that differs from the new
            // one. Existing lines with an empty ID_PRODGRPESP never conflict. With
            // OptPedido_PermPrdSemGrpEsp on, a new line with an empty ID_PRODGRPESP skips the
            // check. Example: with existing values G1 and empty, a new G1 passes, a new G2 fails,
            // and a new empty fails unless that option is on.
            if (!(A.S.Instance.parEmpresa().OptPedido_PermMultGrpEsp))
            {
                if (!(A.S.Instance.parEmpresa().OptPedido_PermPrdSemGrpEsp && (ID_PRODGRPESPP == Guid.Empty)))
                    if ((from p in A.S.Instance.pedido() where ((p.ID_PRODGRPESP != Guid.Empty) && (p.ID_PRODGRPESP != ID_PRODGRPESPP)) select p).Count() > 0)
                    {
                        s = aka.bje.aBL();
                        return false;
                    }
            }

            // s is set to the message from aka.bje.aBl() once every check has passed; it is
            // replaced by the message from aka.bje.Dd() after Add below.
            s = aka.bje.aBl();
            // When OptRepres_MostraSelecao is off, a non-empty ID_REPRES from the line becomes
            // A.S.Instance.IDRepres before the line is built. validaProduto's stage 10 compares
            // later products against this value.
            if (!A.S.Instance.parEmpresa().OptRepres_MostraSelecao && ID_REPRES != Guid.Empty)
            {
                A.S.Instance.IDRepres = ID_REPRES;
            }

            // The new line copies the caller's values field by field. No rounding or clamping
            // happens here; BuscaItensDoSGP clamps DESC1 and rounds PRECOUNIT before it calls this
            // method.
            PedidoProduto itemBck = new PedidoProduto();
            itemBck.ID_PRODUTO = ID_PRODUTO;
            itemBck.ID_TABPRECO = ID_TABPRECO;
            itemBck.QUANTIDADE = QUANTIDADE;
            itemBck.PRECOTAB = PRECOTAB;
            itemBck.PRECOUNIT = PRECOUNIT;
            itemBck.PRECOVEN = PRECOVEN;
            itemBck.PRECOCUSTO = PRECOCUSTO;
            itemBck.ID_GRADE = ID_GRADE;
            itemBck.DESCABS = DESCABS;
            itemBck.DESC1 = DESC1;
            itemBck.DESC2 = DESC2;
            itemBck.DESC3 = DESC3;
            itemBck.DESC4 = DESC4;
            itemBck.DESC5 = DESC5;
            itemBck.DESC6 = DESC6;
            itemBck.DESC7 = DESC7;
            itemBck.DESC8 = DESC8;
            itemBck.DESC9 = DESC9;
            itemBck.DESC10 = DESC10;
            itemBck.ID_PEDPRODOPERACAO = ID_PEDPRODOPERACAO;
            itemBck.QNTATEND = QNTATEND;
            itemBck.MULT = MULT;
            // CODPROMO and OBS are appended to the new item's own value only when they contain
            // visible text. Null, empty or whitespace-only input leaves those fields as a new
            // PedidoProduto has them.
            if (!string.IsNullOrWhiteSpace(CODPROMO))
            {
                itemBck.CODPROMO += CODPROMO;
            }
            itemBck.BONIF = BONIF;
            if (!string.IsNullOrWhiteSpace(OBS))
            {
                itemBck.OBS += OBS;
            }
            itemBck.FLEX = FLEX;
            itemBck.SUBST = SUBST;
            itemBck.PRECOVENST = PRECOVENST;
            itemBck.PRECOCOMIS = PRECOCOMIS;
            itemBck.PRECODESCAUT = PRECODESCAUT;
            itemBck.PRECOFATORDESC = PRECOFATORDESC;
            itemBck.ID_KITPROM = ID_KITPROM;
            itemBck.ID_CLIDSCGPRD = ID_CLIDSCGPRD;
            itemBck.CONTROLAFLEX = CONTROLAFLEX;
            itemBck.CONTROLAFLEXTROCA = CONTROLAFLEXTROCA;
            itemBck.CONTROLAFLEXBONIF = CONTROLAFLEXBONIF;
            itemBck.CONTROLAFLEXCOMODATO = CONTROLAFLEXCOMODATO;
            itemBck.CONTROLAFLEXBRINDE = CONTROLAFLEXBRINDE;
            itemBck.ID_PRODGRPDESC = ID_PRODGRPDESC;
            itemBck.QNTKIT = QNTKIT;
            itemBck.CONTROLAFLEXKIT = CONTROLAFLEXKIT;
            itemBck.ID_PRODORIGEM = ID_PRODORIGEM;
            itemBck.ID_PRODGRUPO = ID_PRODGRUPO;
            itemBck.ID_MARCA = ID_MARCA;
            itemBck.PRECOTAB_ORIGINAL = PRECOTABORIGINAL;
            itemBck.PRECOFLEX = PRECOFLEX;
            itemBck.DESCCLI = DESCCLI;
            // Copies grade quantities from index 1 upward into the new item's own QNTGRADE array;
            // index 0 is not copied, and a null QNTGRADE copies nothing. Each index copied must
            // also exist in itemBck.QNTGRADE, or the assignment throws IndexOutOfRangeException.
            for (int i = 1; (QNTGRADE != null) && (i < QNTGRADE.Length); i++)
            {
                itemBck.QNTGRADE[i] = QNTGRADE[i];
            }
            itemBck.ID_ESTOQUELOC = ID_ESTOQUELOC;

            // variaveis do Pedido
            itemBck.ID_REPRES = ID_REPRES;
            // ID_COND_PGTO, FATPROG_ANOMES, DATAFAT, ID_PORTADOR, DATASEMANAFAT, ID_VENDEDOR,
            // ID_SUPERVISOR, ID_CLIENTE, PEDIDO_OBS and ORDEMC are read from A.S.Instance at the
            // moment the line is added. A null Condicao, Portador, Vendedor, Supervisor or Cliente
            // is stored as Guid.Empty.
            itemBck.ID_COND_PGTO = A.S.Instance.OpcoesDeFaturamento.Condicao?.COND_PGTO_ID ?? default(Guid);
            itemBck.FATPROG_ANOMES = A.S.Instance.OpcoesDeFaturamento.AnoMes;
            itemBck.DATAFAT = A.S.Instance.OpcoesDeFaturamento.Data;
            itemBck.ID_PORTADOR = A.S.Instance.OpcoesDeFaturamento.Portador?.PORTADOR_ID ?? default(Guid);
            itemBck.DATASEMANAFAT = A.S.Instance.OpcoesDeFaturamento.Semana;
            itemBck.ID_VENDEDOR = A.S.Instance.Vendedor?.VENDEDOR_ID ?? default(Guid);
            itemBck.ID_SUPERVISOR = A.S.Instance.Supervisor?.SUPERVISOR_ID ?? default(Guid);
            itemBck.ID_CLIENTE = A.S.Instance.Cliente?.CLIENTE_ID ?? default(Guid);
            itemBck.PEDIDO_OBS = A.S.Instance.Observacoes;
            itemBck.ORDEMC = A.S.Instance.OrdemDeCompra;
            // Add raises the recalculation flag and, when the new line's PEDPRODBCK_ID is
            // Guid.Empty, writes its backup row and stores that row's id on the line.
            Add(itemBck);
            s = aka.bje.Dd();
            return true;
        }

        /// <summary>
        /// Pairs one RetornoValidaProduto code with up to three extra values whose meaning depends
        /// on the code. validaProduto fills them only for these codes:
        /// ERR_BLOQUEIOFABRICACOMFABRICA gets the product's ID_REPRES and the id returned by
        /// GetBlockedRepres; ERR_KITPROMOCIONAL_PRECOFECHADO gets the expected kit price; the two
        /// kit quantity codes get QNTMIN; ERR_ACRESCIMOMAIORQUEPERMITIDO gets the positive increase
        /// limit; and ERR_DESCONTOMAIORQUEPERMITIDO gets the client, product and combined discount
        /// limits. Every other code leaves all three null.
        /// </summary>
        public class ValidaProdutoResult
        {
            public ValidaProdutoResult(RetornoValidaProduto v, object ParamRet1 = null, object ParamRet2 = null, object ParamRet3 = null)
            {
                Retorno = v;
                this.ParamRet1 = ParamRet1;
                this.ParamRet2 = ParamRet2;
                this.ParamRet3 = ParamRet3;
            }
            public RetornoValidaProduto Retorno { get; set; }
            public object ParamRet1 { get; set; }
            public object ParamRet2 { get; set; }
            public object ParamRet3 { get; set; }
        }

        /// <summary>
        /// The results the price list's add step (a.PedidoListaPrecosViewModel.z) switches on. The ones it handles in its
        /// own way are the validator's codes under the names it gives them; its other cases name
        /// results this validator does not give, and any code without a name here is shown with
        /// its PedidoErros message.
        /// </summary>
        public enum ValidaProdutoResultRetorno
        {
            /// <summary>
            /// Each alias takes the integer value of the RetornoValidaProduto code it names, so a
            /// code returned by validaProduto can be cast to this enum and compared directly.
            /// </summary>
            ERROR = RetornoValidaProduto.ERR_INDEFINIDO,
            EXISTENTE = RetornoValidaProduto.ALT_INCLUSAODEITENSCOMQUANTIDADEZERO,
            QTDZERO = RetornoValidaProduto.ERR_INCLUSAODEITENSCOMQUANTIDADEZERO,
            TABELAZERO = RetornoValidaProduto.ERR_TABPRECOINEXISTENTE,
            ESTOQUEINDISPONIVEL = RetornoValidaProduto.ERR_CONFEREESTOQUE,
            PRENCONFESTOQUE = RetornoValidaProduto.ALT_CONFEREESTOQUE,
            ESTOQUEINDISPONIVELEMB = RetornoValidaProduto.ERR_EMBALAGEMFECHADA,
            PRENCONF = RetornoValidaProduto.ALT_VALORFINALZERO,
            VALORNETOQTD = RetornoValidaProduto.ERR_DESCONTOMAIORQUEPERMITIDO,
            SUBSTITUIDUPLICA = RetornoValidaProduto.ALT_PRODUTOJAINCLUSO,
            /// <summary>
            /// EXCECAO is fixed at 100 and each following member takes the next integer, so
            /// ACIMALIMITEDESC is 101 and PERCENTUAL is 102, and so on to CUUMBONELIMIT.
            /// </summary>
            EXCECAO = 100, ACIMALIMITEDESC, PERCENTUAL, COEFICIENTE, ESTOQUEINDISPONIVELLIMITE, ESTOQUEINDISPONIVELEMBLIMITE,
            ESTOQUEINDISPONIVELLIMITE2, ESTOQUEINDISPONIVELEMBLIMITE2, GRUPFLEXOBRIG, GRUPREPOBRIG, NOVOFLEX, ABAIXOMINIMO,
            ACIMAMAXIMO, MULTIPLO, VALORMINIMO, VALORNETO, VALORNETOQTDZERO, CFP, GRUPMARCAOBRIG, AGRUPFAMILIAOBRIG, QTDGZLIMIT,
            GRUPPROFOBRIG, DTENTGZLIMIT, KITQUANTIDADE, NRLOTEOBG, NRNOTAOBG, SERIEFLEX, GRUPLOCALOBRIG, PRGZOBG, CUUMVENDELIMIT,
            CUUMBONELIMIT
        }

        /// <summary>
        /// Runs the product checks in a fixed order and returns every problem found, not just the
        /// first; an array holding only ERR_OK means nothing applied. ValidacoesAIgnorar works as a
        /// resume point: each numbered stage runs only while the counter is below its number and
        /// then lifts the counter to it. Passing n therefore skips every stage numbered n or lower;
        /// for example, passing 14 skips everything up to the OptMaxItemPed stage and starts at the
        /// quantity check. Results appear in stage order, which matters to callers that read only
        /// the first one.
        /// </summary>
        internal ValidaProdutoResult [] validaProduto(commerce.ViewModels.Produto Produto,
                                                    int ValidacoesAIgnorar,
                                                    decimal QUANTIDADE, 
                                                    decimal PRECOUNIT, 
                                                    decimal PRECOVEN, 
                                                    Guid ID_GRADE,
                                                    decimal DESCABS, decimal DESC1, 
                                                    decimal DESC2, decimal DESC3, 
                                                    decimal DESC4, decimal DESC5, 
                                                    decimal DESC6, decimal DESC7, 
                                                    decimal DESC8, decimal DESC9, 
                                                    decimal DESC10, Guid ID_PEDPRODOPERACAO, 
                                                    decimal QNTATEND, decimal MULT, 
                                                    string CODPROMO,
                                                    decimal BONIF, string OBS, 
                                                    decimal SUBST, decimal PRECOVENST, 
                                                    commerce.DB.KITPROM KITPROM,
                                                    Guid ID_PRODGRPDESC)
        {
            List<ValidaProdutoResult> ret = new List<ValidaProdutoResult>();
            // The connection is used only for the kit tables read inside the kit stage, under the
            // lock taken there.
            commerce.Infrastructure.SQLite.SQLiteConnectionWithLock cn = Util.Database.GetConnection(false);
            // bStart records that a REQUISITO kit row has already been applied for a Venda line,
            // and bOk that a BENEFICIO kit row has already matched this operation. Once set, each
            // stays true, so only the first row of each kind counts across all four kit tables.
            bool bStart = false;
            bool bOk = false;
            // Called before any check, with this quantity and kit id. PrecoTab, PrecoQntMax,
            // PrecoDescMax, PrecoAcresMax and the other Preco values used below are read after
            // this call.
            Produto.LoadEstatisticas(QUANTIDADE, KITPROM?.KITPROM_ID ?? Guid.Empty);

            // Stages 1 to 7 run seven of the eight produtosBloqueados() rules that AdicionaProduto
            // applies (all except IsProductGroupBonusByClient), each adding its own ERR_BLOQUEIO
            // code. Here they run for kit lines as well, because LIBERAKITFECHADO is not
            // consulted.
            if (ValidacoesAIgnorar < 1) {
                if (A.S.Instance.produtosBloqueados().IsProductGroupBonusByActivityBranchByClient(Produto.ID_PRODGRUPO)) {
                    ret.Add(new ValidaProdutoResult(RetornoValidaProduto.ERR_BLOQUEIOPRODGRUPORAMOATIV));
                }
                ValidacoesAIgnorar = 1;
            }

            if (ValidacoesAIgnorar < 2) {
                if (A.S.Instance.produtosBloqueados().IsProductGroupBonusByActivityBranchByClientSubGrupos(Produto.ID_PRODSUBGRP)) {
                    ret.Add(new ValidaProdutoResult(RetornoValidaProduto.ERR_BLOQUEIOPRODSUBGRUPORAMOATIV));
                }
                ValidacoesAIgnorar = 2;
            }

            if (ValidacoesAIgnorar < 3) {
                if (A.S.Instance.produtosBloqueados().IsProductGroupBonusByActivityBranchByClientProdutos(Produto.PRODUTO_ID)) {
                    ret.Add(new ValidaProdutoResult(RetornoValidaProduto.ERR_BLOQUEIOPRODUTORAMOATIV));
                }
                ValidacoesAIgnorar = 3;
            }

            if (ValidacoesAIgnorar < 4) {
                if (A.S.Instance.produtosBloqueados().IsProductGroupConceptBonusByClient(Produto.ID_PRODGRUPO)) {
                    ret.Add(new ValidaProdutoResult(RetornoValidaProduto.ERR_BLOQUEIOPRODGRUPOCONCEITO));
                }
                ValidacoesAIgnorar = 4;
            }

            if (ValidacoesAIgnorar < 5) {
                if (A.S.Instance.produtosBloqueados().IsProductGroupConceptBonusByClientSubGrupos(Produto.ID_PRODSUBGRP)) {
                    ret.Add(new ValidaProdutoResult(RetornoValidaProduto.ERR_BLOQUEIOPRODSUBGRUPOCONCEITO));
                }
                ValidacoesAIgnorar = 5;
            }

            if (ValidacoesAIgnorar < 6) {
                if (A.S.Instance.produtosBloqueados().IsProductGroupConceptBonusByClientProdutos(Produto.PRODUTO_ID)) {
                    ret.Add(new ValidaProdutoResult(RetornoValidaProduto.ERR_BLOQUEIOPRODUTOCONCEITO));
                }
                ValidacoesAIgnorar = 6;
            }

            if (ValidacoesAIgnorar < 7) {
                if (A.S.Instance.produtosBloqueados().IsProductGroupBonusByProvenanceProducts(Produto.PRODUTO_ID)) {
                    ret.Add(new ValidaProdutoResult(RetornoValidaProduto.ERR_BLOQUEIOPRODUTOCLIENTE));
                }
                ValidacoesAIgnorar = 7;
            }

            Guid ReprProdBloqProdFabrica;
            // Stage 8 runs only when HasRepresBlocks is true. GetBlockedRepres checks the
            // product's ID_REPRES at the current EstoqueLocal, and on a hit the id it returns is
            // carried as ParamRet2. This stage does not raise the counter.
            if ((A.S.Instance.produtosBloqueados().HasRepresBlocks) && (ValidacoesAIgnorar < 8)) {

                if (A.S.Instance.produtosBloqueados().GetBlockedRepres(A.S.Instance.estoque().EstoqueLocal, Produto.ID_REPRES, out ReprProdBloqProdFabrica)) {
                    ret.Add(new ValidaProdutoResult(RetornoValidaProduto.ERR_BLOQUEIOFABRICACOMFABRICA, Produto.ID_REPRES, ReprProdBloqProdFabrica));
                }
            }
            Guid ReprBloqProdFabrica;
            if ((A.S.Instance.produtosBloqueados().HasGroupsBlocks) && (ValidacoesAIgnorar < 9)) {

                if (A.S.Instance.produtosBloqueados().GetBlockedGroup(A.S.Instance.estoque().EstoqueLocal, Produto.ID_PRODGRUPO, out ReprBloqProdFabrica)) {
                    ValidacoesAIgnorar = 9;
                }
            }

            // Stage 10 applies only when OptPedido_SepararPorRepres and OptMultiRepres_IncDif are
            // both off. Once the order has lines, a product whose ID_REPRES is set and differs
            // from a non-empty A.S.Instance.IDRepres is refused. An empty order, or an empty id on
            // either side, passes.
            if ((!A.S.Instance.parEmpresa().OptPedido_SepararPorRepres) && (ValidacoesAIgnorar < 10)) {

                if ((!A.S.Instance.parEmpresa().OptMultiRepres_IncDif) && (A.S.Instance.pedido().Count > 0)
                && Produto.ID_REPRES != Guid.Empty && A.S.Instance.IDRepres != Guid.Empty && A.S.Instance.IDRepres != Produto.ID_REPRES) {
                    ret.Add(new ValidaProdutoResult(RetornoValidaProduto.ERR_BLOQUEIOMULTIPLASFABRICAS));
                }
                ValidacoesAIgnorar = 10;
            }

            // Stage 11 applies the same ID_PRODGRPESP rule as AdicionaProduto, but it compares
            // against Produto.ID_PRODGRPESP and records ERR_BLOQUEIOMULTIPLOSGRUPOSESPECIAIS
            // instead of stopping.
            if (ValidacoesAIgnorar < 11) {
                if (!(A.S.Instance.parEmpresa().OptPedido_PermMultGrpEsp)) {
                    if (!(A.S.Instance.parEmpresa().OptPedido_PermPrdSemGrpEsp && (Produto.ID_PRODGRPESP == Guid.Empty))) {
                        if ((from p in A.S.Instance.pedido() where ((p.ID_PRODGRPESP != Guid.Empty) && (p.ID_PRODGRPESP != Produto.ID_PRODGRPESP)) select p).Count() > 0) {
                            ret.Add(new ValidaProdutoResult(RetornoValidaProduto.ERR_BLOQUEIOMULTIPLOSGRUPOSESPECIAIS));
                        }
                    }
                }
                ValidacoesAIgnorar = 11;
            }

            // Stage 13 flags a product without TemPreco. The later price stages still run and
            // compare against its PrecoTab.
            if (ValidacoesAIgnorar < 13) {
                if (!Produto.TemPreco) {
                    ret.Add(new ValidaProdutoResult(RetornoValidaProduto.ERR_TABPRECOINEXISTENTE));
                }
                ValidacoesAIgnorar = 13;
            }

            // Stage 14 compares the current line count with OptMaxItemPed. With a maximum of 30,
            // the 31st product is refused once 30 lines exist; with a maximum of 0, every product
            // is refused.
            if (ValidacoesAIgnorar < 14) {
                if (A.S.Instance.pedido().Count >= A.S.Instance.parEmpresa().OptMaxItemPed) {
                    ret.Add(new ValidaProdutoResult(RetornoValidaProduto.ERR_NUMEROMAXIMODEPRODUTOSPORPEDIDO));
                }
                ValidacoesAIgnorar = 14;
            }

            if (ValidacoesAIgnorar < 15) {
                // Stage 15 treats anything up to 0.0001 as zero: 0.0001 is flagged and 0.0002 is
                // not. With OptPedido_QuantZero on, the ALT_ form of the code is added instead of
                // the ERR_ form.
                if (QUANTIDADE <= new decimal(.0001)) {
                    if (A.S.Instance.parEmpresa().OptPedido_QuantZero) {
                        ret.Add(new ValidaProdutoResult(RetornoValidaProduto.ALT_INCLUSAODEITENSCOMQUANTIDADEZERO));
                    } else {
                        ret.Add(new ValidaProdutoResult(RetornoValidaProduto.ERR_INCLUSAODEITENSCOMQUANTIDADEZERO));
                    }
                }
                ValidacoesAIgnorar = 15;
            }

            if (ValidacoesAIgnorar < 16) {
                // Stage 16 flags a product whose ATRIB equals exactly 1; any other value passes.
                if (Produto.ATRIB == 1) {
                    ret.Add(new ValidaProdutoResult(RetornoValidaProduto.ERR_PRODUTOBLOQUEADO));
                }
                ValidacoesAIgnorar = 16;
            }

            if (ValidacoesAIgnorar < 17) {
                // Stage 17 allows the quantity to equal PrecoQntMax but not to exceed it.
                if (QUANTIDADE > Produto.PrecoQntMax) {
                    ret.Add(new ValidaProdutoResult(RetornoValidaProduto.ERR_QUANTIDADEMAIORQUEPERMITIDOEMTABPRECO));
                }
                ValidacoesAIgnorar = 17;
            }

            if (ValidacoesAIgnorar < 18) {
                // Stage 18 is skipped for products with Estoque_NaoConferir set. Otherwise the
                // quantity is compared with the stock read for the current EstoqueLocal. When
                // OptEstoque_AlertarEstoque and OptEstoque_ConferirEstoque are both on, only the
                // ALT_ code is added; with neither on, a quantity above stock adds nothing.
                if (!Produto.Estoque_NaoConferir) {
                    decimal EstoqueLocalAtual = A.S.Instance.estoque().leEstoque(Produto.PRODUTO_ID, A.S.Instance.estoque().EstoqueLocal);
                    {
                        if (QUANTIDADE > EstoqueLocalAtual) {
                            if (A.S.Instance.parEmpresa().OptEstoque_AlertarEstoque) {
                                ret.Add(new ValidaProdutoResult(RetornoValidaProduto.ALT_CONFEREESTOQUE));
                            } else if (A.S.Instance.parEmpresa().OptEstoque_ConferirEstoque) {
                                ret.Add(new ValidaProdutoResult(RetornoValidaProduto.ERR_CONFEREESTOQUE));
                            }
                        }
                    }
                }
                ValidacoesAIgnorar = 18;
            }

            if (ValidacoesAIgnorar < 19) {
                int EMBFECHVENDA = Produto.PrecoAtributo;
                bool PROD_EMBFECHADA = false;
                decimal EMBALAGEM = 0;
                // Closed-package checking always applies to Operacao.Venda, and to Troca,
                // Bonificacao, Comodato or Brinde only when that operation's UsarEmbFechada option
                // is on. Any other operation id leaves PROD_EMBFECHADA false, so the stage passes.
                // A product counts as closed-package when EMBFECHADA is set or PrecoAtributo
                // equals 1.
                if ((ID_PEDPRODOPERACAO == Operacao.Venda) ||
                    ((ID_PEDPRODOPERACAO == Operacao.Troca) && A.S.Instance.parEmpresa().OptTroca_UsarEmbFechada) ||
                    ((ID_PEDPRODOPERACAO == Operacao.Bonificacao) && A.S.Instance.parEmpresa().OptBonif_UsarEmbFechada) ||
                    ((ID_PEDPRODOPERACAO == Operacao.Comodato) && A.S.Instance.parEmpresa().OptComodato_UsarEmbFechada) ||
                    ((ID_PEDPRODOPERACAO == Operacao.Brinde) && A.S.Instance.parEmpresa().OptBrinde_UsarEmbFechada)) {
                    PROD_EMBFECHADA = ((Produto.EMBFECHADA || (EMBFECHVENDA == 1)));
                }

                if (PROD_EMBFECHADA) {
                    // EMBALAGEM stays 0 unless closed-package applies, and in that case the check
                    // below is skipped anyway.
                    EMBALAGEM = Produto.EMBALAGEM;
                }

                // An EMBALAGEM whose whole part is 0 becomes 1 so the modulo below never divides by zero, and every
                // whole quantity then passes. Both sides are cast to int, which drops fractions.
                // With EMBALAGEM 6, 12.5 passes because 12 % 6 == 0, and 13 fails.
                if (PROD_EMBFECHADA) {
                    if ((int)EMBALAGEM == 0) {
                        EMBALAGEM = 1;
                    }
                    if (((int)QUANTIDADE % (int)EMBALAGEM) != 0) {
                        ret.Add(new ValidaProdutoResult(RetornoValidaProduto.ERR_EMBALAGEMFECHADA));
                    }
                }
                ValidacoesAIgnorar = 19;
            }

            if (ValidacoesAIgnorar < 20) {
                // Stage 20 applies only to Operacao.Venda: a PRECOVEN below 0.01 is flagged, as
                // ALT_ when OptPedido_PermSubtotalZero is on and as ERR_ otherwise. A PRECOVEN of
                // exactly 0.01 passes.
                if ((ID_PEDPRODOPERACAO == Operacao.Venda) && (PRECOVEN < new decimal(.01))) {
                    if (A.S.Instance.parEmpresa().OptPedido_PermSubtotalZero) {
                        ret.Add(new ValidaProdutoResult(RetornoValidaProduto.ALT_VALORFINALZERO));
                    } else {
                        ret.Add(new ValidaProdutoResult(RetornoValidaProduto.ERR_VALORFINALZERO));
                    }
                }
                ValidacoesAIgnorar = 20;
            }

            if (ValidacoesAIgnorar < 21) {
                // Stage 21 allows 0.00009 of slack above the table price. With PrecoTab 10.00, a
                // unit price of 10.00005 passes, while 10.0001 is flagged when the operation's
                // PermiteAcrescimo option is off. Operation ids other than the five listed never
                // trigger it.
                if (PRECOUNIT > (Produto.PrecoTab + new decimal(.00009))) {
                    if (((ID_PEDPRODOPERACAO == Operacao.Venda) && !A.S.Instance.parEmpresa().OptEditarPreco_PermiteAcrescimo) ||
                        ((ID_PEDPRODOPERACAO == Operacao.Troca) && !A.S.Instance.parEmpresa().OptTroca_PermiteAcrescimo) ||
                        ((ID_PEDPRODOPERACAO == Operacao.Bonificacao) && !A.S.Instance.parEmpresa().OptBonif_PermiteAcrescimo) ||
                        ((ID_PEDPRODOPERACAO == Operacao.Comodato) && !A.S.Instance.parEmpresa().OptComodato_PermiteAcrescimo) ||
                        ((ID_PEDPRODOPERACAO == Operacao.Brinde) && !A.S.Instance.parEmpresa().OptBrinde_PermiteAcrescimo)) {
                        ret.Add(new ValidaProdutoResult(RetornoValidaProduto.ERR_PERMITEACRESCIMO));
                    }
                }
                ValidacoesAIgnorar = 21;
            }

            if (ValidacoesAIgnorar < 22) {
                // Stage 22 has no slack: any unit price below PrecoTab is flagged when the
                // operation's PermiteDesconto option is off.
                if (PRECOUNIT < Produto.PrecoTab) {
                    if (((ID_PEDPRODOPERACAO == Operacao.Venda) && !A.S.Instance.parEmpresa().OptEditarPreco_PermiteDesconto) ||
                        ((ID_PEDPRODOPERACAO == Operacao.Troca) && !A.S.Instance.parEmpresa().OptTroca_PermiteDesconto) ||
                        ((ID_PEDPRODOPERACAO == Operacao.Bonificacao) && !A.S.Instance.parEmpresa().OptBonif_PermiteDesconto) ||
                        ((ID_PEDPRODOPERACAO == Operacao.Comodato) && !A.S.Instance.parEmpresa().OptComodato_PermiteDesconto) ||
                        ((ID_PEDPRODOPERACAO == Operacao.Brinde) && !A.S.Instance.parEmpresa().OptBrinde_PermiteDesconto)) {
                        ret.Add(new ValidaProdutoResult(RetornoValidaProduto.ERR_PERMITEDESCONTO));
                    }
                }
                ValidacoesAIgnorar = 22;
            }



            // The per-operation block flags are set here. The Venda flag is always the product's
            // BloqueadoVenda. For the other four operations, the product's own flag is used only
            // when either the OptEditarPreco_Permite or the OptPedido_Usar option for that
            // operation is on; otherwise the operation counts as blocked. A kit BENEFICIO row
            // below can clear one of these flags before stage 25 reads them.
            bool PROD_BLOQUEIOVENDA = Produto.BloqueadoVenda;
            bool PROD_BLOQUEIOPARATROCA;
            bool PROD_BLOQUEIOPARABONIFICACAO;
            bool PROD_BLOQUEIOPARACOMODATO;
            bool PROD_BLOQUEIOPARABRINDE;
            PROD_BLOQUEIOPARATROCA = (A.S.Instance.parEmpresa().OptEditarPreco_PermiteTroca || A.S.Instance.parEmpresa().OptPedido_UsarTroca) ? Produto.BloqueadoTroca : true;
            PROD_BLOQUEIOPARABONIFICACAO = (A.S.Instance.parEmpresa().OptEditarPreco_PermiteBonif || A.S.Instance.parEmpresa().OptPedido_UsarBonif) ? Produto.BloqueadoBonificacao : true;
            PROD_BLOQUEIOPARACOMODATO = (A.S.Instance.parEmpresa().OptEditarPreco_PermiteComodato || A.S.Instance.parEmpresa().OptPedido_UsarComodato) ? Produto.BloqueadoComodato : true;
            PROD_BLOQUEIOPARABRINDE = (A.S.Instance.parEmpresa().OptEditarPreco_PermiteBrinde || A.S.Instance.parEmpresa().OptPedido_UsarBrinde) ? Produto.BloqueadoBrinde : true;

            // -1 means no kit limit was found. The limit section after the kit stage then falls
            // back to Produto.PrecoDescMax and PrecoAcresMax.
            decimal kitProm_DescMax = -1;
            decimal kitProm_AcresMax = -1;

            // The kit stage runs only with OptEdtPreco_KitProm on and a KITPROM given, and unlike
            // the numbered stages it is not skipped by the counter; only its QNTMIN and not-in-kit
            // results check for a counter below 23. It reads the kit rows that match the product
            // by ID_PRODGRUPO, subgroup, special-group id and PRODUTO_ID, all under one connection
            // lock.
            if (A.S.Instance.parEmpresa().OptEdtPreco_KitProm) {
                if (KITPROM != null) {
                    List<KITPROMITM> _lstKITPROMITM;
                    List<KITPROMITMGRP> _lstKITPROMITMGRP;
                    List<KITPROMITMSGRP> _lstKITPROMITMSGRP;
                    List<KITPROMITMGRPESP> _lstKITPROMITMGRESP;
                    using (cn.Lock(aka.bje.aBM())) {
                        _lstKITPROMITM = cn.Table<KITPROMITM>().Where(p => (p.ID_KITPROM == KITPROM.KITPROM_ID) && p.ID_PRODUTO == Produto.PRODUTO_ID).ToList();
                        _lstKITPROMITMGRP = cn.Table<KITPROMITMGRP>().Where(p => (p.ID_KITPROM == KITPROM.KITPROM_ID) && p.ID_PRODGRUPO == Produto.ID_PRODGRUPO).ToList();
                        _lstKITPROMITMSGRP = cn.Table<KITPROMITMSGRP>().Where(p => (p.ID_KITPROM == KITPROM.KITPROM_ID) && p.ID_PRODSUBGRUPO == Produto.ID_PRODSUBGRP).ToList();
                        _lstKITPROMITMGRESP = cn.Table<KITPROMITMGRPESP>().Where(p => (p.ID_KITPROM == KITPROM.KITPROM_ID) && p.ID_PRODGRUPOESP == Produto.ID_PRODGRPESP).ToList();
                    }

                    // The four lists are scanned in a fixed order: group, subgroup, ID_PRODGRPESP,
                    // then product. The first REQUISITO row on a Venda line and the first
                    // BENEFICIO row for the line's operation therefore decide the outcome. A
                    // product row counts only when no earlier list already supplied a row of that
                    // kind.
                    bOk = false;
                    bStart = false;
                    foreach (commerce.DB.KITPROMITMGRP item in _lstKITPROMITMGRP) {
                        if (item.REQUISITO && (ID_PEDPRODOPERACAO == Operacao.Venda) && (bStart == false)) {
                            bStart = true;

                            // Kit types 1 and 3 fix the unit price. With a DESCMAX, the price is
                            // PrecoTab less that percent, rounded up to the cent: PrecoTab 9.99
                            // with DESCMAX 15 gives 8.4915, which floors to 8.49, so the price
                            // becomes 8.50. Otherwise, with an ACRESMAX, it is PrecoTab plus that
                            // percent, rounded down: 9.99 with 5 gives 10.4895, which becomes
                            // 10.48. With neither set, it is PrecoTab itself.
                            if ((KITPROM.TIPO == 1) || (KITPROM.TIPO == 3)) {
                                decimal PrecoKitProm;
                                decimal DescMax;
                                decimal AcresMax;
                                DescMax = item.DESCMAX;
                                AcresMax = item.ACRESMAX;
                                if (DescMax != 0) {
                                    PrecoKitProm = ((1 - (DescMax / 100)) * (Produto.PrecoTab));

                                    if (PrecoKitProm > Math.Floor(PrecoKitProm * 100) / 100) {
                                        PrecoKitProm = (Math.Floor(PrecoKitProm * 100) / 100) + .01M;
                                    }
                                } else if (AcresMax != 0) {
                                    PrecoKitProm = ((1 + (AcresMax / 100)) * (Produto.PrecoTab));
                                    PrecoKitProm = Math.Floor(PrecoKitProm * 100) / 100;
                                } else {
                                    PrecoKitProm = (Produto.PrecoTab);
                                }
                                // The unit price must match the kit price within 0.00001 either
                                // way; on a mismatch the expected price is carried as ParamRet1.
                                if ((PRECOUNIT > PrecoKitProm + .00001M) || (PRECOUNIT < PrecoKitProm - .00001M)) {
                                    ret.Add(new ValidaProdutoResult(RetornoValidaProduto.ERR_KITPROMOCIONAL_PRECOFECHADO, PrecoKitProm));
                                }
                            }
                        }

                        // The first BENEFICIO row for the line's own operation clears that
                        // operation's block flag. It also supplies DESCMAX and ACRESMAX, which the
                        // limit section uses for product limits instead of the product's own
                        // values.
                        if (item.BENEFICIO && item.ID_PEDPRODOPERACAO == ID_PEDPRODOPERACAO && bOk == false) {

                            if (item.ID_PEDPRODOPERACAO == Operacao.Venda) {
                                PROD_BLOQUEIOVENDA = false;
                            } else if (item.ID_PEDPRODOPERACAO == Operacao.Troca) {
                                PROD_BLOQUEIOPARATROCA = false;
                            } else if (item.ID_PEDPRODOPERACAO == Operacao.Bonificacao) {
                                PROD_BLOQUEIOPARABONIFICACAO = false;
                            } else if (item.ID_PEDPRODOPERACAO == Operacao.Comodato) {

                                PROD_BLOQUEIOPARACOMODATO = false;
                            } else if (item.ID_PEDPRODOPERACAO == Operacao.Brinde) {
                                PROD_BLOQUEIOPARABRINDE = false;

                            }
                            bOk = true;
                            kitProm_DescMax = item.DESCMAX;
                            kitProm_AcresMax = item.ACRESMAX;

                        }
                    }
                    // The same REQUISITO and BENEFICIO rules, applied to the kit's subgroup rows.
                    // Because bStart and bOk carry over from the group loop, a group row that
                    // already matched wins.
                    foreach (commerce.DB.KITPROMITMSGRP item in _lstKITPROMITMSGRP) {
                        if (item.REQUISITO && (ID_PEDPRODOPERACAO == Operacao.Venda) && (bStart == false)) {
                            bStart = true;

                            if ((KITPROM.TIPO == 1) || (KITPROM.TIPO == 3)) {
                                decimal PrecoKitProm;
                                decimal DescMax;
                                decimal AcresMax;
                                DescMax = item.DESCMAX;
                                AcresMax = item.ACRESMAX;
                                if (DescMax != 0) {
                                    PrecoKitProm = ((1 - (DescMax / 100)) * (Produto.PrecoTab));

                                    if (PrecoKitProm > Math.Floor(PrecoKitProm * 100) / 100) {
                                        PrecoKitProm = (Math.Floor(PrecoKitProm * 100) / 100) + .01M;
                                    }
                                } else if (AcresMax != 0) {
                                    PrecoKitProm = ((1 + (AcresMax / 100)) * (Produto.PrecoTab));
                                    PrecoKitProm = Math.Floor(PrecoKitProm * 100) / 100;
                                } else {
                                    PrecoKitProm = (Produto.PrecoTab);
                                }
                                if ((PRECOUNIT > PrecoKitProm + .00001M) || (PRECOUNIT < PrecoKitProm - .00001M)) {
                                    ret.Add(new ValidaProdutoResult(RetornoValidaProduto.ERR_KITPROMOCIONAL_PRECOFECHADO, PrecoKitProm));
                                }
                            }
                        }

                        if (item.BENEFICIO && item.ID_PEDPRODOPERACAO == ID_PEDPRODOPERACAO && bOk == false) {

                            if (item.ID_PEDPRODOPERACAO == Operacao.Venda) {
                                PROD_BLOQUEIOVENDA = false;
                            } else if (item.ID_PEDPRODOPERACAO == Operacao.Troca) {
                                PROD_BLOQUEIOPARATROCA = false;
                            } else if (item.ID_PEDPRODOPERACAO == Operacao.Bonificacao) {
                                PROD_BLOQUEIOPARABONIFICACAO = false;
                            } else if (item.ID_PEDPRODOPERACAO == Operacao.Comodato) {

                                PROD_BLOQUEIOPARACOMODATO = false;
                            } else if (item.ID_PEDPRODOPERACAO == Operacao.Brinde) {
                                PROD_BLOQUEIOPARABRINDE = false;

                            }
                            bOk = true;
                            kitProm_DescMax = item.DESCMAX;
                            kitProm_AcresMax = item.ACRESMAX;
                        }
                    }
                    // The same rules again, applied to the kit's ID_PRODGRPESP rows.
                    foreach (commerce.DB.KITPROMITMGRPESP item in _lstKITPROMITMGRESP) {
                        if (item.REQUISITO && (ID_PEDPRODOPERACAO == Operacao.Venda) && (bStart == false)) {
                            bStart = true;

                            if ((KITPROM.TIPO == 1) || (KITPROM.TIPO == 3)) {
                                decimal PrecoKitProm;
                                decimal DescMax;
                                decimal AcresMax;
                                DescMax = item.DESCMAX;
                                AcresMax = item.ACRESMAX;
                                if (DescMax != 0) {
                                    PrecoKitProm = ((1 - (DescMax / 100)) * (Produto.PrecoTab));

                                    if (PrecoKitProm > Math.Floor(PrecoKitProm * 100) / 100) {
                                        PrecoKitProm = (Math.Floor(PrecoKitProm * 100) / 100) + .01M;
                                    }
                                } else if (AcresMax != 0) {
                                    PrecoKitProm = ((1 + (AcresMax / 100)) * (Produto.PrecoTab));
                                    PrecoKitProm = Math.Floor(PrecoKitProm * 100) / 100;
                                } else {
                                    PrecoKitProm = (Produto.PrecoTab);
                                }
                                if ((PRECOUNIT > PrecoKitProm + .00001M) || (PRECOUNIT < PrecoKitProm - .00001M)) {
                                    ret.Add(new ValidaProdutoResult(RetornoValidaProduto.ERR_KITPROMOCIONAL_PRECOFECHADO, PrecoKitProm));
                                }
                            }
                        }

                        if (item.BENEFICIO && item.ID_PEDPRODOPERACAO == ID_PEDPRODOPERACAO && bOk == false) {

                            if (item.ID_PEDPRODOPERACAO == Operacao.Venda) {
                                PROD_BLOQUEIOVENDA = false;
                            } else if (item.ID_PEDPRODOPERACAO == Operacao.Troca) {
                                PROD_BLOQUEIOPARATROCA = false;
                            } else if (item.ID_PEDPRODOPERACAO == Operacao.Bonificacao) {
                                PROD_BLOQUEIOPARABONIFICACAO = false;
                            } else if (item.ID_PEDPRODOPERACAO == Operacao.Comodato) {

                                PROD_BLOQUEIOPARACOMODATO = false;
                            } else if (item.ID_PEDPRODOPERACAO == Operacao.Brinde) {
                                PROD_BLOQUEIOPARABRINDE = false;

                            }
                            bOk = true;
                            kitProm_DescMax = item.DESCMAX;
                            kitProm_AcresMax = item.ACRESMAX;
                        }
                    }
                    // Product rows add two quantity rules, checked only when this row is the first
                    // REQUISITO row on a Venda line. Any kit type except 2 needs at least QNTMIN,
                    // and this is reported only while the counter is below 23. Type 3 needs
                    // exactly QNTMIN, and this is reported regardless of the counter. A type 3
                    // line below QNTMIN therefore gets both codes.
                    foreach (commerce.DB.KITPROMITM item in _lstKITPROMITM) {
                        if (item.REQUISITO && (ID_PEDPRODOPERACAO == Operacao.Venda) && (bStart == false)) {
                            bStart = true;

                            if (!(KITPROM.TIPO == 2) && (item.QNTMIN > QUANTIDADE)) {
                                if (ValidacoesAIgnorar < 23) {
                                    ret.Add(new ValidaProdutoResult(RetornoValidaProduto.ERR_KITPROMOCIONAL_QUANTMINIMA, item.QNTMIN));
                                }
                            }

                            if ((KITPROM.TIPO == 3) && (item.QNTMIN != QUANTIDADE)) {
                                ret.Add(new ValidaProdutoResult(RetornoValidaProduto.ERR_KITPROMOCIONAL_QUANTNAOPERMITIDA, item.QNTMIN));
                            }

                            if ((KITPROM.TIPO == 1) || (KITPROM.TIPO == 3)) {
                                decimal PrecoKitProm;
                                decimal DescMax;
                                decimal AcresMax;
                                DescMax = item.DESCMAX;
                                AcresMax = item.ACRESMAX;
                                if (DescMax != 0) {
                                    PrecoKitProm = ((1 - (DescMax / 100)) * (Produto.PrecoTab));

                                    if (PrecoKitProm > Math.Floor(PrecoKitProm * 100) / 100) {
                                        PrecoKitProm = (Math.Floor(PrecoKitProm * 100) / 100) + .01M;
                                    }
                                } else if (AcresMax != 0) {
                                    PrecoKitProm = ((1 + (AcresMax / 100)) * (Produto.PrecoTab));
                                    PrecoKitProm = Math.Floor(PrecoKitProm * 100) / 100;
                                } else {
                                    PrecoKitProm = (Produto.PrecoTab);
                                }
                                if ((PRECOUNIT > PrecoKitProm + .00001M) || (PRECOUNIT < PrecoKitProm - .00001M)) {
                                    ret.Add(new ValidaProdutoResult(RetornoValidaProduto.ERR_KITPROMOCIONAL_PRECOFECHADO, PrecoKitProm));
                                }
                            }
                        }

                        if (item.BENEFICIO && item.ID_PEDPRODOPERACAO == ID_PEDPRODOPERACAO && bOk == false) {

                            if (item.ID_PEDPRODOPERACAO == Operacao.Venda) {
                                PROD_BLOQUEIOVENDA = false;
                            } else if (item.ID_PEDPRODOPERACAO == Operacao.Troca) {
                                PROD_BLOQUEIOPARATROCA = false;
                            } else if (item.ID_PEDPRODOPERACAO == Operacao.Bonificacao) {
                                PROD_BLOQUEIOPARABONIFICACAO = false;
                            } else if (item.ID_PEDPRODOPERACAO == Operacao.Comodato) {

                                PROD_BLOQUEIOPARACOMODATO = false;
                            } else if (item.ID_PEDPRODOPERACAO == Operacao.Brinde) {
                                PROD_BLOQUEIOPARABRINDE = false;

                            }
                            bOk = true;
                            kitProm_DescMax = item.DESCMAX;
                            kitProm_AcresMax = item.ACRESMAX;
                        }
                    }
                    // A product that met neither a REQUISITO row on a Venda line nor a BENEFICIO
                    // row for its operation is reported as ERR_KITPROMOCIONAL_PRODNAOPERTENCE.
                    // This includes a non-Venda line whose only kit rows are REQUISITO rows.
                    if ((!bStart) && (bOk == false)) {
                        if (ValidacoesAIgnorar < 23) {
                            ret.Add(new ValidaProdutoResult(RetornoValidaProduto.ERR_KITPROMOCIONAL_PRODNAOPERTENCE));
                        }
                    }

                    // The kit-level increase and discount permissions are checked only for the
                    // four non-Venda operations. A Venda kit line is bound by the fixed kit price
                    // above and by stages 21 and 22. Increases use the same 0.00009 slack as stage
                    // 21; discounts have none.
                    if (PRECOUNIT > (Produto.PrecoTab + new decimal(.00009))) {
                        if (((ID_PEDPRODOPERACAO == Operacao.Troca) && !A.S.Instance.parEmpresa().OptTroca_PermiteAcrescimoKitProm) ||
                            ((ID_PEDPRODOPERACAO == Operacao.Bonificacao) && !A.S.Instance.parEmpresa().OptBonif_PermiteAcrescimoKitProm) ||
                            ((ID_PEDPRODOPERACAO == Operacao.Comodato) && !A.S.Instance.parEmpresa().OptComodato_PermiteAcrescimoKitProm) ||
                            ((ID_PEDPRODOPERACAO == Operacao.Brinde) && !A.S.Instance.parEmpresa().OptBrinde_PermiteAcrescimoKitProm)) {
                            ret.Add(new ValidaProdutoResult(RetornoValidaProduto.ERR_KITPROMOCIONAL_PERMITEACRESCIMO));
                        }
                    }
                    if (PRECOUNIT < Produto.PrecoTab) {
                        if (((ID_PEDPRODOPERACAO == Operacao.Troca) && !A.S.Instance.parEmpresa().OptTroca_PermiteDescontoKitProm) ||
                            ((ID_PEDPRODOPERACAO == Operacao.Bonificacao) && !A.S.Instance.parEmpresa().OptBonif_PermiteDescontoKitProm) ||
                            ((ID_PEDPRODOPERACAO == Operacao.Comodato) && !A.S.Instance.parEmpresa().OptComodato_PermiteDescontoKitProm) ||
                            ((ID_PEDPRODOPERACAO == Operacao.Brinde) && !A.S.Instance.parEmpresa().OptBrinde_PermiteDescontoKitProm)) {
                            ret.Add(new ValidaProdutoResult(RetornoValidaProduto.ERR_KITPROMOCIONAL_PERMITEDESCONTO));
                        }
                    }
                    // The counter is lifted only when it is below 23, so a higher value passed in
                    // is kept.
                    if (ValidacoesAIgnorar < 23) {
                        ValidacoesAIgnorar = 23;
                    }
                }
            }

            // Stage 25: when any of the Bonif, Troca, Comodato or Brinde usage options is on, the
            // line's operation must equal A.S.Instance.PedProdOperacaoID. Then the block flag for
            // the line's operation, possibly cleared by a kit BENEFICIO row, adds that operation's
            // blocked code.
            if (ValidacoesAIgnorar < 25) {
                if (A.S.Instance.parEmpresa().OptPedido_UsarBonif || A.S.Instance.parEmpresa().OptPedido_UsarTroca || A.S.Instance.parEmpresa().OptPedido_UsarComodato || A.S.Instance.parEmpresa().OptPedido_UsarBrinde) {
                    if (ID_PEDPRODOPERACAO != A.S.Instance.PedProdOperacaoID)
                        ret.Add(new ValidaProdutoResult(RetornoValidaProduto.ERR_OPERACAODIFERENTEPEDIDO));
                }


                if (ID_PEDPRODOPERACAO == Operacao.Venda && PROD_BLOQUEIOVENDA) {
                    ret.Add(new ValidaProdutoResult(RetornoValidaProduto.ERR_PRODUTOBLOQPARAVENDA));
                }

                if (ID_PEDPRODOPERACAO == Operacao.Troca && PROD_BLOQUEIOPARATROCA) {
                    ret.Add(new ValidaProdutoResult(RetornoValidaProduto.ERR_PRODUTOBLOQPARATROCA));
                }

                if (ID_PEDPRODOPERACAO == Operacao.Bonificacao && PROD_BLOQUEIOPARABONIFICACAO) {
                    ret.Add(new ValidaProdutoResult(RetornoValidaProduto.ERR_PRODUTOBLOQPARABONIFICACAO));
                }

                if (ID_PEDPRODOPERACAO == Operacao.Comodato && PROD_BLOQUEIOPARACOMODATO) {
                    ret.Add(new ValidaProdutoResult(RetornoValidaProduto.ERR_PRODUTOBLOQPARACOMODATO));
                }

                if (ID_PEDPRODOPERACAO == Operacao.Brinde && PROD_BLOQUEIOPARABRINDE) {
                    ret.Add(new ValidaProdutoResult(RetornoValidaProduto.ERR_PRODUTOBLOQPARABRINDE));
                }

                ValidacoesAIgnorar = 25;
            }

            decimal DescMaxCli;
            // The client discount limit is the client's LIMDESC when the LimCliente option for
            // this operation is on, and 100, meaning no limit, otherwise. The first branch reads
            // A.S.Instance.Cliente, so a client must be set for it.
            if (((ID_PEDPRODOPERACAO == Operacao.Venda) && A.S.Instance.parEmpresa().OptEdtPreco_LimCliente) ||
                ((ID_PEDPRODOPERACAO == Operacao.Troca) && A.S.Instance.parEmpresa().OptTroca_LimiteCliente) ||
                ((ID_PEDPRODOPERACAO == Operacao.Bonificacao) && A.S.Instance.parEmpresa().OptBonif_LimiteCliente) ||
                ((ID_PEDPRODOPERACAO == Operacao.Comodato) && A.S.Instance.parEmpresa().OptComodato_LimiteCliente) ||
                ((ID_PEDPRODOPERACAO == Operacao.Brinde) && A.S.Instance.parEmpresa().OptBrinde_LimiteCliente)) {
                DescMaxCli = A.S.Instance.Cliente.LIMDESC;
            } else {
                DescMaxCli = 100;
            }

            decimal DescMaxProd;
            // When the product-limit option for this operation is on, a kit BENEFICIO DESCMAX
            // found above takes precedence over Produto.PrecoDescMax; otherwise the limit is 100.
            if (((ID_PEDPRODOPERACAO == Operacao.Venda) && A.S.Instance.parEmpresa().OptEdtPreco_LimProduto) ||
                    ((ID_PEDPRODOPERACAO == Operacao.Troca) && A.S.Instance.parEmpresa().OptTroca_LimiteProduto) ||
                    ((ID_PEDPRODOPERACAO == Operacao.Bonificacao) && A.S.Instance.parEmpresa().OptBonif_LimiteProduto) ||
                    ((ID_PEDPRODOPERACAO == Operacao.Comodato) && A.S.Instance.parEmpresa().OptComodato_LimiteProduto) ||
                    ((ID_PEDPRODOPERACAO == Operacao.Brinde) && A.S.Instance.parEmpresa().OptBrinde_LimiteProduto)) {
                if (kitProm_DescMax != -1) {
                    DescMaxProd = kitProm_DescMax;
                } else {
                    DescMaxProd = Produto.PrecoDescMax;
                }
            } else {
                DescMaxProd = 100;
            }

            decimal AcresMaxProd;
            // Increase limits are stored negated so they can be compared with PERCDESC, which is
            // negative for prices above the table: a limit of 5 becomes -5. With no increase limit
            // for the operation, decimal.MinValue makes stage 26 always pass.
            if (((ID_PEDPRODOPERACAO == Operacao.Venda) && A.S.Instance.parEmpresa().OptEdtPreco_LimAcresProd) ||
                    ((ID_PEDPRODOPERACAO == Operacao.Troca) && A.S.Instance.parEmpresa().OptTroca_LimiteAcresProduto) ||
                    ((ID_PEDPRODOPERACAO == Operacao.Bonificacao) && A.S.Instance.parEmpresa().OptBonif_LimiteAcresProduto) ||
                    ((ID_PEDPRODOPERACAO == Operacao.Comodato) && A.S.Instance.parEmpresa().OptComodato_LimiteAcresProduto) ||
                    ((ID_PEDPRODOPERACAO == Operacao.Brinde) && A.S.Instance.parEmpresa().OptBrinde_LimiteAcresProduto)) {
                if (kitProm_AcresMax != -1) {
                    AcresMaxProd = -kitProm_AcresMax;
                } else {
                    AcresMaxProd = -Produto.PrecoAcresMax;
                }
            } else {
                AcresMaxProd = decimal.MinValue;
            }


            decimal PrecoMinimo;
            // Combines the two discount limits as successive discounts rather than a sum. Client
            // 10 and product 5 give 100 - (90 * 95 / 100) = 14.5 percent as the most allowed below
            // PrecoTab. If either limit is 100, the result is 100.
            PrecoMinimo = 100 - ((100 - DescMaxCli) * (100 - DescMaxProd) / 100);

            // When ID_PRODGRPDESC is given and kitProm().GrpProdRow has an entry for the product's
            // group, that entry's DESCMAX is added on top: 14.5 plus 3 allows 17.5.
            if (!(ID_PRODGRPDESC == Guid.Empty) && (A.S.Instance.kitProm().GrpProdRow.ContainsKey(Produto.ID_PRODGRUPO)))
                PrecoMinimo += A.S.Instance.kitProm().GrpProdRow[Produto.ID_PRODGRUPO].DESCMAX;

            decimal PERCDESC;
            PERCDESC = 0;
            // PERCDESC is the unit price's discount from PrecoTab in percent and is negative for
            // an increase: table 20 with unit 18 gives 10, and with unit 22 gives -10. A zero
            // PrecoTab leaves it at 0, so stages 26 and 27 never fire.
            if (Produto.PrecoTab != 0) {
                PERCDESC = (1 - (PRECOUNIT / Produto.PrecoTab)) * 100;
            }
            if (ValidacoesAIgnorar < 26) { 
                // Stage 26 uses 0.00009 of slack. With a limit of 5 (AcresMaxProd -5), a PERCDESC
                // of -10 gives -9.99991 < -5 and is flagged with 5 as ParamRet1; a PERCDESC of -5
                // passes.
                if ((PERCDESC < 0) && (PERCDESC + .00009M < AcresMaxProd)) { 
                    ret.Add(new ValidaProdutoResult(RetornoValidaProduto.ERR_ACRESCIMOMAIORQUEPERMITIDO, -AcresMaxProd));
                }
                ValidacoesAIgnorar = 26;
            }

            if (ValidacoesAIgnorar < 27) { 
                // Stage 27 compares against the combined limit plus 0.00009. With a limit of 14.5,
                // a PERCDESC of 14.50005 passes and 14.6 is flagged, carrying the client, product
                // and combined limits as ParamRet1 to ParamRet3.
                if ((PERCDESC > 0) && (PERCDESC > PrecoMinimo + .00009M)) {
                    ret.Add(new ValidaProdutoResult(RetornoValidaProduto.ERR_DESCONTOMAIORQUEPERMITIDO, DescMaxCli, DescMaxProd, PrecoMinimo));
                }
                ValidacoesAIgnorar = 27;
            }

            if (ValidacoesAIgnorar < 28) {
                // Stage 28 checks through ProdutoIncluso, using the KITPROM id and the product's
                // EstoqueLoc id; ProdutoIncluso can also treat other operations as matching. The
                // stage is skipped for products with Estoque_NaoConferir. OptPedido_RepetProd
                // chooses the ALT_ code over the ERR_ code.
                if (!(Produto.Estoque_NaoConferir) && A.S.Instance.pedido().ProdutoIncluso(Produto.PRODUTO_ID, ID_PEDPRODOPERACAO, KITPROM?.KITPROM_ID ?? Guid.Empty, Produto.EstoqueLoc?.ESTOQUELOC_ID ?? Guid.Empty)) {
                    if (A.S.Instance.parEmpresa().OptPedido_RepetProd) {
                        ret.Add(new ValidaProdutoResult(RetornoValidaProduto.ALT_PRODUTOJAINCLUSO));
                    } else {
                        ret.Add(new ValidaProdutoResult(RetornoValidaProduto.ERR_PRODUTOJAINCLUSO));
                    }
                }
                ValidacoesAIgnorar = 28;
            }
            // ERR_OK is added only when nothing else was, so when present it is the only element.
            if (ret.Count == 0) {
                ret.Add(new ValidaProdutoResult(RetornoValidaProduto.ERR_OK));
            }

            return ret.ToArray();
        }


        /// <summary>
        /// Reports whether a line with exactly these four keys exists, without the
        /// OptTroca_RepetProd and OptBonif_RepetProd handling that ProdutoIncluso applies.
        /// </summary>
        public bool ProdutoInclusoSemRegras(Guid uiIDProd, Guid uiIDOperacao, Guid iKitProm, Guid uiEstoqueloc)
        {
            return (this.Any(x => x.ID_PRODUTO == uiIDProd &&
                        x.ID_PEDPRODOPERACAO == uiIDOperacao &&
                        x.ID_KITPROM == iKitProm && x.ID_ESTOQUELOC == uiEstoqueloc));
        }

        /// <summary>
        /// Looks for a line with the same product, kit and stock location whose operation counts as
        /// matching. The operation matches when the two are equal, when uiIDOperacao is Guid.Empty,
        /// or when it is Troca or Bonificacao and that operation's RepetProd option is off; in
        /// those last cases a line of any operation matches. Example: an existing Venda line and a
        /// query for Troca with OptTroca_RepetProd off returns true.
        /// </summary>
        public bool ProdutoIncluso(Guid uiIDProd, Guid uiIDOperacao, Guid iKitProm, Guid uiEstoqueloc)
        {
            foreach (PedidoProduto prod in this)
            {
                if (prod.ID_PRODUTO == uiIDProd)
                {
                    bool bCarrega = (uiIDOperacao == Guid.Empty);

                    if (!(A.S.Instance.parEmpresa().OptTroca_RepetProd) && (uiIDOperacao == Operacao.Troca)) {
                        bCarrega = true;
                    }

                    if (!(A.S.Instance.parEmpresa().OptBonif_RepetProd) && (uiIDOperacao == Operacao.Bonificacao)) {
                        bCarrega = true;
                    }

                    if (prod.ID_PEDPRODOPERACAO == uiIDOperacao) {
                        bCarrega = true;
                    }

                    // Kit and stock location are always compared exactly, so Guid.Empty matches
                    // only Guid.Empty.
                    bool bKitPromOk = (prod.ID_KITPROM == iKitProm);
                    bool bEstoquelocOk = (prod.ID_ESTOQUELOC == uiEstoqueloc);

                    // The non-short-circuit & on bools evaluates all three values but gives the
                    // same result as &&.
                    if (bCarrega & bKitPromOk & bEstoquelocOk)
                    {                    
                        return true;
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// With AgruparKits, lines outside kits come first in list order, followed by one line per
        /// ID_KITPROM: the first line of each kit, with kits in the order their first line appears.
        /// Without it, the result is a new list holding the same line objects in the same order, so
        /// adding to or removing from it does not change this collection.
        /// </summary>
        public List<PedidoProduto> ProdutosDoPedido(bool AgruparKits)
        {
            if (AgruparKits)
            {
                List<PedidoProduto> lst = this.Where(x => x.ID_KITPROM == Guid.Empty).ToList();
                List<PedidoProduto> lstKits = (from itensky in this
                                               where itensky.ID_KITPROM != Guid.Empty
                                               group itensky by itensky.ID_KITPROM into grp
                                               select grp.First()).ToList();

                lst.AddRange(lstKits);

                return lst;
            }
            else
            {
                return new List<PedidoProduto>(this);
            }
        }

        /// <summary>
        /// Rebuilds the lines of a stored order into this order on a worker thread and returns a
        /// report as (heading, CODIGO, NOME, message) tuples for lines changed or dropped. Each
        /// stored line is repriced against the current table, checked with validaProduto from stage
        /// 0, and added through AdicionaProduto. Progress goes from 0 up to below 95. The result is
        /// null when Tipo is neither PedidoAnt nor PedidoPalm, or when the stored order has no
        /// lines.
        /// </summary>
        internal Task<List<commerce.Infrastructure.Tuple<string, string, string, string>>> BuscaItensDoSGP(TipoPedido Tipo, Guid PedidoId, Action<int> Progresso)
        {
            return Task.Run(async () =>
            {
                List<PEDIDO_PRODUTO> PedidoProdutos = null;
                KITPROM rKitProm = null;
                commerce.Infrastructure.SQLite.SQLiteAsyncConnection cn = Database.GetAsyncConnection(false);
                switch (Tipo)
                {
                    case TipoPedido.PedidoAnt:
                        // PEDIDO_PRODUTO_ANT rows are turned into PEDIDO_PRODUTO with as, so both
                        // sources go through the same loop.
                        PedidoProdutos = (await cn.Table<PEDIDO_PRODUTO_ANT>().Where(x => x.ID_PEDIDO == PedidoId).ToListAsync()).Select(x => x as PEDIDO_PRODUTO).ToList();
                        break;
                    case TipoPedido.PedidoPalm:
                        PedidoProdutos = await cn.Table<PEDIDO_PRODUTO>().Where(x => x.ID_PEDIDO == PedidoId).ToListAsync();
                        break;
                }

                if ((PedidoProdutos == null) || (PedidoProdutos.Count == 0))
                    return null;

                bool bConflitoProduto = false;
                List<commerce.Infrastructure.Tuple<string, string, string, string>> lst = new List<commerce.Infrastructure.Tuple<string, string, string, string>>();
                // atribuiListaPrecos is awaited before any ViewModels.Produto is built in the loop
                // below.
                await A.S.Instance.atribuiListaPrecos();
                // The KITPROM table is read once, and each line searches this in-memory list
                // instead of querying the table again.
                List<KITPROM> KitProm = await cn.Table<KITPROM>().ToListAsync();
                List<KITPROMITM> KitPromItem = await cn.Table<KITPROMITM>().ToListAsync();
                List<KITPROMITMGRP> KitPromItemGrp = await cn.Table<KITPROMITMGRP>().ToListAsync();
                List<KITPROMITMSGRP> KitPromItemSGrp = await cn.Table<KITPROMITMSGRP>().ToListAsync();
                List<KITPROMITMGRPESP> KitPromItemGrpEsp = await cn.Table<KITPROMITMGRPESP>().ToListAsync();

                int iContador = 0;
                foreach (var itemPedido in PedidoProdutos)
                {
                    PedidoProduto item = (PedidoProduto)itemPedido;
                    // Progress is 95 * index / count in integer division, reported before each
                    // line is processed: four lines give 0, 23, 47 and 71.
                    Progresso?.Invoke((95 * iContador) / PedidoProdutos.Count);
                    iContador++;

                    {
                        // A product missing from PRODUTO is not reported per line. It only sets
                        // bConflitoProduto, which adds one summary row after the loop.
                        var produto = await cn.FindAsync<PRODUTO>(item.ID_PRODUTO);
                        if (produto != null)
                        {
                            var p = new ViewModels.Produto(produto.PRODUTO_ID);
                            p.LoadEstatisticas(item.QUANTIDADE, item.ID_KITPROM);
                           
                            int iValida = 0;
                            decimal PERC_DESC1 = item.DESC1;
                            decimal PERC_DESC2 = item.DESC2;
                            decimal PERC_DESC3 = item.DESC3;
                            decimal PERC_DESC4 = item.DESC4;
                            decimal PERC_DESC5 = item.DESC5;
                            decimal PERC_DESC6 = item.DESC6;
                            decimal PERC_DESC7 = item.DESC7;
                            decimal PERC_DESC8 = item.DESC8;
                            decimal PERC_DESC9 = item.DESC9;
                            decimal PERC_DESC10 = item.DESC10;
                            decimal QUANTIDADE = item.QUANTIDADE;
                            decimal PRECOUNIT = item.PRECOUNIT;
                            decimal PRECOVEN = item.PRECOVEN;

                            {
                                // The client's CLIDSCGPRD row for the product's group, if there is
                                // one, supplies the ID_CLIDSCGPRD stored on the new line;
                                // otherwise Guid.Empty is stored.
                                var idClienteDescGrpPrd = await cn.Table<CLIDSCGPRD>().Where(x => x.ID_CLIENTE == item.ID_CLIENTE
                                                                                                && x.ID_PRODGRUPO == p.ID_PRODGRUPO).FirstOrDefaultAsync();
                                Guid iClienteDescGrpPrd = idClienteDescGrpPrd?.CLIDSCGPRD_ID ?? Guid.Empty;
                                rKitProm = null;
                                bool ControlaFlex = false;
                                // The kit is looked up in the cached list. A kit id not found
                                // there leaves rKitProm null, so the line is validated and added
                                // without a kit. ControlaFlex is true when either the kit or its
                                // KITPROMITM row for this product has CONTROLAFLEX set.
                                if (item.ID_KITPROM != Guid.Empty)
                                {
                                    var rKitcache = KitProm.Find(k => k.KITPROM_ID == item.ID_KITPROM);
                                    if (rKitcache != null)
                                    {
                                        rKitProm = rKitcache;
                                        var kitProm = await cn.Table<KITPROMITM>().Where(x => x.ID_KITPROM == rKitProm.KITPROM_ID
                                                                                                && x.ID_PRODUTO == p.PRODUTO_ID).FirstOrDefaultAsync();
                                        ControlaFlex = (rKitProm.CONTROLAFLEX || (kitProm?.CONTROLAFLEX ?? false));
                                    }
                                }

                                // A stored line with a zero PRECOTAB takes the current table price
                                // before the ratio below is computed.
                                if (item.PRECOTAB == Decimal.Zero)
                                {
                                    item.PRECOTAB = p.PrecoTab;
                                }

                                // When the stored unit and table prices differ and DESC1 is zero,
                                // the difference becomes DESC1. Table 50 and unit 45 give 0.1, so
                                // PERC_DESC1 becomes 10 and PRECOTAB becomes 45, equal to the unit
                                // price. A unit price of 0 gives 1 and is left untouched.
                                if (!(item.PRECOTAB == item.PRECOUNIT))
                                {
                                    if (PERC_DESC1 == Decimal.Zero)
                                    {
                                        decimal Desconto = (1 - (PRECOUNIT / item.PRECOTAB));
                                        if (!(Desconto == 1))
                                        {
                                            PERC_DESC1 = Desconto * 100;
                                            item.PRECOTAB *= (1 - Desconto);
                                        }
                                    }

                                }

                                // When item.PRECOTAB, as adjusted above, differs from the current
                                // table price, the unit price is rebuilt from the current table.
                                // With a DESC1, that percent is clamped to PrecoDescMax or
                                // PrecoAcresMax and applied, and the result is rounded up to the
                                // cent; without one, the unit price is the table price. Example:
                                // DESC1 10 with PrecoDescMax 8 and table 52 gives 52 * 0.92 =
                                // 47.84. PRECOVEN is then the unit price times the quantity.
                                if (!(item.PRECOTAB == p.PrecoTab))
                                {
                                    if ((PERC_DESC1 != Decimal.Zero) && (p.PrecoTab != Decimal.Zero))
                                    {
                                        if (PERC_DESC1 > Decimal.Zero && PERC_DESC1 > p.PrecoDescMax)
                                            PERC_DESC1 = p.PrecoDescMax;
                                        else if (PERC_DESC1 < Decimal.Zero && (-PERC_DESC1 > p.PrecoAcresMax))
                                            PERC_DESC1 = -p.PrecoAcresMax;

                                        PRECOUNIT = (1 - ((PERC_DESC1 / 100))) * (p.PrecoTab);

                                        // Rounds up to the cent only when there is a fraction
                                        // below it: 46.80 stays as it is, and 8.4915 becomes 8.50.
                                        if (PRECOUNIT > Math.Floor(PRECOUNIT * 100) / 100)
                                        {
                                            PRECOUNIT = (Math.Floor(PRECOUNIT * 100) / 100) + .01M;
                                        }
                                    }
                                    else
                                    {
                                        PRECOUNIT = p.PrecoTab;
                                    }

                                    PRECOVEN = PRECOUNIT * QUANTIDADE;

                                }

                                // p.PrecoTabST gets the same DESC1 reduction, and its total is
                                // that value times the quantity. The two are passed in the SUBST
                                // and PRECOVENST positions of validaProduto and AdicionaProduto.
                                decimal PrecoTabST = (1 - ((PERC_DESC1 / 100))) * p.PrecoTabST;
                                decimal PrecoVenST = PrecoTabST * QUANTIDADE;

                                // iValida is 0, so every stage runs. DESCABS is passed as the unit
                                // price minus the table price, which is negative for a discount.
                                var ret = A.S.Instance.pedido().validaProduto(
                                p,
                                iValida,
                                QUANTIDADE,
                                PRECOUNIT,
                                PRECOVEN,
                                Guid.Empty,
                                PRECOUNIT - p.PrecoTab,
                                PERC_DESC1,
                                PERC_DESC2,
                                PERC_DESC3,
                                PERC_DESC4,
                                PERC_DESC5,
                                PERC_DESC6,
                                PERC_DESC7,
                                PERC_DESC8,
                                PERC_DESC9,
                                PERC_DESC10,
                                item.ID_PEDPRODOPERACAO,
                                0,
                                0,
                                String.Empty,
                                0,
                                String.Empty,
                                PrecoTabST,
                                PrecoVenST,
                                rKitProm,
                                item.ID_CLIDSCGPRD);

                                // Only the first result's code is read, so any later codes in the
                                // array do not affect what happens to the line.
                                int ret0 = (int)ret.FirstOrDefault().Retorno;

                                // For these four first-code values, the discount is dropped and
                                // the line is validated again at the plain table price. The line
                                // is reported under ProdutosModificados with the message for the
                                // retry's first code, and that code then decides below whether the
                                // line is added.
                                if ((ret0 == 23) || (ret0 == 24) || (ret0 == 38) || (ret0 == 39))
                                {
                                    PERC_DESC1 = 0;
                                    PRECOUNIT = p.PrecoTab;
                                    PRECOVEN = PRECOUNIT * QUANTIDADE;

                                    var ret2 = A.S.Instance.pedido().validaProduto(
                                       p,
                                       iValida,
                                       QUANTIDADE,
                                       PRECOUNIT,
                                       PRECOVEN,
                                       Guid.Empty,
                                       PRECOUNIT - p.PrecoTab,
                                       PERC_DESC1,
                                       PERC_DESC2,
                                       PERC_DESC3,
                                       PERC_DESC4,
                                       PERC_DESC5,
                                       PERC_DESC6,
                                       PERC_DESC7,
                                       PERC_DESC8,
                                       PERC_DESC9,
                                       PERC_DESC10,
                                       item.ID_PEDPRODOPERACAO,
                                       0,
                                       0,
                                       String.Empty,
                                       0,
                                       String.Empty,
                                       PrecoTabST,
                                       PrecoVenST,
                                       rKitProm,
                                       item.ID_CLIDSCGPRD);
                                    
                                    ret0 = (int)ret2.FirstOrDefault().Retorno;

                                    string sErro = PedidoErros.getMensagemErro((RetornoValidaProduto)ret0);
                                    lst.Add(new commerce.Infrastructure.Tuple<string, string, string, string>(AppResources.ProdutosModificados, item.CODIGO, item.NOME, sErro));
                                }

                                // These first codes let the line be added. AdicionaProduto can
                                // still refuse it with its own checks, in which case its message
                                // goes into a ProdutosRemovidos row. Any other code drops the line
                                // with the PedidoErros message for that code.
                                switch (ret0)
                                {
                                    case ((int)RetornoValidaProduto.ERR_OK):
                                    case ((int)RetornoValidaProduto.ERR_INCLUSAODEITENSCOMQUANTIDADEZERO):
                                    case ((int)RetornoValidaProduto.ERR_EMBALAGEMFECHADA):
                                    case ((int)RetornoValidaProduto.ERR_PERMITEACRESCIMO):
                                    case ((int)RetornoValidaProduto.ERR_PRODUTOJAINCLUSO):
                                        string s = aka.bje.G();
                                        // The new line uses the current IDTabPreco, EstoqueLocal
                                        // and the current product's figures, while the quantity,
                                        // operation, QNTGRADE and QNTKIT come from the stored
                                        // line. QNTATEND, MULT and BONIF are passed as 0, and
                                        // CODPROMO and OBS as empty.
                                        if (!(A.S.Instance.pedido().AdicionaProduto(
                                            item.ID_PRODUTO,
                                            A.S.Instance.IDTabPreco,
                                            QUANTIDADE,
                                            p.PrecoTab,
                                            PRECOUNIT,
                                            PRECOVEN,
                                            Guid.Empty,
                                            (PRECOUNIT - p.PrecoTab),
                                            PERC_DESC1,
                                            PERC_DESC2,
                                            PERC_DESC3,
                                            PERC_DESC4,
                                            PERC_DESC5,
                                            PERC_DESC6,
                                            PERC_DESC7,
                                            PERC_DESC8,
                                            PERC_DESC9,
                                            PERC_DESC10,
                                            item.ID_PEDPRODOPERACAO,
                                            0,
                                            0,
                                            string.Empty,
                                            0,
                                            string.Empty,
                                            p.PrecoFlex,
                                            p.ID_REPRES,
                                            produto.ID_PRODGRPESP,
                                            produto.ID_SUBG,
                                            PrecoTabST,
                                            PrecoVenST,
                                            p.PrecoComis,
                                            p.PrecoDescAut,
                                            p.PrecoFator,
                                            rKitProm?.KITPROM_ID ?? Guid.Empty,
                                            p.ID_PRODGRUPO,
                                            p.ControlaFlex,
                                            iClienteDescGrpPrd,
                                            p.ControlaFlexTroca,
                                            p.ControlaFlexBonificacao,
                                            p.ControlaFlexComodato,
                                            p.ControlaFlexBrinde,
                                            Guid.Empty,
                                            item.QNTGRADE,
                                            item.QNTKIT,
                                            ControlaFlex,
                                            p.ID_PRODORIGEM,
                                            A.S.Instance.estoque().EstoqueLocal,
                                            p.ID_MARCA,
                                            p.PrecoTabOriginal,
                                            p.PrecoFlex,
                                            p.DescontosPorCliente,
                                            p.LiberaKitFechado,
                                            p.PrecoCusto,
                                            p.PrecoReposicao,
                                            out s)))
                                        {
                                            lst.Add(new commerce.Infrastructure.Tuple<string, string, string, string>(AppResources.ProdutosRemovidos, item.CODIGO, item.NOME, s));
                                        }
                                        break;

                                    default:
                                        string mErro = PedidoErros.getMensagemErro((RetornoValidaProduto)ret0);
                                        lst.Add(new commerce.Infrastructure.Tuple<string, string, string, string>(AppResources.ProdutosRemovidos, item.CODIGO, item.NOME, mErro));
                                        break;
                                }
                            }

                        }
                        else
                        {
                            bConflitoProduto = true;
                        }
                    }
                }

                if (bConflitoProduto)
                {
                    // One summary row covers every stored line whose product was missing, with
                    // AppResources.ND in place of the code and name.
                    lst.Add(new commerce.Infrastructure.Tuple<string, string, string, string>(AppResources.ProdutosRemovidos, AppResources.ND, AppResources.ND, aka.bje.aju()));
                }

                return lst;
            });
        }

        /// <summary>
        /// Marks a line's backup row as kit-validated. The line with that PEDPRODBCK_ID is
        /// converted into a new PEDIDO_PRODUTO_BCK, given that same id as its PEDIDO_PRODUTO_ID,
        /// flagged KITVALIDADO and passed to PedidoBck.UpdateItem. The id must belong to a line in
        /// this list.
        /// </summary>
        internal void PedidoProduto_ValidadoKit(Guid pedidoProdutoId)
        {
            PedidoProduto item = this.FirstOrDefault(x => x.PEDPRODBCK_ID == pedidoProdutoId);
            PEDIDO_PRODUTO_BCK ItemAtualizado = item.ConvertTo<PEDIDO_PRODUTO_BCK>();
            ItemAtualizado.PEDIDO_PRODUTO_ID = item.PEDPRODBCK_ID;
            ItemAtualizado.KITVALIDADO = true;
            PedidoBck.UpdateItem(ItemAtualizado);
        }
    }
}
