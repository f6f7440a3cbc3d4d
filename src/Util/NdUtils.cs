namespace commerce.Util
{
    /// <summary>
    /// Column names and texts the entity classes use for their display properties.
    /// </summary>
    internal static class NdUtils
    {
        public const string PropNome = "NOME";
        public const string PropDescricao = "DESCRICAO";
        public const string Space = " ";
        public const string Blank = "";
        /// <summary>
        /// CNPJ/CPF of an unexpected length is shown as its plain number.
        /// </summary>
        public const string getCnpj = "{0}";
    }

    /// <summary>
    /// Column read by the PEDIDO look-ups of a description by id.
    /// </summary>
    internal static class Final
    {
        public const string CONN = NdUtils.PropDescricao;
    }

    internal static class DbCAT
    {
        /// <summary>
        /// Column holding the description of a stock location.
        /// </summary>
        public static string Sqlite_db() => NdUtils.PropDescricao;
    }

    /// <summary>
    /// Icons of a pending client's situation: new, approved (1), refused (2), waiting.
    /// </summary>
    internal static class AppFiles
    {
        public const string imgPND24 = "pnd_novo.png";
        public const string imgPND10 = "pnd_aprovado.png";
        public const string imgPND8 = "pnd_reprovado.png";
        public const string imgPND9 = "pnd_aguardando.png";
    }
}
