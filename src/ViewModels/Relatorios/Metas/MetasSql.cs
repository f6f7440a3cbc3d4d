namespace commerce.Resources
{
    static class SQL
    {
        internal static class Relatorio
        {
            /// <summary>
            /// Goals per period: id, description, type, period, start, end, goal, forecast and
            /// reached.
            /// </summary>
            internal const string Metas = "SELECT m.META_ID AS Item1, m.DESCRICAO AS Item2, m.TIPO AS Item3, v.PERIODO AS Item4, m.DTINI AS Item5, m.DTFIM AS Item6, v.META AS Item7, v.PREVISAO AS Item8, v.ATINGIDO AS Item9 FROM META m INNER JOIN META_VALOR v ON v.ID_META = m.META_ID";
        }
    }
}
