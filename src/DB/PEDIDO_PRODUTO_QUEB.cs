using SQLite;
using System;

namespace commerce.DB
{
    /**
     * Não sincroniza ID_PEDIDO com ID_PEDIDOQUEB pois o ID_PEDIDOQUEB pode ser vários e alem de precisar subir o pedido de quebra qndo não existir a chave irá gerar redundancia.
     */
    public class PEDIDO_PRODUTO_QUEB : SQLiteObject
    {
        [PrimaryKey]
        public Guid PEDIDOPRODUTOQUEB_ID { get; set; }
        public Guid ID_PEDIDOQUEB { get; set; }
        public Guid ID_PRODUTO { get; set; }
        public decimal QUANT { get; set; }

    }
}
