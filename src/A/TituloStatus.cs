/*
 * Fixed Guid identifiers for title status values, each built by the ToGuid extension from the
 * longs 1 to 5.
 */
namespace A
{
    using System;
    using Nextdata.Extensions;
    static class TituloStatus
    {
        public static readonly Guid Aberto = 1L.ToGuid();
        public static readonly Guid QuitadoParcialmente = 2L.ToGuid();
        public static readonly Guid AguardandoCompensacao = 3L.ToGuid();
        public static readonly Guid Quitado = 4L.ToGuid();
        public static readonly Guid Cancelado = 5L.ToGuid();
    }

}
