namespace commerce
{
	public partial class MensagensPage
	{
		/// <summary>
		/// Keys and icons of the messages page: the settings that show the cancel and delete actions,
		/// their icons, and the sample text measured for the row height.
		/// </summary>
		internal static class S
		{
			public const string MostrarCancelarPedido = nameof(MostrarCancelarPedido);
			public const string MostrarExcluirPedido = nameof(MostrarExcluirPedido);
			public const string setcor = "cancel.png";
			public const string OC = "delete.png";
			public const string M = "M";
		}
	}
}
