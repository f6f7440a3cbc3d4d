/*
 * ProdutoCor holds a product's colour data and supplies its image. The ProdutoImagem getter, built
 * inside Property.Get, looks for ProdutoImagemFileName plus ".png" in the configured images
 * folder. If that file is missing, it requests a download from FileSync, subscribes to
 * FileDownloaded and returns a placeholder. When a matching file arrives, the handler unsubscribes
 * and invalidates ProdutoImagem so it is read again.
 */
using commerce.Resources;
using commerce.Services;
using commerce.Util;
using System;
using Xamarin.Forms;

namespace commerce.ViewModels.Produtos
{
    public class ProdutoCor : Base
    {

        public new Guid PRODUTO_ID { get; set; }
        public new Xamarin.Forms.ImageSource Descricao { get; set; }
        public string ProdutoImagemFileName { get; set; }
        public string COR1 { get; set; }
        public string COR2 { get; set; }
        public int ORDEM { get; set; }

        static class Formats
        {
            public const string ImageExtension = ".png";
            public const string AppConfig = CustomConfig.PATH_IMAGES;
            /// <summary>
            /// Passed both to Property.Invalidate and to Log; nameof keeps it equal to the
            /// property's name if the property is renamed.
            /// </summary>
            public const string ImageSourceProp = nameof(ProdutoCor.ProdutoImagem);
            public const string ClassCaller = "ProdutoCor.cs";
        }


        public Xamarin.Forms.ImageSource ProdutoImagem
        {
            get
            {
                return Property.Get(() =>
                {
                    if (!string.IsNullOrEmpty(ProdutoImagemFileName))
                    {
                        try
                        {
                            // For example, "abc" becomes "abc.png".
                            var newFileName = $"{ProdutoImagemFileName}{Formats.ImageExtension}";
                            var localpath = System.IO.Path.Combine(AppConfig.Instance[Formats.AppConfig], newFileName);

                            if (System.IO.File.Exists(localpath))
                            {
                                return ImageSource.FromFile(localpath);
                            }
                            else
                            {
                                // The placeholder is returned now; OnFileDownloaded refreshes the
                                // property once FileSync reports this file.
                                RequestProductImage();

                                return ImageSource.FromFile(@"controls/bitmaps/noimage.png");
                            }
                        }
                        catch (Exception e)
                        {
                            // After logging, control falls through to the placeholder below.
                            Log.AppendError(e.Message, Formats.ImageSourceProp, Formats.ClassCaller, 43);
                        }
                    }
                    return ImageSource.FromFile($@"controls/bitmaps/noimage.png");
                });
            }
        }

        void RequestProductImage()
        {
            FileSync.Instance.DownloadProdutoImage(FileSync.EnumFileForDownload.Product, ProdutoImagemFileName);
            // FileDownloaded is reached through the type, so the handler is attached to that
            // type-level event.
            FileSync.FileDownloaded += OnFileDownloaded;
        }

        void OnFileDownloaded(object sender, FileSync.FileSyncProgressEventArgs g)
        {
            // Matching is by substring, so any file name that contains ProdutoImagemFileName
            // counts.
            if (g.File != null && g.File.FilenameAndExtension.Contains(ProdutoImagemFileName))
            {
                FileSync.FileDownloaded -= OnFileDownloaded;
                Property.Invalidate(Formats.ImageSourceProp);
                return;
            }

            // On failure the handler is removed without invalidating, so the placeholder remains.
            if (g.FailedFile != null && g.FailedFile.FilenameAndExtension.Contains(ProdutoImagemFileName))
            {
                FileSync.FileDownloaded -= OnFileDownloaded;
            }
        }
    }
}
