/*
 * Records an event's creation time, type and description. The type is free text rather than an
 * enum, so any value is accepted.
 */
using System;

namespace commerce.Models.Sistema.Pagamentos.Moip.V2.Model
{
	public class Evento
	{
		private DateTime _createdAt;
		private string _type;
		private string _description;

		public DateTime CreatedAt
		{
			get { return _createdAt; }
			set { _createdAt = value; }
		}

		public string Type
		{
			get { return _type; }
			set { _type = value; }
		}

		public string Description
		{
			get { return _description; }
			set { _description = value; }
		}
	}
}
