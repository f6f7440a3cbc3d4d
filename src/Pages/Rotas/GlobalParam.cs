namespace commerce.Util
{
    /// <summary>
    /// Setting that holds the visible fields of the extra-client list, a flag string read by index.
    /// </summary>
    public static class GlobalParam
    {
        public const string VARIOS_PARAM = nameof(VARIOS_PARAM);
    }

    /// <summary>
    /// Setting that holds the visible fields of the zone list, the one its row height reads.
    /// </summary>
    static class Config
    {
        public const string CamposVisiveis = Terminal.TerminalParams.CamposVisiveis;
    }
}
