/*
 * Keeps an in-memory view of stock for one current stock location and answers quantity queries
 * against it. Setting EstoqueLocal swaps in lazily loaded lists of ESTOQUE and ESTOQUEGRADE rows
 * for that location. The read methods search those lists and add quantities from the reservations
 * dictionary, which stays as it is until AtualizaReservas rebuilds it from order items.
 * GravaEstoque writes stock changes. The kit methods query the database directly for kit stock
 * minus the kit quantities already in other orders.
 */
using commerce.Infrastructure;
using commerce.Infrastructure.SQLite;
using commerce.Models.Pedidos;
using commerce.DB;
using commerce.Util;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using System.Reflection;
using Xamarin.Forms;
using commerce.Terminal;

namespace A
{
  class EstoqueStore : commerce.Models.Base
  {
    private DeferredList<ESTOQUE> estoques;
    private DeferredList<ESTOQUEGRADE> estoquesGrade;
    /// <summary>
    /// Reserved quantities keyed by product and stock location, summed by AtualizaReservas; starts
    /// empty.
    /// </summary>
    private Dictionary<commerce.Infrastructure.Tuple<Guid, Guid>, decimal> reservados;

    private string formato;
    private Guid estoqueLocId;

    internal EstoqueStore()
    {
      this.reservados = new Dictionary<commerce.Infrastructure.Tuple<Guid, Guid>, decimal>();
      // The parsed GUID is held only until EstoqueLocal is assigned below, which goes through the
      // setter and so can build the lists.
      this.estoqueLocId = new Guid(aka.bje.aau());
      int num = TerminalParams.Instance.getInt(aka.bje.aR());
      // The pattern is padded with '0' to at least num + 3 characters, so the terminal parameter
      // controls its length; with num 2 it reaches at least 5 characters.
      this.formato = aka.bje.ar().PadRight(num + 3, '0');
      this.EstoqueLocal = Guid.Empty;
    }

    public decimal leEstoque(Guid produtoid)
    {
      return this.leEstoque(produtoid, new Guid());
    }

    public decimal leEstoque(Guid produtoid, Guid estoqueloc)
    {
      ESTOQUE estoque = (ESTOQUE)null;
      // Passing Guid.Empty matches on product alone and takes the first row for that product in
      // the cached list.
      if (estoqueloc != new Guid())
        estoque = this.estoques.Cast<ESTOQUE>().FirstOrDefault<ESTOQUE>((Func<ESTOQUE, bool>)(ex => ex.ID_PRODUTO == produtoid && ex.ID_ESTOQUELOC == estoqueloc));
      else
        estoque = this.estoques.Cast<ESTOQUE>().FirstOrDefault<ESTOQUE>((Func<ESTOQUE, bool>)(ex => ex.ID_PRODUTO == produtoid));
      decimal num = estoque == null ? 0M : estoque.QUANT;
      // The reservation added is the one for the current EstoqueLocal, whichever location was
      // passed; with stock 10 and a reservation of 2 the result is 12.
      if (this.reservados.ContainsKey(new commerce.Infrastructure.Tuple<Guid, Guid>(produtoid, this.EstoqueLocal)))
        num += this.reservados[new commerce.Infrastructure.Tuple<Guid, Guid>(produtoid, this.EstoqueLocal)];
      return num;
    }

    public void leEstoqueGrade(Guid produtoid, ref decimal[] mvEstoque)
    {
      ESTOQUEGRADE estoqueGrade = this.estoquesGrade.Cast<ESTOQUEGRADE>().FirstOrDefault<ESTOQUEGRADE>((Func<ESTOQUEGRADE, bool>)(ex => ex.ID_PRODUTO == produtoid));
      if (estoqueGrade != null)
      {
        // Slot 0 is always zero; slots 1 to 20 are read by reflection from properties whose names
        // are built from the index, so the caller's array needs at least 21 entries.
        mvEstoque[0] = 0M;
        for (int index = 1; index < 21; ++index)
        {
          string name = string.Format(aka.bje.bG(), (object) index);
          mvEstoque[index] = (decimal) typeof (ESTOQUEGRADE).GetRuntimeProperty(name).GetValue((object) estoqueGrade);
        }
      }
      else
        mvEstoque = new decimal[21];
    }

    public string leEstoqueStr(Guid produtoid)
    {
      return this.leEstoqueStr(produtoid, new Guid());
    }

    public string leEstoqueStr(Guid produtoid, Guid estoqueid)
    {
      return this.leEstoque(produtoid, estoqueid).ToString(this.formato);
    }

    public void GravaEstoque(decimal Quantidade, Guid ProdutoId, Guid EstoqueLocId)
    {
      // For the current location the cached row is changed in place and saved; with no cached row
      // for the product nothing is written.
      if (EstoqueLocId == this.estoqueLocId)
      {
        ESTOQUE estoque = this.estoques.Where<ESTOQUE>((Func<ESTOQUE, bool>) (ex => ex.ID_PRODUTO == ProdutoId)).FirstOrDefault<ESTOQUE>();
        if (estoque != null)
        {
          estoque.QUANT = estoque.QUANT + Quantidade;
          var connection = Database.GetConnection(false);
          using (connection.Lock(aka.bje.aaV()))
            connection.Update(estoque);
        }
      }
      else
      {
        // Other locations are not cached, so a parameterized command with quantity, product and
        // location is run instead.
        var connection = Database.GetConnection(false);
        using (connection.Lock(aka.bje.aaV()))
          connection.Execute(aka.bje.aav(), Quantidade, ProdutoId, EstoqueLocId);
      }
    }

    internal Guid EstoqueLocal
    {
      get
      {
        return this.estoqueLocId;
      }
      set
      {
        // When SetProperty returns false, the setter stops before the lists are rebuilt.
        if (!this.SetProperty<Guid>(ref this.estoqueLocId, value, aka.bje.aaW()))
          return;
        // Each loader captures the new location and queries its rows; both are held in
        // DeferredList wrappers.
        this.estoques = new DeferredList<ESTOQUE>((Func<IList<ESTOQUE>>) (() =>
        {
          var connection = Database.GetConnection(false);
          using (connection.Lock(aka.bje.aaW()))
            return connection.Table<ESTOQUE>().Where(ex => ex.ID_ESTOQUELOC == value).ToList();
        }));
        this.estoquesGrade = new DeferredList<ESTOQUEGRADE>((Func<IList<ESTOQUEGRADE>>) (() =>
        {
          var connection = Database.GetConnection(false);
          using (connection.Lock(aka.bje.aaW()))
            return connection.Table<ESTOQUEGRADE>().Where(ex => ex.ID_ESTOQUELOC == value).ToList();
        }));
        // An empty location stops here, after the lists have been rebuilt.
        if (!(this.estoqueLocId != Guid.Empty))
          return;
        var locConnection = Database.GetConnection(false);
        using (locConnection.Lock(aka.bje.aaW()))
        {
          ((SQLite.SQLiteConnection)locConnection).Find<ESTOQUELOC>((object)this.estoqueLocId);
        }
      }
    }

    /// <summary>
    /// The current stock location, as the order screens read and set it.
    /// </summary>
    internal Guid A() => EstoqueLocal;

    /// <summary>
    /// Goes through EstoqueLocal, so the lists are rebuilt exactly as with the property.
    /// </summary>
    internal void A(Guid estoqueLocal) => EstoqueLocal = estoqueLocal;

    public string Format
    {
      get
      {
        return this.formato;
      }
    }

    internal void AtualizaReservas()
    {
      // When Aberto is false, all reservations are cleared.
      if (!S.Instance.Aberto)
        this.reservados = new Dictionary<commerce.Infrastructure.Tuple<Guid, Guid>, decimal>();
      else
        this.reservados = S.Instance.g().GroupBy<PedidoProduto, commerce.Infrastructure.Tuple<Guid, Guid>>((Func<PedidoProduto, commerce.Infrastructure.Tuple<Guid, Guid>>) (ex => new commerce.Infrastructure.Tuple<Guid, Guid>(ex.ID_PRODUTO, ex.ID_ESTOQUELOC))).ToDictionary<IGrouping<commerce.Infrastructure.Tuple<Guid, Guid>, PedidoProduto>, commerce.Infrastructure.Tuple<Guid, Guid>, decimal>((Func<IGrouping<commerce.Infrastructure.Tuple<Guid, Guid>, PedidoProduto>, commerce.Infrastructure.Tuple<Guid, Guid>>) (ex => ex.Key), (Func<IGrouping<commerce.Infrastructure.Tuple<Guid, Guid>, PedidoProduto>, decimal>) (ex => ex.Sum<PedidoProduto>((Func<PedidoProduto, Decimal>) (ez => ez.QUANTIDADE))));
    }

    /// <summary>
    /// Counts the kit quantity in other orders: QNTKIT is added once per order, from its first row
    /// seen. With order X having two rows of 1 and order Y one row of 2, the result is 3.
    /// </summary>
    public decimal leEstoqueKitNaoTransmitido(Guid idKitProm, Guid excluirPedidoId, Guid clienteId)
    {
      decimal valor = 0M;
      List<PEDIDO_PRODUTO> produtos;
      List<Guid> pedidos = new List<Guid>();
      var connection = Database.GetConnection(false);
      using (connection.Lock(aka.bje.aaw()))
        produtos = connection.Table<PEDIDO_PRODUTO>().Where(ex => ex.ID_KITPROM == idKitProm).ToList();
      foreach (PEDIDO_PRODUTO produto in produtos)
      {
        if (produto.ID_PEDIDO == excluirPedidoId)
          continue;
        // An empty clienteId skips no rows by client.
        if (clienteId != Guid.Empty && produto.ID_CLIENTE == clienteId)
          continue;
        if (!pedidos.Contains(produto.ID_PEDIDO))
        {
          pedidos.Add(produto.ID_PEDIDO);
          valor += produto.QNTKIT;
        }
      }
      return valor;
    }

    public decimal leEstoqueKit(Guid idKitProm, Guid excluirPedidoId)
    {
      decimal num;
      KITPROMEST kitpromest;

      var connection = Database.GetConnection(false);
      using (connection.Lock(aka.bje.aaX()))
      {
        kitpromest = ((SQLite.SQLiteConnection)connection).Find<KITPROMEST>((object)idKitProm);
        // A missing KITPROMEST row counts as zero stock.
        num = kitpromest?.ESTOQUE ?? 0M;
      }

      // Zero or negative stock is returned without subtracting; otherwise 10 in stock with 3 in
      // other orders gives 7, and the result can fall below zero.
      if (num <= 0M)
        return num;
      return num - this.leEstoqueKitNaoTransmitido(idKitProm, excluirPedidoId, Guid.Empty);
    }
  }
}
