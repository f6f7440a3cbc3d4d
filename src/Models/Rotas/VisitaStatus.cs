namespace commerce.Models.Rotas
{
    /// <summary>
    /// Values of VISITA.ESTADO and VisitaViewModel.STATUS; STATUS_COR colours "OK" and "PENDENTE".
    /// </summary>
    static class VisitaStatus
    {
        public const string Visitado = "VISITADO";
        public const string Concluida = "OK";
        public const string Agendada = "AGENDADA";
        public const string Pendente = "PENDENTE";
    }

    static class Colors
    {
        public const string Green = "#4CAF50";
        public const string Gray = "#9E9E9E";
        public const string Orange = "#FF9800";
    }
}
