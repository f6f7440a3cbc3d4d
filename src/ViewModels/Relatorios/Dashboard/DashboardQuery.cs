namespace commerce.ViewModels.Relatorios.Dashboard
{
    /// <summary>
    /// A chart point: a category with the goal and the value reached.
    /// </summary>
    public class ChartPoint<TCategory, TFirst, TSecond>
    {
        public ChartPoint(TCategory category, TFirst firstValue, TSecond secondValue)
        {
            Category = category;
            FirstValue = firstValue;
            SecondValue = secondValue;
        }

        public TCategory Category { get; }
        public TFirst FirstValue { get; }
        public TSecond SecondValue { get; }
    }

    /// <summary>
    /// Goals of one type (the parameter, META.TIPO) per period: id, description, period, end,
    /// start, goal and reached.
    /// </summary>
    static class Query
    {
        public const string GetMetaFaturadoConsolidado = "SELECT m.META_ID AS Item1, m.DESCRICAO AS Item2, v.PERIODO AS Item3, m.DTFIM AS Item4, m.DTINI AS Item5, v.META AS Item6, v.ATINGIDO AS Item7 FROM META m INNER JOIN META_VALOR v ON v.ID_META = m.META_ID WHERE m.TIPO = ?";
    }

    /// <summary>
    /// The same rows as Query with the share reached, in percent, as Item8.
    /// </summary>
    static class TiposTitulo
    {
        public const string Q_SELECT_HISTORICOS_DASHBOARD_DETAIL = "SELECT m.META_ID AS Item1, m.DESCRICAO AS Item2, v.PERIODO AS Item3, m.DTFIM AS Item4, m.DTINI AS Item5, v.META AS Item6, v.ATINGIDO AS Item7, CASE WHEN v.META = 0 THEN 0 ELSE v.ATINGIDO * 100 / v.META END AS Item8 FROM META m INNER JOIN META_VALOR v ON v.ID_META = m.META_ID WHERE m.TIPO = ?";
    }

    /// <summary>
    /// Marks a property computed on first read through the property helper.
    /// </summary>
    sealed class PropAttribute : System.Attribute { }
}
