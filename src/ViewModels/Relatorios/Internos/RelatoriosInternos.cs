namespace commerce.ViewModels.Relatorios.Internos
{
	/// <summary>
	/// A grid row of four values, read by the columns as V1 to V4.
	/// </summary>
	public class Tupla<T1, T2, T3, T4>
	{
		public Tupla(T1 v1, T2 v2, T3 v3, T4 v4)
		{
			V1 = v1; V2 = v2; V3 = v3; V4 = v4;
		}

		public T1 V1 { get; }
		public T2 V2 { get; }
		public T3 V3 { get; }
		public T4 V4 { get; }
	}

	static class LockScope
	{
		public const string Read = nameof(Read);
	}

	/// <summary>
	/// Setting keys of the order history, stored under their own names.
	/// </summary>
	static class Chave
	{
		public const string CadastroClienteExibirVendedorAssociado = nameof(CadastroClienteExibirVendedorAssociado);
		public const string UID_MODULO_VENDEDOR = nameof(UID_MODULO_VENDEDOR);
		public const string ModoPiloto = nameof(ModoPiloto);
		public const string FilterByVendedor = nameof(FilterByVendedor);
	}

	/// <summary>
	/// Display formats of the report grids: date, money and whole number.
	/// </summary>
	static class DataTemplate
	{
		public const string DateTemplate = "d";
		public const string MoedaTemplate = "C2";
		public const string NumericoInteiroTemplate = "N0";
	}

	/// <summary>
	/// Table and columns of the sales orders that the order history reads.
	/// </summary>
	static class PEDIDOVENDA
	{
		public const string ID_PEDIDOVENDA = nameof(ID_PEDIDOVENDA), ID_CLIENTE = nameof(ID_CLIENTE), ID_VENDEDOR = nameof(ID_VENDEDOR),
			ID_TPPEDIDOSTATUS = nameof(ID_TPPEDIDOSTATUS), PDV_DTENTREGA = nameof(PDV_DTENTREGA), PDV_DTFATURAMENTO = nameof(PDV_DTFATURAMENTO),
			PDV_NUMERO = nameof(PDV_NUMERO), PDV_TOTAL = nameof(PDV_TOTAL), PDV_MOTIVO = nameof(PDV_MOTIVO);
	}
}
