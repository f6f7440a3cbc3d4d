/*
 * Two account kinds; CHECKING is the default value 0.
 */
namespace commerce.Models.Sistema.Pagamentos.Moip.V2.Model
{
    public enum BankAccountType
    {
        CHECKING,
        SAVING
    }
}
