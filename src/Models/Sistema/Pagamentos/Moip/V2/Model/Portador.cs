namespace commerce.Models.Sistema.Pagamentos.Moip.V2.Model
{
	/// <summary>
	/// Holder of a credit card: name, birth date and tax document, as the card page fills them.
	/// </summary>
	public class Portador
	{
		public string Fullname { get; set; }
		public string Birthdate { get; set; }
		public Documento TaxDocument { get; set; }
	}
}
