/*
 * Turns a product Guid into an image source for its first photo. PRODUTO_FOTO rows for that
 * product are read under a connection lock and ordered by PRODUTOFOTO_ID. The first row's ARQUIVO
 * is then joined to the folder stored in AppConfig under aka.bje.cM(). A null or empty Guid, or no
 * rows, gives the file named by aka.bje.Gr().
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using commerce.Util;
using Xamarin.Forms;
using System.Linq;
using commerce.DB;

namespace commerce.Converter
{
	public class GridImageConverter : IValueConverter
	{
		public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
		{
			if (value != null && (Guid) value != Guid.Empty)
			{
				List<PRODUTO_FOTO> query = null;
				var connection = Database.GetConnection(false);
				using (connection.Lock(aka.bje.NF()))
				{
					query = connection.Table<PRODUTO_FOTO>()
						.Where(x => x.ID_PRODUTO == (Guid) value)
						.OrderBy(x => x.PRODUTOFOTO_ID)
						.ToList();
				}
				return query?.Count > 0 ? ImageSource.FromFile(Path.Combine(AppConfig.Instance[aka.bje.cM()], query.FirstOrDefault()?.ARQUIVO)) : ImageSource.FromFile(aka.bje.Gr());
			}
			return ImageSource.FromFile(aka.bje.Gr());
		}

		public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
		{
			return null;
		}
	}
}
