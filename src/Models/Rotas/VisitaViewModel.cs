/*
 * Wraps a client visit on a route for display, turning client data, visit status and the route
 * record into text and colours. Client text falls back to AppResources.EmptyDef when no client is
 * set, and Equals compares the identifying fields.
 */
using commerce.DB;
using commerce.Resources;
using commerce.Services;
using System;
using Xamarin.Forms;

namespace commerce.Models.Rotas
{
    public class VisitaViewModel
    {
        public commerce.DB.ROTACLI ROTACLI_ID { get; set; }
        /// <summary>
        /// A row with no route record gets green, and any row with a route record gets the default
        /// colour.
        /// </summary>
        public Color              BACKGROUND_COLOR     { get => (ROTACLI_ID == null ? Color.FromHex(Colors.Green) : Color.Default); }

        public commerce.DB.CLIENTE ID_CLIENTE { get; set; }
        /// <summary>
        /// The ?. and ?? together give EmptyDef both when no client is set and when the client
        /// field itself is null.
        /// </summary>
        public string              CLIENTE_CODIGO       { get => ID_CLIENTE?.CODIGO.ToString()               ?? AppResources.EmptyDef; }
        public string              CLIENTE_NOME        { get => ID_CLIENTE?.NOME                          ?? AppResources.EmptyDef; }
        public string              CLIENTE_RSOCIAL     { get => ID_CLIENTE?.RSOCIAL                        ?? AppResources.EmptyDef; }
        public string              CLIENTE_CNPJ        { get => ID_CLIENTE?.CNPJ_FORMATADO                 ?? AppResources.EmptyDef; }
        /// <summary>
        /// Unlike the other client fields, this one has no EmptyDef fallback and yields null when
        /// there is no client.
        /// </summary>
        public string              CLIENTE_HOLDING     { get => ID_CLIENTE?.ID_HOLDING_NOME?? null; }
        public string              CLIENTE_ZONA_DESC   { get => ID_CLIENTE?.ZONA_DESCRICAO                 ?? AppResources.EmptyDef; }
        public string              CLIENTE_ZONA_ORDEM  { get => ID_CLIENTE?.ZONA_ORDEM                     ?? AppResources.EmptyDef; }
        public string              CLIENTE_ENDERECO    { get => ID_CLIENTE?.ENDERECO                       ?? AppResources.EmptyDef; }
        public string              CLIENTE_BAIRRO      { get => ID_CLIENTE?.BAIRRO                         ?? AppResources.EmptyDef; }
        public string              CLIENTE_CIDADE      { get => ID_CLIENTE?.CIDADE                         ?? AppResources.EmptyDef; }
        public Color CLIENTE_COR1                      { get => ID_CLIENTE?.COR_COLOR1 ?? Color.Default; }
        public Color CLIENTE_COR2                      { get => ID_CLIENTE?.COR_COLOR2 ?? Color.Default; }

        public Guid   ID_VISITA { get; set; }
        public string STATUS    { get; set; }
        public Color  STATUS_COR {
            get 
            { 
                if (string.IsNullOrEmpty(STATUS)) 
                { 
                    return Color.Default; 
                } 
                // Matching is exact and case-sensitive: "OK" gives green, "PENDENTE" gray,
                // "OPORTUNIDADE" orange, and any other text, such as "ok", gives the default
                // colour.
                switch (STATUS)
                {
                    case "OK":       return Color.FromHex(Colors.Green);
                    case "PENDENTE": return Color.FromHex(Colors.Gray);
                    case "OPORTUNIDADE": return Color.FromHex(Colors.Orange);
                    default:         return Color.Default;
                } 
            }
        }
        public int    ORDEM     { get; set; }
        public Guid   ID_PEDIDO { get; set; }
        public Guid   ID_PEDIDONEG { get; set; }

        public override bool Equals(object obj)
        {
            // If obj is not a VisitaViewModel, the cast gives null. Each value-type field, such as
            // ID_VISITA, then differs from that null, so Equals returns false.
            if (ROTACLI_ID     != (obj as VisitaViewModel)?.ROTACLI_ID)     return false;
            if (ID_VISITA      != (obj as VisitaViewModel)?.ID_VISITA)      return false;
            if (ID_PEDIDO      != (obj as VisitaViewModel)?.ID_PEDIDO)      return false;
            if (ID_PEDIDONEG   != (obj as VisitaViewModel)?.ID_PEDIDONEG)   return false;
            if (ORDEM          != (obj as VisitaViewModel)?.ORDEM)          return false;
            if (STATUS         != (obj as VisitaViewModel)?.STATUS)         return false;
            // Clients are compared by CLIENTE_ID rather than by object, so two separately loaded
            // copies of the same client still match.
            if (ID_CLIENTE?.CLIENTE_ID != (obj as VisitaViewModel)?.ID_CLIENTE?.CLIENTE_ID) return false;
            return true;
        }

        public override int GetHashCode()
        {
            // Only ROTACLI_ID and ID_VISITA are hashed, and both are among the fields Equals
            // checks. Objects that differ only in other fields share a hash but are not equal.
            return (ROTACLI_ID?.GetHashCode() ?? 0) ^ ID_VISITA.GetHashCode();
        }
    }
}
