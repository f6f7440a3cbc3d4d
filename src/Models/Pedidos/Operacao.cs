/*
 * Builds the list of order operations a terminal may offer and maps an operation Guid to its
 * display text. Each operation is a Guid made from a small integer through ToGuid, and the list
 * depends on boolean terminal parameters read through TerminalParams.Instance each time the
 * property is read.
 */
using commerce.Resources;
using Nextdata.Extensions;
using System;
using System.Collections.Generic;
using commerce.Terminal;

namespace commerce.Models.Pedidos
{
    public class Operacao
    {
        /// <summary> Venda = 1 </summary>
        public static readonly Guid Venda = 1.ToGuid();

        /// <summary> Troca = 2 </summary>
        public static readonly Guid Troca = 2.ToGuid();

        /// <summary> Bonificação = 3 </summary>
        public static readonly Guid Bonificacao = 3.ToGuid();

        /// <summary> Comodato = 4 </summary>
        public static readonly Guid Comodato = 4.ToGuid();

        /// <summary> Brinde = 5 </summary>
        public static readonly Guid Brinde = 5.ToGuid();

        /// <summary>
        /// Each read builds a new list in a fixed order: Venda, then Troca, Bonificacao, Comodato
        /// and Brinde, each only if enabled. Because the parameters are read on every call, a
        /// changed setting shows up on the next read.
        /// </summary>
        public static List<Guid> OperacoesDisponiveis {
            get {
                // Venda is added unconditionally, so the list is never empty.
                var list = new List<Guid>();

                // venda
                list.Add(Venda);

                // defs
                var troca = TerminalParams.Instance.getBoolean(TerminalParams.CODESP_TNOTAV, false) || TerminalParams.Instance.getBoolean(TerminalParams.CODESP_TNOTAVVD, false);
                var bonif = TerminalParams.Instance.getBoolean(TerminalParams.CODESP_TNOTAB, false) || TerminalParams.Instance.getBoolean(TerminalParams.CODESP_TNOTABVD, false);
                var comod = TerminalParams.Instance.getBoolean(TerminalParams.CODESP_TNOTAC, false) || TerminalParams.Instance.getBoolean(TerminalParams.CODESP_TNOTACVD, false);
                var brind = TerminalParams.Instance.getBoolean(TerminalParams.CODESP_TNOTABR, false) || TerminalParams.Instance.getBoolean(TerminalParams.CODESP_TNOTABRVD, false);

                // These three flags give Troca, Bonificacao and Brinde a second way to be enabled,
                // combined with the flags above in the checks below.
                var empTroc = TerminalParams.Instance.getBoolean(TerminalParams.CODESP_TNOTAEV, false) || TerminalParams.Instance.getBoolean(TerminalParams.CODESP_TNOTAEVVD, false);
                var empBonf = TerminalParams.Instance.getBoolean(TerminalParams.CODESP_TNOTAEB, false) || TerminalParams.Instance.getBoolean(TerminalParams.CODESP_TNOTAEBVD, false);
                var empBind = TerminalParams.Instance.getBoolean(TerminalParams.CODESP_TNOTAEBR, false) || TerminalParams.Instance.getBoolean(TerminalParams.CODESP_TNOTAEBRVD, false);

                if (troca || empTroc) list.Add(Troca);
                if (bonif || empBonf) list.Add(Bonificacao);
                // Comodato has no second flag, so only comod enables it.
                if (comod) list.Add(Comodato);
                if (brind || empBind) list.Add(Brinde);

                // retorna
                return list;
            }
        }

        /// <summary>
        /// Positions 2 to 5 hold Troca, Bonificacao, Comodato and Brinde, in the same order as the
        /// integers the fields are built from, and positions 0 and 1 both hold Venda. An empty Guid
        /// is sent to position 1, so it also yields Venda. Any index above 5 throws
        /// IndexOutOfRangeException.
        /// </summary>
        public static string GetOperacaoDesc(Guid operacao) => new[] {
            AppResources.Venda, AppResources.Venda,
            AppResources.Troca, AppResources.Bonificacao, AppResources.Comodato, AppResources.Brinde
        }[(operacao == Guid.Empty ? 1 : operacao.ToLong())];
    }
}
