/*
 * Nine statuses numbered 0 to 8 in listed order; CREATED is the default value 0.
 */
namespace commerce.Models.Sistema.Pagamentos.Moip.V2.Model
{
    public enum PaymentStatusType
    {
        CREATED,
        WAITING,
        IN_ANALYSIS,
        PRE_AUTHORIZED,
        AUTHORIZED,
        CANCELLED,
        REFUNDED,
        REVERSED,
        SETTLED
    }
}
