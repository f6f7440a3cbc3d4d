namespace commerce.Controls
{
	/// <summary>
	/// Texts and bindable property names of NumericEntry.
	/// </summary>
	internal static class Translator
	{
		/// <summary>
		/// Sample measured to size the step buttons: "8" is the widest digit.
		/// </summary>
		public const string EIGHTTOINFINITIEDIGITS = "8888";
		public const string AMOUNT = "Quantidade";
		public const string NEGATIVESIGN = "-";
		public const string POSITIVESIGN = "+";
		public const string EMPTY = "";
		public const string CK102 = "MinValue";
		public const string MAXVALUE = "MaxValue";
		public const string ISENABLE = "IsEnable";
		public const string ADDING = "Step";
		public const string C = "Value";
		public const string DECIMALSYMBOL = "DefaultValue";
	}
}
