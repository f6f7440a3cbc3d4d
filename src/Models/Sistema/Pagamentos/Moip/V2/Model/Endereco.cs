/*
 * Holds a postal address as eight text fields with no validation or formatting. Because street
 * number and zip code are strings rather than numbers, a value such as "00123" keeps its leading
 * zeros exactly as it was given.
 */
namespace commerce.Models.Sistema.Pagamentos.Moip.V2.Model
{
	public class Endereco
	{
		private string _street;
		private string _streetNumber;
		private string _complement;
		private string _district;
		private string _city;
		private string _state;
		private string _country;
		private string _zipCode;

		public string Street
		{
			get { return _street; }
			set { _street = value; }
		}

		public string StreetNumber
		{
			get { return _streetNumber; }
			set { _streetNumber = value; }
		}

		public string Complement
		{
			get { return _complement; }
			set { _complement = value; }
		}

		public string District
		{
			get { return _district; }
			set { _district = value; }
		}
		public string City
		{
			get { return _city; }
			set { _city = value; }
		}	
		public string State
		{
			get { return _state; }
			set { _state = value; }
		}

		public string Country
		{
			get { return _country; }
			set { _country = value; }
		}

		public string ZipCode
		{
			get { return _zipCode; }
			set { _zipCode = value; }
		}
	}
}
