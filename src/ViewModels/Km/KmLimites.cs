using System;

namespace commerce.ViewModels.Km
{
    /// <summary>
    /// KM rules of the day: which entry is due, and the limits a reading must keep without an
    /// authorization code.
    /// </summary>
    static class KmLimites
    {
        // Start-of-day mode when no row exists or the latest row already has a final reading;
        // otherwise the latest row is still open and this is the closing entry.
        internal static bool InicioDoDia(DB.KM _km_)
        {
            return
                _km_ == null || (_km_.DATAINI < DateTime.Now && _km_.KMFINAL > 0);
        }

        // Only checked when the previous day was closed. Example: last KMFINAL
        // 1000, minimum 50, maximum 300 accepts 950 to 1300 without a code.
        internal static bool InicioForaDoIntervalo(DB.KM _km_, int KmInformado, int KmLimitMin, int KmLimitMax)
        {
            if (_km_ != null && _km_.DATAFIM > new DateTime(1970, 1, 1) && ((decimal)KmInformado < (_km_.KMFINAL - KmLimitMin) || (decimal)KmInformado > (_km_.KMFINAL + KmLimitMax)))
                return true;
            return false;
        }

        // Monthly limit spread over working days, widened by the margin percent.
        // Example: 2200 km over 22 days with a 10% margin allows 110 km per day.
        internal static decimal LimiteDiario(decimal KmMaximo, int diasUteis, decimal Margem)
        {
            var Limite = (KmMaximo / (decimal)diasUteis) * Margem;
            return Limite;
        }
    }
}
