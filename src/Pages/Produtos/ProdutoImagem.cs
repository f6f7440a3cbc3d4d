/*
 * Shows a product photo, starting from a bundled default image. GetPicture picks a file name: for
 * a non-empty Guid id it takes the first PRODUTO_FOTO row of that product, and for a string id it
 * uses the string itself. It then loads the file from the configured images folder, or requests a
 * download and waits for FileSync's static completion event. Setting a non-null Command attaches a
 * double-tap recognizer, and its handler runs the command behind a simple tap lock.
 */
using System;
using System.IO;
using System.Linq;
using System.Threading;
using System.Windows.Input;
using commerce.DB;
using commerce.Services;
using commerce.Util;
using Xamarin.Forms;

namespace commerce.Pages.Produtos
{
  public class ProdutoImagem : Xamarin.Forms.Image
  {
    #region Constructor

    public ProdutoImagem()
    {
      Source = ImageSource.FromFile("imagem_padrao.png");
    }

    #endregion

    #region Event Handlers

    void TapImage_Tapped(object sender, EventArgs e)
    {
      // Execute runs only while the lock is free, and the lock is cleared again once Execute
      // returns.
      if(AcquireTapLock())
      {
        Command?.Execute(CommandParameter);
        ReleaseTapLock();
      }
    }

    #endregion

    #region Methods

    void GetPicture()
    {
      // Guid.Empty is handled like having no id, and the string check then fails too, so FileName
      // keeps its previous value.
      if (ProdutoId is Guid && (Guid)ProdutoId != Guid.Empty)
      {
        var db = Database.GetConnection();

        // The query runs under the connection's lock. Photos are ordered by PRODUTOFOTO_ID, then
        // ORDEM. When no row exists, FileName is left unchanged.
        using (db.Lock())
        {
          var Foto = db.Table<PRODUTO_FOTO>().Where(c => c.ID_PRODUTO == (Guid)ProdutoId).OrderBy(c => c.PRODUTOFOTO_ID).ThenBy(c => c.ORDEM).FirstOrDefault();
          if (Foto != null)
            this.FileName = Foto.ARQUIVO;
        }

      }
      else
        if (ProdutoId is string)
        this.FileName = ProdutoId as string;

      if (!string.IsNullOrEmpty(FileName))
      {
        try
        {
          if (!FileName.Contains("Imagens"))
            GC.Collect(1);

          // The file name is resolved against the FolderImages setting from AppConfig.
          string file = Path.Combine(AppConfig.Instance["FolderImages"], FileName);

          if (File.Exists(file))
            Source = FileImageSource.FromFile(file);
          else
          {

            // When the file is missing, the control requests a download and subscribes to the
            // static FileDownloaded event, which swaps in the image once the file arrives. Any
            // exception here is only logged.
            FileSync.Instance.DownloadProdutoImage(FileSync.EnumFileForDownload.Product, FileName);
            FileSync.FileDownloaded += FileSync_FileDownloaded;
          }
        }
        catch (Exception e)
        {
          Log.AppendError(e.Message);
        }
      }

    }

    /// <summary>
    /// Events are matched by checking whether the downloaded or failed file name contains FileName.
    /// A match unsubscribes this control, and only a successful download replaces Source, so a
    /// failure keeps the current image.
    /// </summary>
    void FileSync_FileDownloaded(object sender, FileSync.FileSyncProgressEventArgs e)
    {

      if (e.File != null && e.File.FilenameAndExtension.Contains(FileName))
      {
        FileSync.FileDownloaded -= FileSync_FileDownloaded;
        string file = Path.Combine(AppConfig.Instance["FolderImages"], FileName);
        Source = FileImageSource.FromFile(file);
      }
      else if (e.FailedFile != null && e.FailedFile.FilenameAndExtension.Contains(FileName))
        FileSync.FileDownloaded -= FileSync_FileDownloaded;

    }
    #endregion

    #region Properties
    public object CommandParameter
    {
      get
      {
        return GetValue(CommandParameterProperty);
      }
      set
      {
        SetValue(CommandParameterProperty, value);
      }
    }

    public ICommand Command
    {
      get { return (ICommand)GetValue(CommandProperty); }
      set { SetValue(CommandProperty, value); }
    }

    public object ProdutoId
    {
      get
      {
        return GetValue(ProdutoIdProperty);
      }
      set
      {
        SetValue(ProdutoIdProperty, value);
      }
    }

    /// <summary>
    /// Assigned only in GetPicture and read by the download handler to recognise its own file.
    /// </summary>
    string FileName { get; set; }

    #endregion

    #region Events

    public event EventHandler<EventArgs> Clicked = delegate { };

    #endregion

    #region Fields
    TapGestureRecognizer tapImage = new TapGestureRecognizer();

    public static readonly BindableProperty CommandParameterProperty = BindableProperty.Create(
      "CommandParameter",
      typeof(object),
      typeof(ProdutoImagem),
      null,
      BindingMode.TwoWay
      );
    /// <summary>
    /// Each non-null Command assignment attaches the handler and recognizer once, so reassigning it
    /// does not stack duplicate handlers.
    /// </summary>
    public static readonly BindableProperty CommandProperty = BindableProperty.Create(
      "Command",
      typeof(ICommand),
      typeof(ProdutoImagem),
      null,
      BindingMode.TwoWay,
      propertyChanging: (BindableObject bindable, object oldValue, object newValue) => {
        ProdutoImagem view = (ProdutoImagem)bindable;
        if (newValue !=null)
        {
          view.tapImage.Tapped -= view.TapImage_Tapped;
          view.tapImage.Tapped += view.TapImage_Tapped;
          // Two taps are required, so a single tap never runs the command.
          view.tapImage.NumberOfTapsRequired = 2;
          if (!view.GestureRecognizers.Contains(view.tapImage))
            view.GestureRecognizers.Add(view.tapImage);
        }
      }
      );
    public static readonly BindableProperty ProdutoIdProperty = BindableProperty.Create(
      "ProdutoId",
      typeof(object),
      typeof(ProdutoImagem),
      propertyChanging: (BindableObject bindable, object oldValue, object newValue) => {
        ProdutoImagem context = (ProdutoImagem)bindable;
        context.ProdutoId = newValue;
      },
      defaultValue: null,
      defaultBindingMode: BindingMode.OneWay
      );

    public struct TapLockedVars
    {
      public bool Locked;
    }
    #endregion

    #region Thread-safety - Tap locking
    /// <summary>
    /// The flag sits in a struct exposed as a property. So both acquire and release copy it out,
    /// change the copy and assign it back, because changing a field of the returned copy directly
    /// would not compile.
    /// </summary>
    TapLockedVars TapLocked { get; set; }

    protected bool AcquireTapLock()
    {
      var local = TapLocked;

      if (local.Locked) return false;

      if (local.Locked = true)
      {
        TapLocked = local;
        return local.Locked;
      }

      return false;
    }

    protected void ReleaseTapLock()
    {
      var local = TapLocked;
      local.Locked = false;
      TapLocked = local;
    }


    #endregion
  }
}
