/*
 * Two fee kinds; TRANSACTION is the default value 0.
 */
namespace commerce.Models.Sistema.Pagamentos.Moip.V2.Model
{
    public enum FeeType
    {
        TRANSACTION,
        PRE_PAYMENT
    }
}
