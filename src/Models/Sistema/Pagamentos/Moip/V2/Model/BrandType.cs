/*
 * Seven brands numbered 0 to 6 in listed order.
 */
namespace commerce.Models.Sistema.Pagamentos.Moip.V2.Model
{
    public enum BrandType
    {
        VISA,
        MASTERCARD,
        AMEX,
        DINERS,
        ELO,
        HIPER,
        HIPERCARD
    }
}
