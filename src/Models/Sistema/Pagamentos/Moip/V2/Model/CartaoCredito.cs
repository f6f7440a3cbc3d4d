/*
 * Holds a credit card's number, expiration, CVC, brand, masked digits, holder and public key. The
 * Hash property builds a small JSON text from the card fields and passes it, with PublicKey, to
 * EncrypIt.
 */
using System.Linq;
using System.Text;

namespace commerce.Models.Sistema.Pagamentos.Moip.V2.Model
{
	public partial class CartaoCredito
	{
		private string _id;
		private string _number;
		private int? _expirationMonth;
		private int? _expirationYear;
		private string _cvc;
		private BrandType _brand;
		private string _first6;
		private string _last4;
		private Portador _holder;
		private string _publicKey;

		public string Id
		{
			get { return _id; }
			set { _id = value; }
		}

		public string Number
		{
			get { return _number; }
			set { _number = value; }
		}

		public int? ExpirationMonth
		{
			get { return _expirationMonth; }
			set { _expirationMonth = value; }
		}

		public int? ExpirationYear
		{
			get { return _expirationYear; }
			set { _expirationYear = value; }
		}

		public string Cvc
		{
			get { return _cvc; }
			set { _cvc = value; }
		}

		public BrandType Brand
		{
			get { return _brand; }
			set { _brand = value; }
		}

		public string First6
		{
			get { return _first6; }
			set { _first6 = value; }
		}

		public string Last4
		{
			get { return _last4; }
			set { _last4 = value; }
		}

		public Portador Holder
		{
			get { return _holder; }
			set { _holder = value; }
		}

		public string PublicKey
		{
			get { return _publicKey; }
			set { _publicKey = value; }
		}

		/// <summary>
		/// Each read rebuilds the text from the current field values, so later changes to Number,
		/// Cvc or the expiration fields show up in the next Hash. The result is whatever EncrypIt
		/// returns for PublicKey and this text.
		/// </summary>
		public string Hash 
		{
			get 
			{
				// A null Cvc or expiration field appends nothing and leaves empty quotes. For
				// example, Cvc "012" gives "cvc":"012", and a null Cvc gives "cvc":"".
				StringBuilder sb = new StringBuilder();
				sb.Append("{\"number\":\"");
				sb.Append(this.Number);
				sb.Append("\",\"cvc\":\"");
				sb.Append(this.Cvc);
				// Month and year are appended as plain numbers without padding; month 5 and year
				// 2030 give "expirationMonth":"5" and "ExpirationYear":"2030".
				sb.Append("\",\"expirationMonth\":\"");
				sb.Append(this.ExpirationMonth);
				sb.Append("\",\"ExpirationYear\":\"");
				sb.Append(this.ExpirationYear);
				// Closes the JSON object.
				sb.Append("\"}");
				return EncrypIt(this.PublicKey, sb.ToString());
			}
		}
	}
}
