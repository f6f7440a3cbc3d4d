using commerce.Terminal;

namespace commerce.Pages.Relatorios
{
	/// <summary>
	/// How a server report asks for its filter before it runs; the values are RELAT.TIPO.
	/// </summary>
	enum TipoRelat { Simples, Data, Cliente_Data, Cliente, ClienteData, Selecao, Grafico }

	static class DbLock
	{
		public const string Read = nameof(Read);
	}

	/// <summary>
	/// Setting keys of the reports, stored under their own names, and the namespace of the
	/// entity classes named by RELAT.TAB_FILT.
	/// </summary>
	static class BaseConstants
	{
		public const string VENDEDOR_ID = nameof(VENDEDOR_ID);
		public const string COMISSAO_VENDA = nameof(COMISSAO_VENDA);
		public const string COMISSAO_NOVIDADE = nameof(COMISSAO_NOVIDADE);
		public const string CLASSEPATH = "commerce.DB.";
	}

	/// <summary>
	/// Report page helpers: numbered texts, the settings, the money format and the columns that
	/// name a status and a client.
	/// </summary>
	static class Farm
	{
		/// <summary>
		/// The numbered texts stand in the hidden string table; the slots are never filled, so
		/// each fails at run time as the other hidden strings do.
		/// </summary>
		static string[] textos;
		public static string Str(int n) => textos[n];
		public static TerminalParams Sys() => TerminalParams.Instance;
		public static string Mon() => "c";
		public static Campo StSys() => new Campo(nameof(DB.TPPEDIDOSTATUS.DESCRICAO));
		public static Campo StCli() => new Campo(nameof(DB.CLIENTE.NOME));

		internal sealed class Campo
		{
			readonly string nome;
			internal Campo(string nome) => this.nome = nome;
			public string getSqlString() => nome;
		}
	}
}
