/*
 * Checks three order calculations on fixed inputs: adding business days over holiday rows the test
 * inserts, the due-date step of instalment conditions reached by reflection, and the card hash,
 * decrypted with an RSA key pair the test generates.
 */
using System;
using System.Reflection;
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
        public void Business_days_skip_weekends_and_the_holidays_of_the_city_or_of_every_city()
        {
            var sexta = new DateTime(2031, 1, 3);
            Assert.Equal(DayOfWeek.Friday, sexta.DayOfWeek);
            Raw.Insert(new FERIADO { FERIADO_ID = 801.ToGuid(), DATA = new DateTime(2031, 1, 6), CIDADE = "Recife" });
            Raw.Insert(new FERIADO { FERIADO_ID = 802.ToGuid(), DATA = new DateTime(2031, 1, 7), CIDADE = "" });

            // Friday 3 plus one day skips the weekend to Monday 6; with the last argument false,
            // the Recife holiday on the 6th is not skipped.
            Assert.Equal(new DateTime(2031, 1, 6), V.AdicionaDiasUteis(1, sexta, "Recife", false));
            // With holidays counted, Monday 6 (Recife) and Tuesday 7 (stored with no city) are
            // both skipped, giving Wednesday 8.
            Assert.Equal(new DateTime(2031, 1, 8), V.AdicionaDiasUteis(1, sexta, "Recife", true));
            Assert.Equal(new DateTime(2031, 1, 6), V.AdicionaDiasUteis(1, sexta, "Olinda", false));
            // For Olinda the Recife holiday is a working day: Monday 6 is the first day, Tuesday 7
            // is skipped, and Wednesday 8 is the second.
            Assert.Equal(new DateTime(2031, 1, 8), V.AdicionaDiasUteis(2, sexta, "Olinda", true));
            Assert.Equal(sexta, V.AdicionaDiasUteis(0, sexta, "Recife", true));
        }

        [Fact]
        public void Monthly_and_fixed_due_day_conditions_fall_in_the_target_month_or_on_its_last_day()
        {
            var tipoDiaFixo = new Guid("CD16BDFAD029F14890319102314BE814");
            var tipoMeses = new Guid("B597702A0F15F48FAA484AE136C5C7C2");
            DateTime Vence(Guid tipo, DateTime data, int meses, int dia) =>
                (DateTime)typeof(PedidoParcelas).GetMethod("IncDate", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(new PedidoParcelas(), new object[] { data, tipo, meses, dia });

            Assert.Equal(new DateTime(2031, 4, 10), Vence(tipoDiaFixo, new DateTime(2031, 3, 20), 1, 10));
            // Day 31 in a 30-day April falls back to April 30.
            Assert.Equal(new DateTime(2031, 4, 30), Vence(tipoDiaFixo, new DateTime(2031, 3, 20), 1, 31));
            // A month after January 31 lands on February 28 in 2031; the day argument of 1 sets no
            // day of month for this type, as the next case keeps the 20th.
            Assert.Equal(new DateTime(2031, 2, 28), Vence(tipoMeses, new DateTime(2031, 1, 31), 1, 1));
            Assert.Equal(new DateTime(2031, 3, 20), Vence(tipoMeses, new DateTime(2031, 1, 20), 2, 1));
        }

        [Fact]
        public void The_card_hash_is_the_closed_card_json_encrypted_with_the_gateway_key()
        {
            using (var rsa = RSA.Create(2048))
            {
                var cartao = new CartaoCredito { Number = "4111111111111111", Cvc = "012", ExpirationMonth = 12, ExpirationYear = 2030, PublicKey = rsa.ExportSubjectPublicKeyInfoPem() };

                var json = Encoding.UTF8.GetString(rsa.Decrypt(Convert.FromBase64String(cartao.Hash), RSAEncryptionPadding.Pkcs1));

                // The hash is Base64 of a PKCS#1 block holding exactly this text: keys in this
                // order and spelling, with month and year written as strings.
                Assert.Equal("{\"number\":\"4111111111111111\",\"cvc\":\"012\",\"expirationMonth\":\"12\",\"ExpirationYear\":\"2030\"}", json);
            }
        }
    }
}
