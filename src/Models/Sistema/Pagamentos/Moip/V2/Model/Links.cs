/*
 * Groups the related links: self, order, payment, multiorder, next and previous, each a Link.
 * Checkout is of type CheckoutMoip rather than Link, so it does not get Link's ToString, which
 * returns Href.
 */
namespace commerce.Models.Sistema.Pagamentos.Moip.V2.Model
{
	public class Links 
	{
		private Link _self;
		private Link _order;
		private Link _payment;
		private Link _multiorder;
		private Link _next;
		private Link _previous;
		private CheckoutMoip _checkout;

		public Link Self
		{
			get { return _self; }
			set { _self = value; }
		}

		public Link Order
		{
			get { return _order; }
			set { _order = value; }
		}

		public Link Payment
		{
			get { return _payment; }
			set { _payment = value; }
		}

		public Link Multiorder
		{
			get { return _multiorder; }
			set { _multiorder = value; }
		}

		public Link Next
		{
			get { return _next; }
			set { _next = value; }
		}

		public Link Previous
		{
			get { return _previous; }
			set { _previous = value; }
		}

		public CheckoutMoip Checkout
		{
			get { return _checkout; }
			set { _checkout = value; }
		}

	}
}
