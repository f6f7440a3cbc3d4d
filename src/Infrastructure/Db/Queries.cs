namespace commerce.Infrastructure.Db.Queries
{
	/// <summary>
	/// SQL and texts used by the client brands and the sub-order list. Brands come as
	/// (MARCA_ID, DESCRICAO, ticked, CLIENTEPNDMARCA_ID).
	/// </summary>
	public static class Queries
	{
		/// <summary>
		/// All brands, none linked yet; {0} is 1 to tick them all, 0 to leave them unticked.
		/// </summary>
		public const string MARCAS_SEM_ORIGEM_BY_CLIENTE_MARCA = "SELECT MARCA_ID AS Item1, DESCRICAO AS Item2, {0} AS Item3 FROM MARCA ORDER BY ORDEM, DESCRICAO";
		/// <summary>
		/// All brands, ticked where the pending client (the parameter) has them.
		/// </summary>
		public const string MARCAS_COM_ORIGEM_BY_CLIENTE = "SELECT M.MARCA_ID AS Item1, M.DESCRICAO AS Item2, C.CLIENTEPNDMARCA_ID IS NOT NULL AS Item3, C.CLIENTEPNDMARCA_ID AS Item4 FROM MARCA M LEFT JOIN CLIENTE_PND_MARCA C ON C.ID_MARCA = M.MARCA_ID AND C.ID_CLIENTEPND = ? ORDER BY M.ORDEM, M.DESCRICAO";
		/// <summary>
		/// Only the brands the pending client (the parameter) has.
		/// </summary>
		public const string MARCAS_COM_ORIGEM_BY_CLIENTE_MARCA = "SELECT M.MARCA_ID AS Item1, M.DESCRICAO AS Item2, 1 AS Item3, C.CLIENTEPNDMARCA_ID AS Item4 FROM MARCA M JOIN CLIENTE_PND_MARCA C ON C.ID_MARCA = M.MARCA_ID WHERE C.ID_CLIENTEPND = ? ORDER BY M.ORDEM, M.DESCRICAO";
		public const string DELETE_MARCAN_BY_CLIENTE = "DELETE FROM CLIENTE_PND_MARCA WHERE ID_CLIENTEPND = ?";

		/// <summary>
		/// {0} the sub-order index, {1} the order label.
		/// </summary>
		public const string title_subpedido = "{1} {0}";
		public const string subpedido_suffix_estloc = " - ";
		public const string subpedido_suffix_repres = " - ";
	}
}
