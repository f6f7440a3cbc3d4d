namespace commerce.Util
{
    /// <summary>
    /// Texts of the log and of the stored settings: the user settings store booleans as
    /// "SIM"/"NAO", the values the options page writes.
    /// </summary>
    internal static class Label_Util
    {
        public const string LBL_TRUE = "SIM";
        public const string LBL_FALSE = "NAO";
        public const string LBL_EMPTY = "";
        public const string LBL_ERRO_GENERICO = "Log_ErroGenerico";
        public const string LBL_LOG_INIT = "Log_ErroAoIniciar";
        public const string MSG_LOG_1 = "Método: {0}\n";
        public const string MSG_LOG_2 = "Arquivo: {0}\n";
        public const string MSG_LOG_3 = "Linha: {0}\n";
        public const string MSG_LOG_4 = "Mensagem: {0}";
        public const string MSG_LOG_5 = "Erro: {0}\n";
        public const string MSG_LOG_6 = "Pilha: {0}";
    }

    internal static class LogDB
    {
        /// <summary>
        /// {0}: last holder of the log lock, {1}: the caller that gave up waiting.
        /// </summary>
        public const string MSG_ERRO_LOCK = "Tempo esgotado aguardando o log, em uso por {0} (pedido por {1})";
    }
}
