/*
 * Pairs a payment method type with one slot for each kind of payment data: credit card, boleto,
 * online debit and bank account. Nothing in this class ties Method to which slot is filled, so a
 * caller must keep the two consistent.
 */
namespace commerce.Models.Sistema.Pagamentos.Moip.V2.Model
{
	public class MeioPagamento
	{
		private MethodType _method;
		private CartaoCredito _creditCard;
		private Boleto _boleto;
		private DebitoOnline _onlineDebit;
		private ContaBancaria _bankAccount;

		public MethodType Method
		{
			get { return _method; }
			set { _method = value; }
		}

		public CartaoCredito CreditCard
		{
			get { return _creditCard; }
			set { _creditCard = value; }
		}

		public Boleto Boleto
		{
			get { return _boleto; }
			set { _boleto = value; }
		}

		public DebitoOnline OnlineDebit
		{
			get { return _onlineDebit; }
			set { _onlineDebit = value; }
		}

		public ContaBancaria BankAccount
		{
			get { return _bankAccount; }
			set { _bankAccount = value; }
		}
	}
}
