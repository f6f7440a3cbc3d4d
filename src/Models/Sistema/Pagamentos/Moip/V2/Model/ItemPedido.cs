/*
 * Describes one order line: product, quantity, detail and price. Quantity and Price are plain ints
 * with no range checks, so they read as 0 when unset.
 */
namespace commerce.Models.Sistema.Pagamentos.Moip.V2.Model
{
	public class ItemPedido
	{
		private string _product;
		private int _quantity;
		private string _detail;
		private int _price;

		public string Product
		{
			get { return _product; }
			set { _product = value; }
		}

		public int Quantity
		{
			get { return _quantity; }
			set { _quantity = value; }
		}

		public string Detail
		{
			get { return _detail; }
			set { _detail = value; }
		}

		public int Price
		{
			get { return _price; }
			set { _price = value; }
		}
	}
}
