/*
 * Records who cancelled something, plus a numeric code and a description. Code is a plain int, so
 * when it is never set it reads as 0.
 */
namespace commerce.Models.Sistema.Pagamentos.Moip.V2.Model
{
	public class DetalhesCancelamento
	{
		private CancelledByType _cancelledBy;
		private int _code;
		private string _description;

		public CancelledByType CancelledBy
		{
			get { return _cancelledBy; }
			set { _cancelledBy = value; }
		}

		public int Code
		{
			get { return _code; }
			set { _code = value; }
		}

		public string Description
		{
			get { return _description; }
			set { _description = value; }
		}
	}
}
