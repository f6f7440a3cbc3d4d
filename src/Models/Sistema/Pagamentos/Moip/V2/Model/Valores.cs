namespace commerce.Models.Sistema.Pagamentos.Moip.V2.Model
{
	// Parts of the gateway's answers that the app carries without reading them.

	/// <summary>Amounts of an entry (Lancamento.Amount).</summary>
	public class Valores { }

	/// <summary>Instalment an entry belongs to (Lancamento.Occurrence).</summary>
	public class Parcela { }

	/// <summary>Bank account of a payment method (MeioPagamento.BankAccount).</summary>
	public class ContaBancaria { }

	/// <summary>Checkout links of an order (Links.Checkout).</summary>
	public class CheckoutMoip { }
}
