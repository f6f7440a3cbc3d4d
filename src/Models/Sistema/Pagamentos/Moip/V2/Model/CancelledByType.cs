/*
 * Two cancellation sources; MOIP is the default value 0.
 */
namespace commerce.Models.Sistema.Pagamentos.Moip.V2.Model
{
    public enum CancelledByType
    {
        MOIP,
        ACQUIRER
    }
}
