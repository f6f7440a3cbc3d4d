/*
 * Flat result that Json.NET fills from the response body. Keys match property names
 * case-insensitively by default, and any key missing from the JSON leaves its property null.
 */
namespace commerce.Util.WebServices.Models
{
    public class CadastroCNPJReceitaFederal
    {
        public string Cnpj { get; set; }
        public string Nome { get; set; }
        public string NomeFantasia { get; set; }
        public string EMail { get; set; }
        public string Telefone { get; set; }
        public string Cep { get; set; }
        public string Logradouro { get; set; }
        public string Numero { get; set; }
        public string Complemento { get; set; }
        public string Bairro { get; set; }
        public string Municipio { get; set; }
        public string Uf { get; set; }
    }
}
