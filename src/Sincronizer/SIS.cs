/*
 * Sixteen static holders each expose one Key string, set with nameof to the holder's own name.
 * Renaming a class therefore also renames the stored key, and existing saved settings would no
 * longer be found under it.
 */
namespace commerce.Sincronizer
{
    // Setting keys of the order options (which fields the summaries show) and the names their
    // changes are notified under; each key is its own name.
    static class SIS_CLIENTE_DSP_DTENTREGA { internal const string Key = nameof(SIS_CLIENTE_DSP_DTENTREGA); }
    static class SIS_CLIENTE_DSP_HORAENTREGA { internal const string Key = nameof(SIS_CLIENTE_DSP_HORAENTREGA); }
    static class SIS_CLIENTE_END_ENTREGA { internal const string Key = nameof(SIS_CLIENTE_END_ENTREGA); }
    static class SIS_CLIENTE_ENTREGAURGENTE { internal const string Key = nameof(SIS_CLIENTE_ENTREGAURGENTE); }
    /// <summary>
    /// The ORCAMENTO keys pair one for one with the CLIENTE keys above, over the same fields.
    /// </summary>
    static class SIS_ORCAMENTO_DSP_DTENTREGA { internal const string Key = nameof(SIS_ORCAMENTO_DSP_DTENTREGA); }
    static class SIS_ORCAMENTO_DSP_HORAENTREGA { internal const string Key = nameof(SIS_ORCAMENTO_DSP_HORAENTREGA); }
    static class SIS_ORCAMENTO_END_ENTREGA { internal const string Key = nameof(SIS_ORCAMENTO_END_ENTREGA); }
    static class SIS_ORCAMENTO_ENTREGAURGENTE { internal const string Key = nameof(SIS_ORCAMENTO_ENTREGAURGENTE); }
    /// <summary>
    /// A second set of CLIENTE and ORCAMENTO pairs follows the same pattern.
    /// </summary>
    static class SIS_CLIENTE_DSP_CONDPAG { internal const string Key = nameof(SIS_CLIENTE_DSP_CONDPAG); }
    static class SIS_CLIENTE_DSP_PORTADOR { internal const string Key = nameof(SIS_CLIENTE_DSP_PORTADOR); }
    static class SIS_CLIENTE_DSP_DTFAT { internal const string Key = nameof(SIS_CLIENTE_DSP_DTFAT); }
    static class SIS_ORCAMENTO_DSP_CONDPAG { internal const string Key = nameof(SIS_ORCAMENTO_DSP_CONDPAG); }
    static class SIS_ORCAMENTO_DSP_PORTADOR { internal const string Key = nameof(SIS_ORCAMENTO_DSP_PORTADOR); }
    static class SIS_ORCAMENTO_DSP_DTFAT { internal const string Key = nameof(SIS_ORCAMENTO_DSP_DTFAT); }
    /// <summary>
    /// The two PEDIDO keys have no CLIENTE or ORCAMENTO counterpart.
    /// </summary>
    static class SIS_PEDIDO_TRANSP { internal const string Key = nameof(SIS_PEDIDO_TRANSP); }
    static class SIS_PEDIDO_FRETE { internal const string Key = nameof(SIS_PEDIDO_FRETE); }
}
