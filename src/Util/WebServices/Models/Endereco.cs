/*
 * Plain address holder of four settable strings, each null until assigned, with no validation.
 */
namespace commerce.Util.WebServices.Models
{
    public class Endereco
    {
            public string LOGRADOURO { get; set; }
            public string BAIRRO { get; set; }
            public string LOCALIDADE { get; set; }
            public string UF { get; set; }
    }
}
