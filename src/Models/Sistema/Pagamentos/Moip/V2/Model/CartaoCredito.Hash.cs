using System;
using System.Security.Cryptography;
using System.Text;

namespace commerce.Models.Sistema.Pagamentos.Moip.V2.Model
{
	public partial class CartaoCredito
	{
		/// <summary>
		/// Encrypts the card data with the gateway's public key (PEM, RSA PKCS#1 v1.5) and gives it
		/// in Base64, as the gateway reads the card hash.
		/// </summary>
		private static string EncrypIt(string publicKey, string dados)
		{
			using (var rsa = RSA.Create())
			{
				rsa.ImportFromPem(publicKey);
				return Convert.ToBase64String(rsa.Encrypt(Encoding.UTF8.GetBytes(dados), RSAEncryptionPadding.Pkcs1));
			}
		}
	}
}
