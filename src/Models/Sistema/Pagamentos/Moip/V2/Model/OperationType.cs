/*
 * Two operation kinds; CREDIT is the default value 0.
 */
namespace commerce.Models.Sistema.Pagamentos.Moip.V2.Model
{
    public enum OperationType
    {
        CREDIT,
        DEBIT
    }
}
