/*
 * Per-product image view model: ProdutoImagem and ProdutoThumb each build an ImageSource from a
 * file in the PROD_IMAGES_PATH folder, and the thumbnail's name is the image name plus
 * ThumbExtension. When the file is missing, the getter asks FileSync to download it, subscribes to
 * the FileDownloaded event and returns a placeholder icon. When a download whose name contains
 * this image name completes, the handler unsubscribes and invalidates both properties through
 * Property, so the next read builds them again. A failed download only unsubscribes.
 */
using System;
using System.IO;
using System.Windows.Input;
using commerce.Infrastructure.Mvvm;
using commerce.Services;
using commerce.Util;
using Xamarin.Forms;
using static commerce.Services.FileSync;
using Nextdata.Extensions;

namespace commerce.ViewModels.Produtos
{
    public class ProdutoFoto : Base
    {
        string _ProdutoImagemFileName;
        /// <summary>
        /// Holds a bare file name with no folder; setting it raises no change notification.
        /// </summary>
        public string ProdutoImagemFileName
        {
            get { return _ProdutoImagemFileName; }
            set
            {
                _ProdutoImagemFileName = value;
            }
        }

        ICommand _Tapped;
        public ICommand Tapped
        {
            get { return _Tapped; }
            set
            {
                _Tapped = value;
            }
        }

        /// <summary>
        /// Built through Property.Get under this property's name; the download handler invalidates
        /// that name once the file arrives.
        /// </summary>
        public ImageSource ProdutoImagem
        {
            get
            {
                return Property.Get(() =>
                {
                    if (!string.IsNullOrEmpty(ProdutoImagemFileName))
                    {
                        try
                        {
                            string image = ProdutoImagemFileName;
                            // For example, the name "123.jpg" is looked up as 123.jpg inside the
                            // PROD_IMAGES_PATH folder.
                            string localFilename = Path.Combine(AppConfig.Instance["PROD_IMAGES_PATH"], image);
                            if (File.Exists(localFilename))
                                return ImageSource.FromFile(localFilename);
                            else
                            {
                                BaixarImagem();
                                return ImageSource.FromFile(Resources.AppResources.QuestionProductIcon);
                            }
                        }
                        catch (Exception ex)
                        {
                            // The error is logged, and the code falls through to the placeholder
                            // below.
                            Log.AppendError(ex.Message, nameof(ProdutoImagem));
                        }
                    }
                    return ImageSource.FromFile(Resources.AppResources.QuestionProductIcon);
                }, null, nameof(ProdutoImagem));
            }
        }

        public ImageSource ProdutoThumb
        {
            get
            {
                return Property.Get(() =>
                {
                    if (!string.IsNullOrEmpty(ProdutoImagemFileName))
                    {
                        try
                        {
                            // The thumbnail file is named after the image with ThumbExtension
                            // appended.
                            string image = ProdutoImagemFileName + Resources.AppResources.ThumbExtension;
                            string localFilename = Path.Combine(AppConfig.Instance["PROD_IMAGES_PATH"], image);
                            if (File.Exists(localFilename))
                                return ImageSource.FromFile(localFilename);
                            else
                            {
                                BaixarImagem();
                                return ImageSource.FromFile(Resources.AppResources.QuestionProductIcon);
                            }
                        }
                        catch (Exception ex)
                        {
                            Log.AppendError(ex.Message, nameof(ProdutoThumb));
                        }
                    }
                    return ImageSource.FromFile(Resources.AppResources.QuestionProductIcon);
                }, null, nameof(ProdutoThumb));
            }
        }

        /// <summary>
        /// Shared by both getters, so a missing image and a missing thumbnail each start a request
        /// and add a subscription.
        /// </summary>
        void BaixarImagem()
        {
            FileSync.Instance.DownloadProdutoImage(FileSync.EnumFileForDownload.Product, ProdutoImagemFileName);
            FileDownloaded += ProdutoFoto_FileDownloaded;
        }

        void ProdutoFoto_FileDownloaded(object sender, FileSyncProgressEventArgs e)
        {
            // Matching uses Contains, so the thumbnail file, whose name contains the image name,
            // also satisfies the test, and either download refreshes both properties.
            if (e.File != null && (e.File.FilenameAndExtension.Contains(ProdutoImagemFileName)))
            {
                FileDownloaded -= ProdutoFoto_FileDownloaded;
                Property.Invalidate(nameof(ProdutoImagem));
                Property.Invalidate(nameof(ProdutoThumb));
            }
            else if (e.FailedFile != null && (e.FailedFile.FilenameAndExtension.Contains(ProdutoImagemFileName)))
                FileDownloaded -= ProdutoFoto_FileDownloaded;
        }
    }
}
