/*
 * Holds the data of a boleto payment: its line code, expiration date, instruction lines and logo
 * URI. The expiration date is a non-nullable DateTime, so when it is never set it reads as
 * DateTime.MinValue.
 */
using System;

namespace commerce.Models.Sistema.Pagamentos.Moip.V2.Model
{
	public class Boleto
	{
		private string _lineCode;
		private DateTime _expirationDate;
		private LinhasInstrucao _instructionLines;
		private string _logoUri;

		public string LineCode
		{
			get { return _lineCode; }
			set { _lineCode = value; }
		}		
		
		public DateTime ExpirationDate
		{
			get { return _expirationDate; }
			set { _expirationDate = value; }
		}
		
		public LinhasInstrucao InstructionLines
		{
			get { return _instructionLines; }
			set { _instructionLines = value; }
		}
		
		public string LogoUri
		{
			get { return _logoUri; }
			set { _logoUri = value; }
		}
	}
}
