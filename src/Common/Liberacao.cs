/*
 * Fixed values 1 and 2, with Fim set apart at 999.
 */
namespace commerce.Common
{
	internal enum Liberacao
	{
		AcessoAoMenuSistema = 1,

		LiberarVisitaSemSincornismo = 2,


		Fim = 999
	}
}
