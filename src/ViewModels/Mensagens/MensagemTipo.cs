/*
 * Two mailbox directions; Inbox is the default value 0.
 */
namespace commerce.ViewModels.Mensagens
{
    public enum MensagemTipo
	{
		Inbox,
		Outbox
	};
}
