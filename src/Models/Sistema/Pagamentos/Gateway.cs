/*
 * None has value 0, the default of an unset Gateway.
 */
namespace commerce.Models.Sistema.Pagamentos
{
    public enum Gateway
    {
        None,
        PagSeguro,
        PayPal,
        Moip
    }
}
