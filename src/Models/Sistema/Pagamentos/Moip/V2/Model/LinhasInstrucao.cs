/*
 * Holds up to three instruction lines as separate text values; any of them may stay null.
 */
namespace commerce.Models.Sistema.Pagamentos.Moip.V2.Model
{
	public class LinhasInstrucao
	{
		private string _first;
		private string _second;
		private string _third;

		public string First
		{
			get { return _first; }
			set { _first = value; }
		}

		public string Second
		{
			get { return _second; }
			set { _second = value; }
		}

		public string Third
		{
			get { return _third; }
			set { _third = value; }
		}
	}
}
