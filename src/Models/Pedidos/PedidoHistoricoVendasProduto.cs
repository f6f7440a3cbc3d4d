/*
 * Holds one product's last price, last quantity and last sale date, together with group,
 * representative, brand and subgroup identifiers. Each value sits behind a plain get/set property
 * that does no validation.
 */
using System;

namespace commerce.Models.Pedidos
{
  public class PedidoHistoricoVendasProduto
  {
    private Guid idGrupo;
    private Guid idRepres;
    private Guid idMarca;
    private Guid idSubgrupo;
    private Guid produtoId;
    private decimal ultPreco;
    private decimal ultQuant;
    /// <summary>
    /// Until it is set, this stays at DateTime.MinValue, just as the Guid fields stay at
    /// Guid.Empty.
    /// </summary>
    private DateTime ultVenda;

    public Guid ID_GRUPO
    {
      get
      {
        return this.idGrupo;
      }
      set
      {
        this.idGrupo = value;
      }
    }

    public Guid ID_REPRES
    {
      get
      {
        return this.idRepres;
      }
      set
      {
        this.idRepres = value;
      }
    }

    public Guid ID_MARCA
    {
      get
      {
        return this.idMarca;
      }
      set
      {
        this.idMarca = value;
      }
    }

    /// <summary>
    /// This property is backed by idSubgrupo, so its name does not match the field's.
    /// </summary>
    public Guid ID_SUBG
    {
      get
      {
        return this.idSubgrupo;
      }
      set
      {
        this.idSubgrupo = value;
      }
    }

    public Guid PRODUTO_ID
    {
      get
      {
        return this.produtoId;
      }
      set
      {
        this.produtoId = value;
      }
    }

    public decimal ULTPRECO
    {
      get
      {
        return this.ultPreco;
      }
      set
      {
        this.ultPreco = value;
      }
    }

    public decimal ULTQUANT
    {
      get
      {
        return this.ultQuant;
      }
      set
      {
        this.ultQuant = value;
      }
    }

    public DateTime ULTVENDA
    {
      get
      {
        return this.ultVenda;
      }
      set
      {
        this.ultVenda = value;
      }
    }
  }
}
