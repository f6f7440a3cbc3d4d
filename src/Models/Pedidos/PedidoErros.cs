/*
 * Turns a product-validation result code into the text shown to the user. The single static method
 * switches on a RetornoValidaProduto value and reads the matching string property from
 * Resources.AppResources, so the wording lives in the resource class rather than in code. Nothing
 * is cached or shared between calls, and there is no required call order: each call does one
 * lookup and returns it.
 */
namespace commerce.Models.Pedidos
{
    /// <summary>
    /// Holds no state; the only member is static, so callers use it without creating an instance.
    /// </summary>
    public class PedidoErros
    {
        /// <summary>
        /// Each labelled code reads exactly one resource property; any other value ends in the
        /// default branch, so the method still returns a message when a new code has no case of its
        /// own.
        /// </summary>
        public static string getMensagemErro(RetornoValidaProduto erro)
        {            
            // This initial value is never returned, because every branch below, including the
            // default, assigns msg before the break.
            string msg = string.Empty;

            // The order of the cases has no effect on the result. The compiler rejects repeated
            // labels, including two enum members with the same underlying value.
            switch (erro)
            {
                
                // Codes with the ALT_ prefix have their own resource entries, separate from the
                // ERR_ codes of the same name, so the two can be worded differently.
                case RetornoValidaProduto.ALT_CONFEREESTOQUE:
                    msg = Resources.AppResources.ALT_CONFEREESTOQUE; 
                    break;

                case RetornoValidaProduto.ALT_INCLUSAODEITENSCOMQUANTIDADEZERO:
                    msg = Resources.AppResources.ERR_INCLUSAODEITENSCOMQUANTIDADEZERO;
                    break;

                case RetornoValidaProduto.ALT_PRODUTOJAINCLUSO:
                    msg = Resources.AppResources.ALT_PRODUTOJAINCLUSO;
                    break;

                // The ALT_ and ERR_ codes for a zero final value read different resources.
                case RetornoValidaProduto.ALT_VALORFINALZERO:
                    msg = Resources.AppResources.ALT_VALORFINALZERO;
                    break;

                case RetornoValidaProduto.ERR_ACRESCIMOMAIORQUEPERMITIDO:
                    msg = Resources.AppResources.ERR_ACRESCIMOMAIORQUEPERMITIDO;
                    break;

                case RetornoValidaProduto.ERR_BLOQUEIOFABRICACOMFABRICA:
                    msg = Resources.AppResources.ERR_BLOQUEIOFABRICACOMFABRICA;
                    break;

                case RetornoValidaProduto.ERR_BLOQUEIOFLEXTROCAGRPPROD:
                    msg = Resources.AppResources.ERR_BLOQUEIOFLEXTROCAGRPPROD;
                    break;

                case RetornoValidaProduto.ERR_BLOQUEIOGRPPRODCOMGRPPROD:
                    msg = Resources.AppResources.ERR_BLOQUEIOGRPPRODCOMGRPPROD;
                    break;

                case RetornoValidaProduto.ERR_BLOQUEIOMULTIPLASFABRICAS:
                    msg = Resources.AppResources.ERR_BLOQUEIOMULTIPLASFABRICAS;
                    break;

                case RetornoValidaProduto.ERR_BLOQUEIOMULTIPLOSGRUPOSESPECIAIS:
                    msg = Resources.AppResources.ERR_BLOQUEIOMULTIPLOSGRUPOSESPECIAIS;
                    break;

                case RetornoValidaProduto.ERR_BLOQUEIOPRODGRUPOCONCEITO:
                    msg = Resources.AppResources.ERR_BLOQUEIOPRODGRUPOCONCEITO;
                    break;

                case RetornoValidaProduto.ERR_BLOQUEIOPRODGRUPORAMOATIV:
                    msg = Resources.AppResources.ERR_BLOQUEIOPRODGRUPORAMOATIV;
                    break;

                case RetornoValidaProduto.ERR_BLOQUEIOPRODSUBGRUPOCONCEITO:
                    msg = Resources.AppResources.ERR_BLOQUEIOPRODSUBGRUPOCONCEITO;
                    break;

                case RetornoValidaProduto.ERR_BLOQUEIOPRODSUBGRUPORAMOATIV:
                    msg = Resources.AppResources.ERR_BLOQUEIOPRODSUBGRUPORAMOATIV;
                    break;

                case RetornoValidaProduto.ERR_BLOQUEIOPRODUTOCLIENTE:
                    msg = Resources.AppResources.ERR_BLOQUEIOPRODUTOCLIENTE;
                    break;

                // The ERR_ code for the stock check reads a different resource from
                // ALT_CONFEREESTOQUE.
                case RetornoValidaProduto.ERR_CONFEREESTOQUE:
                    msg = Resources.AppResources.ERR_CONFEREESTOQUE;
                    break;

                case RetornoValidaProduto.ERR_DESCONTOMAIORQUEPERMITIDO:
                    msg = Resources.AppResources.ERR_DESCONTOMAIORQUEPERMITIDO;
                    break;

                case RetornoValidaProduto.ERR_EMBALAGEMFECHADA:
                    msg = Resources.AppResources.ERR_EMBALAGEMFECHADA;
                    break;

                case RetornoValidaProduto.ERR_INCLUSAODEITENSCOMQUANTIDADEZERO:
                    msg = Resources.AppResources.ERR_INCLUSAODEITENSCOMQUANTIDADEZERO;
                    break;

                // ERR_INDEFINIDO has its own message. It does not fall through to the default text
                // used for unlisted codes.
                case RetornoValidaProduto.ERR_INDEFINIDO:
                    msg = Resources.AppResources.ERR_INDEFINIDO;
                    break;

                // The six ERR_KITPROMOCIONAL_ codes each read a resource of the same name,
                // separate from the general ERR_PERMITEACRESCIMO and ERR_PERMITEDESCONTO messages
                // further down.
                case RetornoValidaProduto.ERR_KITPROMOCIONAL_PRECOFECHADO:
                    msg = Resources.AppResources.ERR_KITPROMOCIONAL_PRECOFECHADO;
                    break;

                case RetornoValidaProduto.ERR_KITPROMOCIONAL_PRODNAOPERTENCE:
                    msg = Resources.AppResources.ERR_KITPROMOCIONAL_PRODNAOPERTENCE;
                    break;

                case RetornoValidaProduto.ERR_KITPROMOCIONAL_QUANTMINIMA:
                    msg = Resources.AppResources.ERR_KITPROMOCIONAL_QUANTMINIMA;
                    break;

                case RetornoValidaProduto.ERR_KITPROMOCIONAL_QUANTNAOPERMITIDA:
                    msg = Resources.AppResources.ERR_KITPROMOCIONAL_QUANTNAOPERMITIDA;
                    break;

                case RetornoValidaProduto.ERR_KITPROMOCIONAL_PERMITEACRESCIMO:
                    msg = Resources.AppResources.ERR_KITPROMOCIONAL_PERMITEACRESCIMO;
                    break;

                case RetornoValidaProduto.ERR_KITPROMOCIONAL_PERMITEDESCONTO:
                    msg = Resources.AppResources.ERR_KITPROMOCIONAL_PERMITEDESCONTO;
                    break;

                case RetornoValidaProduto.ERR_NUMEROMAXIMODEPRODUTOSPORPEDIDO:
                    msg = Resources.AppResources.ERR_NUMEROMAXIMODEPRODUTOSPORPEDIDO;
                    break;

                // The success code is the one case whose resource name differs from the enum name:
                // ERR_OK reads the OK property, so callers get a message even when validation
                // passed.
                case RetornoValidaProduto.ERR_OK:
                    msg = Resources.AppResources.OK;
                    break;

                case RetornoValidaProduto.ERR_PERMITEACRESCIMO:
                    msg = Resources.AppResources.ERR_PERMITEACRESCIMO;
                    break;

                case RetornoValidaProduto.ERR_PERMITEDESCONTO:
                    msg = Resources.AppResources.ERR_PERMITEDESCONTO;
                    break;

                case RetornoValidaProduto.ERR_OPERACAODIFERENTEPEDIDO:
                    msg = Resources.AppResources.ERR_OPERACAODIFERENTEPEDIDO;
                    break;

                // The five blocked-for-operation codes (bonus, gift, loan, exchange, sale) each
                // have their own message, distinct from the general ERR_PRODUTOBLOQUEADO.
                case RetornoValidaProduto.ERR_PRODUTOBLOQPARABONIFICACAO:
                    msg = Resources.AppResources.ERR_PRODUTOBLOQPARABONIFICACAO;
                    break;

                case RetornoValidaProduto.ERR_PRODUTOBLOQPARABRINDE:
                    msg = Resources.AppResources.ERR_PRODUTOBLOQPARABRINDE;
                    break;

                case RetornoValidaProduto.ERR_PRODUTOBLOQPARACOMODATO:
                    msg = Resources.AppResources.ERR_PRODUTOBLOQPARACOMODATO;
                    break;

                case RetornoValidaProduto.ERR_PRODUTOBLOQPARATROCA:
                    msg = Resources.AppResources.ERR_PRODUTOBLOQPARATROCA;
                    break;

                case RetornoValidaProduto.ERR_PRODUTOBLOQPARAVENDA:
                    msg = Resources.AppResources.ERR_PRODUTOBLOQPARAVENDA;
                    break;

                case RetornoValidaProduto.ERR_PRODUTOBLOQUEADO:
                    msg = Resources.AppResources.ERR_PRODUTOBLOQUEADO;
                    break;

                // Duplicate-item codes exist in both ALT_ and ERR_ forms, and each form reads its
                // own resource.
                case RetornoValidaProduto.ERR_PRODUTOJAINCLUSO:
                    msg = Resources.AppResources.ERR_PRODUTOJAINCLUSO;
                    break;

                case RetornoValidaProduto.ERR_QUANTIDADEMAIORQUEPERMITIDOEMTABPRECO:
                    msg = Resources.AppResources.ERR_QUANTIDADEMAIORQUEPERMITIDOEMTABPRECO;
                    break;

                case RetornoValidaProduto.ERR_TABPRECOINEXISTENTE:
                    msg = Resources.AppResources.ERR_TABPRECOINEXISTENTE;
                    break;

                case RetornoValidaProduto.ERR_VALORFINALZERO:
                    msg = Resources.AppResources.ERR_VALORFINALZERO;
                    break;

                // This branch catches any enum member without a case above, and also integers cast
                // to RetornoValidaProduto that match no named member. For example,
                // (RetornoValidaProduto)9999 yields the ProdutosModificados text. Add a case here
                // whenever a new code needs its own wording.
                default:
                    msg = Resources.AppResources.ProdutosModificados;
                    break;
            }

            // The string comes straight from the resource property, with no formatting or
            // placeholders filled in, so callers receive the exact text stored in AppResources.
            return msg;

        }
    }
}
