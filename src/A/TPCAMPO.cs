namespace A
{
    /// <summary>
    /// Type of a custom field (CLICAMPO.ID_TPCAMPO, as a long): 1 text, 2 date and time, 3 integer,
    /// 4 decimal.
    /// </summary>
    enum TPCAMPO : long
    {
        TEXT = 1,
        DATETIME = 2,
        INTEGER = 3,
        DECIMAL = 4
    }
}
