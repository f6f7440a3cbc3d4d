using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Xml.Linq;
using commerce.Controls;
using commerce.DB;
using commerce.Util;
using Nextdata.Extensions;
using Xamarin.Forms;
using Xunit;

namespace commerce.Tests
{
    public class LowerLayersTests : IClassFixture<DatabaseFixture>
    {
        [Fact]
        public void A_used_operation_key_is_recorded_and_reported_as_used()
        {
            commerce.Util.Util.utilizaChaveDeOperacao(4711);
            // A key already recorded is reported as 4. The row carries today's date.
            Assert.Equal(4, commerce.Util.Util.validaChaveDeOperacao(4711, 2).Result);
            Assert.Equal(4711.ToGuid(), Database.GetConnection().Query<CHAVELIB>("SELECT * FROM CHAVELIB WHERE DATA >= ?", DateTime.Today).Single().CHAVE);
        }

        [Fact]
        public void Order_mail_envelopes_tell_the_seller_copy_and_an_unreachable_service_gives_no_reply()
        {
            // The '<' in the tenant must be escaped for the envelope to parse and read back as
            // "t<1>".
            var corpo = XElement.Parse(commerce.Util.Util.envelope2("t<1>", "u", 5.ToGuid(), "a@b.c")).Descendants("EnviarEmailPedido").Single();
            Assert.Equal("t<1>", (string)corpo.Element("tenant"));
            Assert.True((bool)corpo.Element("copiaVendedor"));
            Assert.False((bool)XElement.Parse(commerce.Util.Util.envelope1("t", "u", Guid.Empty, "a@b.c")).Descendants("copiaVendedor").Single());
            // Nothing listens on port 1 of the loopback, so the call gives null rather than
            // throwing.
            Assert.Null(commerce.Util.Util.chamaWebService("http://127.0.0.1:1/ws", "<x/>").Result);
        }
    }
}
