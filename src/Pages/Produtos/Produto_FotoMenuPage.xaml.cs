/*
 * Shows a side menu for one product whose rows depend on system flags read once from the
 * terminal's boolean settings array: stock and price switches, and brand, genre, line and
 * collection rows whose text comes from database lookups. The constructor builds the cells first
 * and then calls TrocaProduto, which fills the text of only the cells that were created, so the
 * flags and cells must stay in step. The two tap handlers list products sharing the current
 * product's CODIGOALT, let the user pick one in a BuscaPage, and pass the chosen PRODUTO_ID to the
 * ProdutoTabPage two parents up, which switches the product.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

using Xamarin.Forms;
using Xamarin.Forms.Xaml;

using commerce.Util;
using commerce.Terminal;
using commerce.Controls;
using SQLite;
using commerce.DB;
using System.Data;
using commerce.Infrastructure.SQLite;

namespace commerce.Pages.Produtos
{
  [XamlCompilation(XamlCompilationOptions.Compile)]
  public partial class Produto_FotoMenuPage : ContentPage
  {
    /// <summary>
    /// Product currently shown; set by TrocaProduto and read by both tap handlers to load the
    /// product again.
    /// </summary>
    Guid PRODUTO_ID;
    /// <summary>
    /// Visibility flags copied from the settings array in the constructor; each one gates both the
    /// creation of its cell and every later write to it, so a cell field stays null while its flag
    /// is false.
    /// </summary>
    private bool mbMostrarMARCA;
    private bool mbMostrarGENERO;
    private bool mbMostrarLINHA;
    private bool mbMostrarCOLECAO;
    private bool mbMostrarPRECOS;
    private bool mbMostrarESTOQUE;
    private TextCell MARCATextCell;
    private TextCell GENEROTextCell;
    private TextCell LINHATextCell;
    private TextCell COLECAOTextCell;
    private SwitchCell PRECOSSwitchCell;
    private SwitchCell ESTOQUESwitchCell;


    public Produto_FotoMenuPage(Guid PRODUTO_ID)
    {
      InitializeComponent();

      var c = TerminalParams.Instance.getBooleanArray(ConfigBooleanArray.ARRAY_SISTEMA);
      mbMostrarMARCA = c[(int)ConfigBooleanArray.ORDEM_SIS.mostraMarca];
      mbMostrarGENERO = c[(int)ConfigBooleanArray.ORDEM_SIS.mostraGenero];
      mbMostrarLINHA = c[(int)ConfigBooleanArray.ORDEM_SIS.mostraLinha];
      mbMostrarCOLECAO = c[(int)ConfigBooleanArray.ORDEM_SIS.mostraColecao];
      mbMostrarESTOQUE = c[(int)ConfigBooleanArray.ORDEM_SIS.mostraEstoques];
      mbMostrarPRECOS = c[(int)ConfigBooleanArray.ORDEM_SIS.mostraPrecos];

      var section1 = new TableSection("Selecione um atributo");
      if (mbMostrarESTOQUE)
      {
        ESTOQUESwitchCell = new SwitchCell { Text = commerce.Resources.AppResources.estoques };
        ESTOQUESwitchCell.OnChanged += ESTOQUESwitchCell_OnChanged;
        section1.Add(ESTOQUESwitchCell);
      }
      if (mbMostrarPRECOS)
      {
        PRECOSSwitchCell = new SwitchCell { Text = commerce.Resources.AppResources.precos };
        PRECOSSwitchCell.OnChanged += PRECOSSwitchCell_OnChanged;
        section1.Add(PRECOSSwitchCell);
      }
      if (mbMostrarMARCA)
      {
        MARCATextCell = new TextCell();
        section1.Add(MARCATextCell);
      }

      if (mbMostrarGENERO)
      {
        GENEROTextCell = new TextCell();
        section1.Add(GENEROTextCell);
      }

      if (mbMostrarLINHA)
      {
        LINHATextCell = new TextCell();
        section1.Add(LINHATextCell);
      }

      if (mbMostrarCOLECAO)
      {
        COLECAOTextCell = new TextCell();
        section1.Add(COLECAOTextCell);
      }

      if (section1.Count > 0)
        MENUTable.Root.Add(section1);

      TrocaProduto(PRODUTO_ID);
    }

    private void PRECOSSwitchCell_OnChanged(object sender, ToggledEventArgs e)
    {

    }

    private void ESTOQUESwitchCell_OnChanged(object sender, ToggledEventArgs e)
    {

    }

    public void TrocaProduto(Guid PRODUTO_ID)
    {
      this.PRODUTO_ID = PRODUTO_ID;
      var db = Database.GetConnection();
      // Holds the connection lock across the product lookup and its related lookups so they run as
      // one block.
      using (db.Lock())
      {
        var prod = db.Find<PRODUTO>(PRODUTO_ID);
        if (mbMostrarMARCA)
          MARCATextCell.Text = db.Find<MARCA>(prod.ID_MARCA)?.DESCRICAO;
        if (mbMostrarGENERO)
          GENEROTextCell.Text = db.Find<PRODGENERO>(prod.ID_PRODGENERO)?.DESCRICAO;
        if (mbMostrarLINHA)
          LINHATextCell.Text = db.Find<PRODLINHA>(prod.ID_PRODLINHA)?.DESCRICAO;
        if (mbMostrarCOLECAO)
          COLECAOTextCell.Text = db.Find<PRODCOLECAO>(prod.ID_PRODCOLECAO)?.DESCRICAO;
      }
    }

    public async void COR_OnTapped(object sender, EventArgs e)
    {
      PRODUTO prod = null;
      var db = Database.GetAsyncConnection();
      prod = await db.FindAsync<PRODUTO>(PRODUTO_ID);
      // Without an alternate code there is nothing to group products by, so the tap does nothing.
      if (!string.IsNullOrEmpty(prod.CODIGOALT))
      {
        var list = await db.QueryAsync<PRODUTO>("SELECT * FROM PRODUTO WHERE CODIGOALT = ?", new Object[] { prod.CODIGOALT });
        var dlg = new commerce.ViewModels.Sistema.BuscaPage(list, nameof(PRODUTO.PRODCOR1_DESC), nameof(PRODUTO.NOME))
        {
          Title = commerce.Resources.AppResources.Mais_Cores
        };
        var resultPage = await dlg.Result() as PRODUTO;

        // A null result means nothing was chosen; otherwise the page two parents up must be a
        // ProdutoTabPage or the cast throws.
        if (resultPage != null)
        {
          ((ProdutoTabPage)Parent.Parent).TrocaProduto(resultPage.PRODUTO_ID);
        }
      }
    }

    public async void GRADE_OnTapped(object sender, EventArgs e)
    {
      PRODUTO prod = null;
      List<PRODUTO> prods;
      List<Tuple<Guid, string>> items = null;
      Dictionary<Int32, PropertyInfo> itmProps = null;
      Dictionary<Int32, PropertyInfo> gradeProps = null;

      var db = Database.GetAsyncConnection();
      prod = await db.FindAsync<PRODUTO>(PRODUTO_ID);
      if (!string.IsNullOrEmpty(prod.CODIGOALT))
      {
        prods = await db.QueryAsync<PRODUTO>("SELECT * FROM PRODUTO WHERE CODIGOALT = ?", new Object[] { prod.CODIGOALT });
        items = new List<Tuple<Guid, string>>(prods.Count);

        var ITMRuntimeProperties = from prop in typeof(PRODGRADE_ITM).GetRuntimeProperties()
                                   where prop.Name.StartsWith("Num")
                                   select prop;
        // Keys each Num property by the integer after the first four characters of its name;
        // Convert.ToInt32 throws if that remainder is not numeric, and ToDictionary throws when
        // two names give the same number.
        itmProps = ITMRuntimeProperties.ToDictionary(prop => Convert.ToInt32(prop.Name.Substring(4)), prop => prop);

        var GradeRuntimeProperties = from prop in typeof(PRODGRADE).GetRuntimeProperties()
                                     where prop.Name.StartsWith("Grd")
                                     select prop;
        // Same scheme for the Grd properties, skipping five characters instead.
        gradeProps = GradeRuntimeProperties.ToDictionary(prop => Convert.ToInt32(prop.Name.Substring(5)), prop => prop);

        foreach (var i in prods)
        {
          var grade = await db.FindAsync<PRODGRADE>(i.ID_PRODGRADE);
          if (grade != null)
          {
            // The label is the grade column at OCINICIAL followed by the one at OCFINAL in
            // parentheses; both values must be keys in gradeProps.
            var value = $"{gradeProps[i.OCINICIAL].GetValue(grade)} ({gradeProps[i.OCFINAL].GetValue(grade)})";
            // Only the first grade item row found for this product is used.
            var itm = await db.Table<PRODGRADE_ITM>().Where(i1 => i1.ID_PRODUTO == i.PRODUTO_ID).FirstOrDefaultAsync();
            if (itm != null)
            {
              value += ": ";
              // Inclusive range: with OCINICIAL 2 and OCFINAL 4, the values of item columns 2, 3
              // and 4 are appended, each after a space.
              for (int idx = i.OCINICIAL; idx <= i.OCFINAL; idx++)
                value += $" {itmProps[idx].GetValue(itm)}";
            }
            items.Add(new Tuple<Guid, string>(i.PRODUTO_ID, value));
          }
          else
            items.Add(new Tuple<Guid, string>(i.PRODUTO_ID, commerce.Resources.AppResources.ND));
        }
        // Products without a grade stay in the list with the ND text, and the list is sorted by
        // label.
        var dlg = new commerce.ViewModels.Sistema.BuscaPage(items.OrderBy(i => i.Item2).ToList(), nameof(Tuple<Guid, string>.Item2))
        {
          Title = commerce.Resources.AppResources.Mais_Cores
        };
        var resultPage = await dlg.Result() as Tuple<Guid, string>;

        if (resultPage != null)
        {
          ((ProdutoTabPage)Parent.Parent).TrocaProduto(resultPage.Item1);
        }
      }
    }
  }
}
