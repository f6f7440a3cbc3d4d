namespace commerce.Util
{
	/// <summary>
	/// Stored flag values ("T"/"F", as the settings store them) and the log texts.
	/// </summary>
	public static class Label_Util
	{
		public const string LBL_TRUE = "T";
		public const string LBL_FALSE = "F";
		public const string LBL_EMPTY = "";
		public const string LBL_LOG_INIT = "Falha ao iniciar o log";
		public const string LBL_ERRO_GENERICO = "Erro ao gravar o log";
		public const string MSG_LOG_1 = "Método: {0}\n";
		public const string MSG_LOG_2 = "Arquivo: {0}\n";
		public const string MSG_LOG_3 = "Linha: {0}\n";
		public const string MSG_LOG_4 = "Mensagem: {0}";
		public const string MSG_LOG_5 = "Erro: {0}\n";
		public const string MSG_LOG_6 = "Pilha: {0}";
	}
}
