/*
 * Explicit values 0 to 4 pin each status to a number.
 */
namespace commerce.Models.Sistema.Pagamentos.Moip.V2.Model
{
    public enum OrderStatusType
    {
        CREATED = 0,
        WAITING = 1,
        PAID = 2,
        NOT_PAID = 3,
        REVERTED = 4
    }
}
