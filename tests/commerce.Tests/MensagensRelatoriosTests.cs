using System;
using commerce.DB;
using commerce.ViewModels.Mensagens;
using Nextdata.Extensions;
using Xamarin.Forms;
using Xunit;

namespace commerce.Tests
{
    [Collection("Database")]
    public class MensagensRelatoriosTests : IClassFixture<DatabaseFixture>
    {
        [Fact]
        public void Reading_a_received_message_marks_it_and_its_row_read()
        {
            var conn = commerce.Util.Database.GetConnection();
            conn.Insert(new INBOX { INBOX_ID = 960.ToGuid(), ATRIB = 1, FROM = "Ana", SUBJ = "Visita" });
            // The message starts unread: it is bold and its row has ATRIB 1.
            var mensagem = PedidoTelasTests.NovaVm<Mensagem>(new PedidoTelasTests.Navegacao(), ("_Tipo", MensagemTipo.Inbox), ("_Id", 960.ToGuid()), ("_FROM_FONTATTR", FontAttributes.Bold));

            mensagem.MarcarComoLida();

            Assert.True(mensagem.Lida);
            Assert.Equal(FontAttributes.None, mensagem.FROM_FONTATTR);
            Assert.Equal(0, conn.Find<INBOX>(960.ToGuid()).ATRIB);
        }
    }
}
