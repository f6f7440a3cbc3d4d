/*
 * Ordered steps numbered implicitly from INICIO = 0 to FIM = 29, so inserting, removing or moving
 * a member renumbers every member after it.
 */
namespace commerce.Models.Pedidos
{
    public enum PassoValidaProduto
    {
        INICIO,
        BLOQUEIOPRODGRUPORAMOATIV,
        BLOQUEIOPRODSUBGRUPORAMOATIV,
        BLOQUEIOPRODUTORAMOATIV,
        BLOQUEIOPRODGRUPOCONCEITO,
        BLOQUEIOPRODSUBGRUPOCONCEITO,
        BLOQUEIOPRODUTOCONCEITO,
        BLOQUEIOPRODUTOCLIENTE,
        BLOQUEIOFABRICACOMFABRICA,
        BLOQUEIOGRPPRODCOMGRPPROD,
        BLOQUEIOMULTIPLASFABRICAS,
        BLOQUEIOMULTIPLOSGRUPOSESPECIAIS,
        /// <summary>
        /// FIM_ANTESDASELECAO is 12, between the BLOQUEIO members at 1 to 11 and the members from
        /// 13 on, so a step compared with it falls on one side or the other.
        /// </summary>
        FIM_ANTESDASELECAO,

        EXISTENATABELADEPRECOS,
        NUMEROMAXIMODEPRODUTOSPORPEDIDO,
        INCLUSAODEITENSCOMQUANTIDADEZERO,
        PRODUTOBLOQUEADO,

        QUANTIDADEMAIORQUEPERMITIDOEMTABPRECO,
        CONFEREESTOQUE,
        EMBALAGEMFECHADA,
        VALORFINALZERO,
        PERMITEACRESCIMO,
        PERMITEDESCONTO,
        KITPROMOCIONAL,
        BLOQUEIOFLEXTROCAGRPPROD,
        BLOQUEIOPRODOPERACAO,
        TESTAACRESCIMO,
        TESTADESCONTO,
        TESTAINCLUSAO,
        FIM
    }
}
