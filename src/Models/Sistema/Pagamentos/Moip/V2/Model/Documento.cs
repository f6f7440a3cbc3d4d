/*
 * Pairs a document type with its number, which is held as text.
 */
using System;

namespace commerce.Models.Sistema.Pagamentos.Moip.V2.Model
{
	public class Documento
	{
		private DocumentType _type;
		private string _number;

		public DocumentType Type {
			get { return _type; }
			set { _type = value; }
		}

		public string Number {
			get { return _number; }
			set { _number = value; }
		}
	}
}
