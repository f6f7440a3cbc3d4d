using commerce.DB;
using commerce.ViewModels.Mensagens;
using Xunit;

namespace commerce.Tests
{
    public class MensagensRelatoriosTests
    {
        [Fact]
        public void A_received_message_is_unread_while_ATRIB_is_1()
        {
            Assert.True(Mensagem.NaoLida(new INBOX { ATRIB = 1 }));
            Assert.False(Mensagem.NaoLida(new INBOX { ATRIB = 0 }));
        }
    }
}
