/*
 * Two document kinds; CPF is the default value 0.
 */
namespace commerce.Models.Sistema.Pagamentos.Moip.V2.Model
{
    public enum DocumentType
    {
        CPF,
        CNPJ
    }
}
