/*
 * Two entry states; SCHEDULED is the default value 0.
 */
namespace commerce.Models.Sistema.Pagamentos.Moip.V2.Model
{
    public enum EntryStatusType
    {
        SCHEDULED,
        SETTLED
    }
}
