namespace commerce.Infrastructure
{
	/// <summary>
	/// Names shared by the product page, the reports and the file sync. Setting keys are stored
	/// under their own names.
	/// </summary>
	public static partial class Constantes
	{
		// The file sync's sign-in: the user, password and company Login stores.
		public static string SettingsDefaultUser => aka.bje.ED();
		public static string SettingsDefaultPassword => aka.bje.Ed();
		public static string SettingsDefaultCompanyId => aka.bje.Ef();

		// Partner shares of the accumulated flex: session keys, then the row labels.
		public const string CLIENTE_SOCIO_VENDEDOR_PERC = nameof(CLIENTE_SOCIO_VENDEDOR_PERC);
		public const string CLIENTE_SOCIO_SUPERVISOR_PERC = nameof(CLIENTE_SOCIO_SUPERVISOR_PERC);
		public const string CLIENTE_SOCIO_ADM_PERC = nameof(CLIENTE_SOCIO_ADM_PERC);
		public const string CLIENTE_SOCIO_REPRESENTANTE_PERC = nameof(CLIENTE_SOCIO_REPRESENTANTE_PERC);
		public const string CLIENTE_SOCIO_PARTICULAR_PERC = nameof(CLIENTE_SOCIO_PARTICULAR_PERC);
		public const string CLIENTE_SOCIO_TODOS = "Todos";
		public const string CLIENTE_SOCIO_VENDEDOR = "Vendedor";
		public const string CLIENTE_SOCIO_REPRESENTANTE = "Representante";
		public const string CLIENTE_SOCIO_SUPERVISOR = "Supervisor";
		public const string CLIENTE_SOCIO_PARTICULAR = "Particular";
		public const string CLIENTE_SOCIO_ADM = "Administração";

		/// <summary>
		/// Key and value of a dictionary entry shown as a grid row.
		/// </summary>
		public const string COL_CHAVE = "Key";
		public const string COL_VALOR = "Value";
		public const string DF2 = "N2";

		// Product price list, one (table, price) per price table: PrecoFrom [UNION ALL PrecoMenos1From]
		// " WHERE PRODUTO_ID = ? " PrecoGroupBy. The caller's WHERE reaches only the last select, so
		// the closing part filters the whole list again with the same parameter (?1).
		public const string PrecoFrom = "SELECT Item1, MIN(Item2) AS Item2 FROM (SELECT T.DESCRICAO AS Item1, P.VALOR AS Item2, P.ID_PROD AS PRODUTO_ID FROM PRECO P JOIN TABPRECO T ON T.TABPRECO_ID = P.ID_TAB ";
		/// <summary>
		/// The second source: the quantity-break prices.
		/// </summary>
		public const string PrecoMenos1From = "SELECT T.DESCRICAO, Q.VALOR, Q.ID_PROD AS PRODUTO_ID FROM PRECOQNT Q JOIN TABPRECO T ON T.TABPRECO_ID = Q.ID_TAB";
		public const string PrecoGroupBy = ") WHERE PRODUTO_ID = ?1 GROUP BY Item1 ORDER BY Item1";

		// Product title lines.
		public const string strBreakLine = "\n";
		public const string Grade = "Grade: ";
		/// <summary>
		/// Appended without a break line of its own, so it starts one.
		/// </summary>
		public const string strOrigem = "\nOrigem: ";

		public static class Pref_Contantes
		{
			public const string HISTORICO_PROD_DET1_ARRAY = nameof(HISTORICO_PROD_DET1_ARRAY);
		}
	}
}
