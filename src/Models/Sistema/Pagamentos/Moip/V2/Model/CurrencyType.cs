/*
 * Single member, so BRL is also the default value 0.
 */
namespace commerce.Models.Sistema.Pagamentos.Moip.V2.Model
{
    public enum CurrencyType
    {
        BRL
    }
}
