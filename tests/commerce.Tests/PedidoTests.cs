using System;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using commerce.DB;
using commerce.Models.Pedidos;
using commerce.Models.Sistema.Pagamentos.Moip.V2.Model;
using Nextdata.Extensions;
using Xunit;
using V = commerce.Util.Util;

namespace commerce.Tests
{
    /// <summary>
    /// The order engine's parts that run without a hidden string, on a database the test fills.
    /// </summary>
    [Collection("Database")]
    public class PedidoTests : IClassFixture<DatabaseFixture>
    {
        static SQLite.SQLiteConnection Raw => commerce.Util.Database.GetConnection();

        [Fact]
        public void The_backup_holds_one_open_order_with_its_items_and_installments()
        {
            PedidoBck.GravaCabecalho(new PEDIDO_BCK { PEDIDO_ID = 70.ToGuid(), ID_CLIENTE = 7.ToGuid() });
            PedidoBck.GravaCabecalho(new PEDIDO_BCK { PEDIDO_ID = 71.ToGuid(), ID_CLIENTE = 7.ToGuid(), PEDIDOORIGEM = PedidoOrigem.Orcamento });
            var item = new PEDIDO_PRODUTO_BCK { ID_PEDIDO = 71.ToGuid(), QUANTIDADE = 2 };
            PedidoBck.InsertItem(item);
            PedidoBck.InsertItem(new PEDIDO_PRODUTO_BCK { ID_PEDIDO = 71.ToGuid(), QUANTIDADE = 5 });
            var vence = new DateTime(2030, 3, 10);
            PedidoBck.InsertParcela(new PEDIDO_PARCELA_BCK { DATA = vence, VALOR = 60, SUBPEDIDO = 1 });
            PedidoBck.InsertParcela(new PEDIDO_PARCELA_BCK { DATA = vence.AddMonths(1), VALOR = 40, SUBPEDIDO = 1 });

            Assert.True(PedidoBck.HasBackup());
            var cabecalho = PedidoBck.Cabecalho();
            Assert.Equal(71.ToGuid(), cabecalho.PEDIDO_ID);
            Assert.Equal(PedidoOrigem.Orcamento, cabecalho.PEDIDOORIGEM);
            Assert.NotEqual(Guid.Empty, item.PEDIDO_PRODUTO_ID);
            Assert.Equal(new[] { 2m, 5m }, PedidoBck.Itens().Select(i => i.QUANTIDADE).OrderBy(q => q));

            item.QUANTIDADE = 3;
            item.KITVALIDADO = true;
            PedidoBck.UpdateItem(item);
            PedidoBck.DeleteParcela(vence);
            Assert.Equal(3m, PedidoBck.Itens().Single(i => i.PEDIDO_PRODUTO_ID == item.PEDIDO_PRODUTO_ID).QUANTIDADE);
            Assert.Equal(new[] { 40m }, PedidoBck.Parcelas().Select(p => p.VALOR));

            PedidoBck.DeleteItem(item.PEDIDO_PRODUTO_ID);
            Assert.Single(PedidoBck.Itens());

            PedidoBck.Limpa();
            Assert.False(PedidoBck.HasBackup());
            Assert.Empty(PedidoBck.Itens());
            Assert.Empty(PedidoBck.Parcelas());
        }

        [Fact]
        public void Business_days_skip_weekends_and_the_holidays_of_the_city_or_of_every_city()
        {
            var sexta = new DateTime(2031, 1, 3);
            Assert.Equal(DayOfWeek.Friday, sexta.DayOfWeek);
            Raw.Insert(new FERIADO { FERIADO_ID = 801.ToGuid(), DATA = new DateTime(2031, 1, 6), CIDADE = "Recife" });
            Raw.Insert(new FERIADO { FERIADO_ID = 802.ToGuid(), DATA = new DateTime(2031, 1, 7), CIDADE = "" });

            Assert.Equal(new DateTime(2031, 1, 6), V.AdicionaDiasUteis(1, sexta, "Recife", false));
            Assert.Equal(new DateTime(2031, 1, 8), V.AdicionaDiasUteis(1, sexta, "Recife", true));
            Assert.Equal(new DateTime(2031, 1, 6), V.AdicionaDiasUteis(1, sexta, "Olinda", false));
            Assert.Equal(new DateTime(2031, 1, 8), V.AdicionaDiasUteis(2, sexta, "Olinda", true));
            Assert.Equal(sexta, V.AdicionaDiasUteis(0, sexta, "Recife", true));
        }

        [Fact]
        public void The_card_hash_is_the_closed_card_json_encrypted_with_the_gateway_key()
        {
            using (var rsa = RSA.Create(2048))
            {
                var cartao = new CartaoCredito { Number = "4111111111111111", Cvc = 123, ExpirationMonth = 12, ExpirationYear = 2030, PublicKey = rsa.ExportSubjectPublicKeyInfoPem() };

                var json = Encoding.UTF8.GetString(rsa.Decrypt(Convert.FromBase64String(cartao.Hash), RSAEncryptionPadding.Pkcs1));

                Assert.Equal("{\"number\":\"4111111111111111\",\"cvc\":\"123\",\"expirationMonth\":\"12\",\"ExpirationYear\":\"2030\"}", json);
            }
        }
    }
}
