using System;

namespace commerce.ViewModels.Mensagens
{
	public partial class Mensagem
	{
		/// <summary>
		/// Sender of the messages the system writes itself; no recipient has this id.
		/// </summary>
		internal const string MsgFrom = "0";

		/// <summary>
		/// Recipient names are shown one per line.
		/// </summary>
		static readonly string INFORMATIONSEPARATOR2 = Environment.NewLine;
	}

	static class CHAR
	{
		public const string SEMICOLON = ";";
		public const string SPACE = " ";
	}

	static class DATETIMEFORMAT
	{
		public const string TIMESHORT = "t";
		public const string DATETIMESHORT = "g";
	}

	/// <summary>
	/// Names of the database locks taken by the message screens.
	/// </summary>
	static class LOCKED
	{
		public const string OUTBOX_INSERT = nameof(OUTBOX_INSERT);
		public const string MSGDEST_SELECT = nameof(MSGDEST_SELECT);
		public const string INBOX_SELECT = nameof(INBOX_SELECT);
	}

	/// <summary>
	/// Lock names of the message list: delete, inbox load and outbox load.
	/// </summary>
	static class FontImageSource
	{
		public const string IcProdEmp = nameof(IcProdEmp);
		public const string IcEstoque = nameof(IcEstoque);
		public const string IcEstProd = nameof(IcEstProd);
	}
}

namespace commerce.Util
{
	static class UserLogin
	{
		/// <summary>
		/// The user's login, as Login stores it in the user settings.
		/// </summary>
		public static string USER_LOGIN => UserConfig.Instance.getString(aka.bje.qe());
	}
}
