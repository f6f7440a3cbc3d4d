/*
 * Checks a code typed by the user to unlock one of two protected actions, chosen by the Liberacao
 * value given at construction. For the system menu, a hidden random number is drawn and the prompt
 * shows 4321 minus it, and the user must answer with the hidden number itself. For releasing a
 * visit without sync, the code is validated as an operation key against two key kinds. Every
 * failed check waits before returning, and that wait grows with each failure across all instances.
 */
using System;
using System.Threading.Tasks;
using A;
using commerce.Common;
using aka;
using commerce.Resources;
using commerce.Util;
using commerce.Terminal;

namespace commerce.Models.Sistema
{
    public class ChaveDeAcesso
    {
        /// <summary>
        /// Seconds to wait after a failed check; it is static, so it grows for every instance, and
        /// nothing here resets it.
        /// </summary>
        private static int delay = 1;

        private readonly Liberacao chaverAcesso;

        private int value;

        internal ChaveDeAcesso(Liberacao chaverAcesso)
        {
            this.chaverAcesso = chaverAcesso;
            A();
        }

        internal void A()
        {
            // Draws 0 to 4319, so the number shown in the menu prompt ranges from 4321 down to 2;
            // calling A again draws a new challenge.
            value = new Random().Next(4320);
        }

        internal string Description
        {
            get
            {
                switch (chaverAcesso)
                {
                    case Liberacao.AcessoAoMenuSistema:
                        // With value 1000 the prompt shows 3321, and the expected answer is 1000.
                        return String.Format(AppResources.InformeChaveDeAcesso, 4321 - value);
                    case Liberacao.LiberarVisitaSemSincornismo:
                        return AppResources.DigiteCodigoLiberacao;
                }
                return bje.eb();
            }
        }

        internal async Task<bool> A(string code)
        {
            bool input;
            switch (chaverAcesso)
            {
                case Liberacao.AcessoAoMenuSistema:

                    int intCode;
                    Int32.TryParse(code, out intCode);
                    // Success needs the parsed code to equal the hidden value, not the number
                    // shown in the prompt.
                    input = intCode == value;

                    break;
                case Liberacao.LiberarVisitaSemSincornismo:

                    if (string.IsNullOrEmpty(code) || !int.TryParse(code, out var codeInt))
                    {
                        input = false;
                        break;
                    }


                    //tem que tentar os dois codigos de liberação pela chave de operaçã onde 5 é a oficial e 6 é a de teste
                    var validationRelease = await Util.Util.validaChaveDeOperacao(codeInt, 5);
                    // Both key kinds are awaited before either result is looked at, and a 0 from
                    // either one counts as accepted.
                    var validationTest = await Util.Util.validaChaveDeOperacao(codeInt, 6);
                    if (validationRelease == 0 || validationTest == 0)
                    {
                        // Called without await, so success is reported without waiting on it; a
                        // terminal parameter is then set to 0.
                        Util.Util.utilizaChaveDeOperacao(codeInt);
                        TerminalParams.Instance.setParam(bje.aAT(), 0L);
                        input = true;
                    }
                    else if (validationRelease == 4 || validationTest == 4)
                    {
                        input = false;
                    }
                    else
                    {
                        input = false;
                    }


                    break;
                default:
                    input = false;
                    break;
            }


            if (!input)
            {
                // Failure costs delay seconds: 1 s on the first failure, then 6 s, 11 s and so on.
                await Task.Delay(delay * 1000);
                delay += 5;
            }

            return input;
        }
    }
}
