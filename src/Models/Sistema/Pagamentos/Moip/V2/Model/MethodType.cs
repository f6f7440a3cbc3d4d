/*
 * Five methods numbered 0 to 4; CREDIT_CARD is the default.
 */
namespace commerce.Models.Sistema.Pagamentos.Moip.V2.Model
{
    public enum MethodType
    {
        CREDIT_CARD,
        BOLETO,
        ONLINE_DEBIT,
        WALLET,
        MOIP_ACCOUNT
    }
}
