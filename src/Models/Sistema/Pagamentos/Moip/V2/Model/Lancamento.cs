/*
 * Describes an entry with its identifier, event, status, operation, amount, description,
 * occurrence, timestamps and links. Identifier, status, operation and each timestamp are nullable,
 * so a value that was never set stays null and can be told apart from 0, the first enum member or
 * DateTime.MinValue.
 */
using System;

namespace commerce.Models.Sistema.Pagamentos.Moip.V2.Model
{
	public class Lancamento
	{
		private int? _id;
		private string _event;
		private EntryStatusType? _status;
		private OperationType? _operation;
		private Valores _amount;
		private string _description;
		private Parcela _occurrence;
		private DateTime? _scheduledFor;
		private DateTime? _settledAt;
		private DateTime? _updatedAt;
		private DateTime? _createAt;
		private Links _linksValue;

		public int? Id
		{
			get { return _id; }
			set { _id = value; }
		}

		public string Event
		{
			get { return _event; }
			set { _event = value; }
		}

		public EntryStatusType? Status
		{
			get { return _status; }
			set { _status = value; }
		}

		public OperationType? Operation
		{
			get { return _operation; }
			set { _operation = value; }
		}

		public Valores Amount
		{
			get { return _amount; }
			set { _amount = value; }
		}

		public string Description
		{
			get { return _description; }
			set { _description = value; }
		}

		public Parcela Occurrence
		{
			get { return _occurrence; }
			set { _occurrence = value; }
		}

		public DateTime? ScheduledFor
		{
			get { return _scheduledFor; }
			set { _scheduledFor = value; }
		}

		public DateTime? SettledAt
		{
			get { return _settledAt; }
			set { _settledAt = value; }
		}

		public DateTime? UpdatedAt
		{
			get { return _updatedAt; }
			set { _updatedAt = value; }
		}

		public DateTime? CreateAt
		{
			get { return _createAt; }
			set { _createAt = value; }
		}

		/// <summary>
		/// The property itself is named _links, so its backing field needs a different name,
		/// _linksValue; a field and a property in one class cannot share a name.
		/// </summary>
		public Links _links
		{
			get { return _linksValue; }
			set { _linksValue = value; }
		}
	}
}
