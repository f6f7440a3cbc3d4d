/*
 * Row contract with sqlite-net attributes: PEDRESPOSTA_ID is the Guid primary key and RESPOSTA is
 * capped by MaxLength 500.
 */
using System;
using SQLite;

namespace commerce.DB
{
	public interface IResposta
	{
		[PrimaryKey]
		Guid PEDRESPOSTA_ID { get; set; }
		Guid ID_ORCAMENTO { get; set; }
		Guid ID_PEDIDO { get; set; }
		Guid ID_CLIENTE { get; set; }
		Guid ID_PEDPERGUNTA { get; set; }
		[MaxLength(500)]
		string RESPOSTA { get; set; }
	}
}
