namespace commerce.Models.Pedidos
{
    /// <summary>
    /// Kind of a promotional kit's benefit (KITPROM.TP_BENEF): VR caps its total value, QT its
    /// quantity per lot.
    /// </summary>
    internal enum TipoBeneficioKitProm
    {
        VR,
        QT
    }
}
