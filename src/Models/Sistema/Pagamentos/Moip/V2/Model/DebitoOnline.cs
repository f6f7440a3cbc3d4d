/*
 * Holds an online debit's bank number, bank name, expiration date and return URI. The expiration
 * date is a non-nullable DateTime, so when it is never set it reads as DateTime.MinValue.
 */
using System;

namespace commerce.Models.Sistema.Pagamentos.Moip.V2.Model
{
	public class DebitoOnline
	{
		private string _bankNumber;
		private string _bankName;
		private DateTime _dataExpiracaoBoleto;
		private string _returnUri;

		public string BankNumber
		{
			get { return _bankNumber; }
			set { _bankNumber = value; }
		}

		public string BankName
		{
			get { return _bankName; }
			set { _bankName = value; }
		}

		public DateTime DataExpiracaoBoleto
		{
			get { return _dataExpiracaoBoleto; }
			set { _dataExpiracaoBoleto = value; }
		}

		public string ReturnUri
		{
			get { return _returnUri; }
			set { _returnUri = value; }
		}
	}
}
