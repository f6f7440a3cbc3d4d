namespace commerce.Services.Messages
{
    using System;

    /// <summary>
    /// Status of a B2B quote sent back to the server, keyed by ID.
    /// </summary>
    public class B2bOrderStatus
    {
        // [PRIMARY KEY]
        public Guid
        ID
        { get; set; } // Orcament ID
        public long
        SINCID
        { get; set; } // Orcament SincId
        /// <summary>
        /// Only the value 1 means accepted, as the field comment states.
        /// </summary>
        public long
        STATUS
        { get; set; } // OrcamentoStatus => pedidos b2b precisam ser aceitos. 1 = Aceito
        public string
        KMSSERIALNUMBER
        { get; set; }
        public string
        KMSUSERINFO
        { get; set; }
        public string
        OBS
        { get; set; } // Normalmente o motivo por ter rejeitado um orcamento aceito por algoma operadora de celular... ;-)
    }
}
