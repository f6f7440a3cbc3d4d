/*
 * Holds one link's title, address and redirect address.
 */
namespace commerce.Models.Sistema.Pagamentos.Moip.V2.Model
{
	public class Link
	{
		private string _title;
		private string _href;
		private string _redirectHref;

		public string Title
		{
			get { return _title; }
			set { _title = value; }
		}

		public string Href
		{
			get { return _href; }
			set { _href = value; }
		}

		public string RedirectHref
		{
			get { return _redirectHref; }
			set { _redirectHref = value; }
		}

		/// <summary>
		/// Returns only Href, so a Link placed in string formatting prints its address, or an empty
		/// string when Href is null.
		/// </summary>
		public override string ToString()
		{
			return Href;
		}
	}
}
