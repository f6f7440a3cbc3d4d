namespace commerce.Util
{
    /// <summary>
    /// Setting that holds the visible fields of the extra-client list, a flag string read by index.
    /// </summary>
    public static class GlobalParam
    {
        public const string VARIOS_PARAM = nameof(VARIOS_PARAM);
    }
}
