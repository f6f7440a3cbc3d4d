/*
 * Three states numbered 0 to 2; REQUESTED is the default.
 */
namespace commerce.Models.Sistema.Pagamentos.Moip.V2.Model
{
    public enum RefundStatusType
    {
        REQUESTED,
        COMPLETED,
        FAILED
    }
}
