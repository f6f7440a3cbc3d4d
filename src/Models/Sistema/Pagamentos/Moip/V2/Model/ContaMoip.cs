/*
 * Holds a payment-provider account's login, full name and identifier as plain text, with no checks
 * on any value.
 */
namespace commerce.Models.Sistema.Pagamentos.Moip.V2.Model
{
	public class ContaMoip
	{
		private string _login;
		private string _fullname;
		private string _id;

		public string Login
		{
			get { return _login; }
			set { _login = value; }
		}
		
		public string Fullname
		{
			get { return _fullname; }
			set { _fullname = value; }
		}

		public string Id
		{
			get { return _id; }
			set { _id = value; }
		}
	}
}
