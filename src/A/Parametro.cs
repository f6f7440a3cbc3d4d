/*
 * Exposes terminal settings as read-only properties. Each one is fetched from
 * TerminalParams.Instance through a typed getter (getBoolean, getInt, getDecimal, getString or
 * getBooleanArray), with an argument produced by an aka.bje call. Most properties choose between
 * two such arguments using S.Instance.Orcamento, so the same property can answer differently once
 * that flag changes. Five properties skip the lookup when Orcamento is false and return a fixed
 * value instead. Nothing is kept between reads except whether the KITPROM table holds rows, which
 * is counted once under a database lock and then reused.
 */
using System;
using System.Linq;
using Newtonsoft.Json;
using commerce.Terminal;

namespace A
{
    /// <summary>
    /// Its only instance state is kitPromExiste. Every other property reads the shared
    /// TerminalParams.Instance and S.Instance at the moment it is accessed, so separate Parametro
    /// instances agree on all of them.
    /// </summary>
    internal class Parametro
    {
        /// <summary>
        /// With S.Instance.Orcamento true, getBoolean receives aka.bje.jf(); otherwise it receives
        /// aka.bje.jG(). The flag is checked again on every get, so reading this before and after
        /// the flag flips can return two different settings.
        /// </summary>
        public bool OptMultiRepres_IncDif => TerminalParams.Instance.getBoolean(S.Instance.Orcamento ? aka.bje.jf() : aka.bje.jG());
        /// <summary>
        /// Uses one argument whatever S.Instance.Orcamento holds, as every property without a
        /// conditional argument does.
        /// </summary>
        public bool OptMultiRepres_FiltraTabPreco => TerminalParams.Instance.getBoolean(aka.bje.jg());
        /// <summary>
        /// Same left-when-Orcamento-true order as the properties around it: jH applies in Orcamento
        /// mode and jh outside it.
        /// </summary>
        public bool OptPedido_UsarCotasMetas => TerminalParams.Instance.getBoolean(S.Instance.Orcamento ? aka.bje.jH() : aka.bje.jh());
        public bool OptPedido_IncDuasJanelas => TerminalParams.Instance.getBoolean(aka.bje.jI());
        /// <summary>
        /// Returns whatever getInt yields for the setting. No default, range check or unit
        /// conversion is applied here.
        /// </summary>
        public int OptClientes_AtualizTempo => TerminalParams.Instance.getInt(aka.bje.ji());
        public bool OptClientes_ConfirmCNPJ => TerminalParams.Instance.getBoolean(aka.bje.jJ());
        public bool OptClientes_ConfirmCNPJ2 => TerminalParams.Instance.getBoolean(aka.bje.jj());
        public bool OptClientes_ConfirmCNPJ3 => TerminalParams.Instance.getBoolean(aka.bje.jK());
        public bool OptRepres_MostraSelecao => TerminalParams.Instance.getBoolean(S.Instance.Orcamento ? aka.bje.jk() : aka.bje.jL());
        public bool OptEntrega_UsarFatores => TerminalParams.Instance.getBoolean(S.Instance.Orcamento ? aka.bje.jl() : aka.bje.jM());
		/// <summary>
		/// Mixed tab and space indentation in this region has no effect on behaviour; each property
		/// is still an independent read.
		/// </summary>
		public bool OptMultiRepres_SelInicio => TerminalParams.Instance.getBoolean(S.Instance.Orcamento ? aka.bje.jm() : aka.bje.jN());
		public bool OptEditarPreco_LimiteFlexMinProd
        {
            get
            {
                // Outside Orcamento mode the answer is a fixed true and TerminalParams is not
                // consulted. Only in Orcamento mode does the stored setting decide.
                if (!S.Instance.Orcamento)
                    return true;
                return TerminalParams.Instance.getBoolean(aka.bje.jn());
            }
        }
        public int OptPed_NumCxAberta => TerminalParams.Instance.getInt(S.Instance.Orcamento ? aka.bje.jO() : aka.bje.jO());
		/// <summary>
		/// Both this property and the next switch on the same flag, but they read separate settings
		/// in each mode, so they can disagree.
		/// </summary>
		public bool OptPedido_Pesquisa => TerminalParams.Instance.getBoolean(S.Instance.Orcamento ? aka.bje.jo() : aka.bje.jP());
		public bool OptPedido_ConfItmPedDup => TerminalParams.Instance.getBoolean(S.Instance.Orcamento ? aka.bje.jp() : aka.bje.jQ());
        /// <summary>
        /// An integer read with no Orcamento switch. Zero or negative values pass through
        /// unchanged.
        /// </summary>
        public int OptPedido_TamObs => TerminalParams.Instance.getInt(aka.bje.jq());
        public bool OptPedido_SuperEnvPedVend => TerminalParams.Instance.getBoolean(aka.bje.jR());
        public bool OptPedido_ProdFoco => TerminalParams.Instance.getBoolean(S.Instance.Orcamento ? aka.bje.jr() : aka.bje.jS());
        public bool OptPedido_AltGrpEspLanc => TerminalParams.Instance.getBoolean(S.Instance.Orcamento ? aka.bje.js() : aka.bje.jT());
        public bool OptPedido_RepresLimPed => TerminalParams.Instance.getBoolean(S.Instance.Orcamento ? aka.bje.jt() : aka.bje.jU());
        public bool OptPedido_RepresLimPedIni => TerminalParams.Instance.getBoolean(S.Instance.Orcamento ? aka.bje.ju() : aka.bje.jV());
        public bool OptPedido_OrdemC => TerminalParams.Instance.getBoolean(S.Instance.Orcamento ? aka.bje.jv() : aka.bje.jW());
        public bool OptPedido_NaoUtilObsPed => TerminalParams.Instance.getBoolean(S.Instance.Orcamento ? aka.bje.jw() : aka.bje.jX());
        public bool OptPedido_UsaAssinatura => TerminalParams.Instance.getBoolean(S.Instance.Orcamento ? aka.bje.jx() : aka.bje.jY());
        /// <summary>
        /// Read identically in both modes, unlike the OptPedido_ properties around it that switch
        /// on Orcamento.
        /// </summary>
        public bool OptPedido_SincAposPedido => TerminalParams.Instance.getBoolean(aka.bje.jy());
        /// <summary>
        /// Returns the commerce.Util.ConfigBooleanArray produced by getBooleanArray. Each get calls
        /// getBooleanArray again rather than reusing an earlier result.
        /// </summary>
        public commerce.Util.ConfigBooleanArray OptPedido_MostrarCampos => TerminalParams.Instance.getBooleanArray(aka.bje.jZ());
        /// <summary>
        /// Comes back as a raw string from getString, and this class does no parsing of it.
        /// </summary>
        public string OptPedido_LargCmpPedItm => TerminalParams.Instance.getString(aka.bje.jz());
        public commerce.Util.ConfigBooleanArray OptPedido_MostrarMenusFech => TerminalParams.Instance.getBooleanArray(aka.bje.KA());
        /// <summary>
        /// This property and the next are independent booleans with no Orcamento switch; neither
        /// property checks the other.
        /// </summary>
        public bool OptPedido_SepararPorRepres => TerminalParams.Instance.getBoolean(aka.bje.Ka());
        public bool OptPedido_SepararPorLocalDeEstoque => TerminalParams.Instance.getBoolean(aka.bje.KB());
        /// <summary>
        /// This decimal and the string on the next line switch on the same flag. Read together
        /// while the flag is unchanged, they therefore come from the same mode.
        /// </summary>
        public decimal OptEditarPreco_AltPedDescAut => TerminalParams.Instance.getDecimal(S.Instance.Orcamento ? aka.bje.Kb() : aka.bje.KC());
        public string OptEditarPreco_AltPedDescAutMsg => TerminalParams.Instance.getString(S.Instance.Orcamento ? aka.bje.Kc() : aka.bje.KD());
        public bool OptEditarPreco_PermiteDescPed => TerminalParams.Instance.getBoolean(S.Instance.Orcamento ? aka.bje.Kd() : aka.bje.KE());
        public bool OptEditarPreco_UsarDescPedLst => TerminalParams.Instance.getBoolean(S.Instance.Orcamento ? aka.bje.Ke() : aka.bje.KF());
        /// <summary>
        /// Same short-circuit as OptEditarPreco_LimiteFlexMinProd: true outside Orcamento mode,
        /// otherwise the Kf setting.
        /// </summary>
        public bool OptEditarPreco_LimiteCotMinProd
        {
            get
            {
                if (!S.Instance.Orcamento)
                    return true;
                return TerminalParams.Instance.getBoolean(aka.bje.Kf());
            }
        }
        /// <summary>
        /// This property and the next follow the same rule: fixed true unless Orcamento is set,
        /// each reading its own setting only then.
        /// </summary>
        public bool OptEditarPreco_LimiteMinCot
        {
            get
            {
                if (!S.Instance.Orcamento)
                    return true;
                return TerminalParams.Instance.getBoolean(aka.bje.KG());
            }
        }
        public bool OptEditarPreco_LimiteMinPriCot
        {
            get
            {
                if (!S.Instance.Orcamento)
                    return true;
                return TerminalParams.Instance.getBoolean(aka.bje.Kg());
            }
        }
		public bool OptCotacao_SupervisorAutCot
		{
			get
			{
				// Unlike the Limite properties above, the fixed answer outside Orcamento mode is
				// false. This option can therefore only turn true through a stored setting while
				// Orcamento is active.
				if (!S.Instance.Orcamento)
					return false;

				return TerminalParams.Instance.getBoolean(aka.bje.KH());
			}
		}
		/// <summary>
		/// An unconditional string setting, read the same way whether or not Orcamento mode is
		/// active.
		/// </summary>
		public string OptOrcamento_NomeSingMai => TerminalParams.Instance.getString(aka.bje.Kh());
        /// <summary>
        /// An integer whose source follows the flag. For example, with Orcamento true getInt is
        /// passed aka.bje.KI(); with it false, aka.bje.Ki().
        /// </summary>
        public int OptFinanceiro_ClienteTabPrecoDef => TerminalParams.Instance.getInt(S.Instance.Orcamento ? aka.bje.KI() : aka.bje.Ki());
        public bool OptFinanceiro_CalcImpostos => TerminalParams.Instance.getBoolean(S.Instance.Orcamento ? aka.bje.KJ() : aka.bje.Kj());
        public bool OptFinanceiro_UsarParamCondPgto => TerminalParams.Instance.getBoolean(S.Instance.Orcamento ? aka.bje.KK() : aka.bje.Kk());
        public bool OptFinanceiro_UsarParamPortador => TerminalParams.Instance.getBoolean(S.Instance.Orcamento ? aka.bje.KL() : aka.bje.Kl());
        /// <summary>
        /// This property and the two after it are separate booleans. Nothing here stops the
        /// price-table and payment-condition options from being enabled at the same time.
        /// </summary>
        public bool OptFinanceiro_ClienteTabPreco => TerminalParams.Instance.getBoolean(S.Instance.Orcamento ? aka.bje.KM() : aka.bje.Km());
        public bool OptFinanceiro_CondPgtoDaTabPreco => TerminalParams.Instance.getBoolean(S.Instance.Orcamento ? aka.bje.KN() : aka.bje.Kn());
        public bool OptFinanceiro_TabPrecoDaCondPgto => TerminalParams.Instance.getBoolean(S.Instance.Orcamento ? aka.bje.KO() : aka.bje.Ko());
        public bool OptFinanceiro_UsarParamFlex => TerminalParams.Instance.getBoolean(S.Instance.Orcamento ? aka.bje.KP() : aka.bje.Kp());
        public bool OptFinanceiro_UsarFlexKitProm => TerminalParams.Instance.getBoolean(S.Instance.Orcamento ? aka.bje.KQ() : aka.bje.Kq());
        public bool OptFinanceiro_TabPrecoIni => TerminalParams.Instance.getBoolean(S.Instance.Orcamento ? aka.bje.KR() : aka.bje.Kr());
        public bool OptFinanceiro_UsarSldFlexPosPed => TerminalParams.Instance.getBoolean(S.Instance.Orcamento ? aka.bje.KS() : aka.bje.Ks());
        public bool OptFinanceiro_TabprecoPorEstados => TerminalParams.Instance.getBoolean(S.Instance.Orcamento ? aka.bje.KT() : aka.bje.Kt());
        public bool OptFinanceiro_CndPLibOrd => TerminalParams.Instance.getBoolean(S.Instance.Orcamento ? aka.bje.KU() : aka.bje.Ku());
        /// <summary>
        /// This property and the next read one setting each, the same in both modes, while their
        /// OptFinanceiro_ neighbours switch on Orcamento.
        /// </summary>
        public bool OptFinanceiro_AltLimCred => TerminalParams.Instance.getBoolean(aka.bje.KV());
        public bool OptFinanceiro_BloqLimCred => TerminalParams.Instance.getBoolean(aka.bje.Kv());
        /// <summary>
        /// From here to the end of the switching properties, the condition is written as
        /// !S.Instance.Orcamento. The left argument (Kw here) now applies when Orcamento is false
        /// and the right one (KW) when it is true, which is the reverse reading order of the
        /// properties above.
        /// </summary>
        public bool OptFinanceiro_GeraParcelas => TerminalParams.Instance.getBoolean(!S.Instance.Orcamento ? aka.bje.Kw() : aka.bje.KW());
        /// <summary>
        /// For example, with S.Instance.Orcamento false, getDecimal is called with aka.bje.Kx() and
        /// its value is returned unchanged. No rounding or lower bound is enforced here.
        /// </summary>
        public decimal OptFinanceiro_ParcelaMinima => TerminalParams.Instance.getDecimal(!S.Instance.Orcamento ? aka.bje.Kx() : aka.bje.KX());
        public bool OptFinanceiro_DataFaturamento => TerminalParams.Instance.getBoolean(!S.Instance.Orcamento ? aka.bje.Ky() : aka.bje.KY());
        public bool OptFinanceiro_DataFatProd => TerminalParams.Instance.getBoolean(!S.Instance.Orcamento ? aka.bje.Kz() : aka.bje.KZ());
        public bool OptFinanceiro_Portador =>  TerminalParams.Instance.getBoolean(!S.Instance.Orcamento ? aka.bje.ka() : aka.bje.kA());
        public bool OptFinanceiro_IgnSldFlex => TerminalParams.Instance.getBoolean(!S.Instance.Orcamento ? aka.bje.kb() : aka.bje.kB());
        public bool OptFinanceiro_UsarSldFlexNEnvPos => TerminalParams.Instance.getBoolean(!S.Instance.Orcamento ? aka.bje.kc() : aka.bje.kC());
        /// <summary>
        /// This decimal and the next are reported as stored. This class only supplies the numbers
        /// and compares them against nothing.
        /// </summary>
        public decimal OptFinanceiro_FlexMinimo => TerminalParams.Instance.getDecimal(!S.Instance.Orcamento ? aka.bje.kd() : aka.bje.kD());
        public decimal OptFinanceiro_PedidoMinimo => TerminalParams.Instance.getDecimal(!S.Instance.Orcamento ? aka.bje.ke() : aka.bje.kE());
        /// <summary>
        /// The three OptEstoque_UsarLocais properties are independent reads. Nothing here requires
        /// the second and third to agree with the first.
        /// </summary>
        public bool OptEstoque_UsarLocaisEstoque=> TerminalParams.Instance.getBoolean(!S.Instance.Orcamento ? aka.bje.kf() : aka.bje.kF());
        public bool OptEstoque_UsarLocaisEstoquePorPedido=> TerminalParams.Instance.getBoolean(!S.Instance.Orcamento ? aka.bje.kg() : aka.bje.kG());
        public bool OptEstoque_UsarLocaisEstoquePorItem=> TerminalParams.Instance.getBoolean(!S.Instance.Orcamento ? aka.bje.kh() : aka.bje.kH());
        public bool OptEstoque_ConferirEstoque => TerminalParams.Instance.getBoolean(!S.Instance.Orcamento ? aka.bje.ki() : aka.bje.kI());
        public bool OptEstoque_AlertarEstoque => TerminalParams.Instance.getBoolean(!S.Instance.Orcamento ? aka.bje.kj() : aka.bje.kJ());
        public bool OptEntrega_BloqueiaFeriado => TerminalParams.Instance.getBoolean(!S.Instance.Orcamento ? aka.bje.kk() : aka.bje.kK());
        public bool OptEntrega_ConfirmaData => TerminalParams.Instance.getBoolean(!S.Instance.Orcamento ? aka.bje.kl() : aka.bje.kL());
        /// <summary>
        /// An integer from getInt in either mode. Zero or negative values reach callers as they
        /// are.
        /// </summary>
        public int OptEntrega_DiasPadrao => TerminalParams.Instance.getInt(!S.Instance.Orcamento ? aka.bje.km() : aka.bje.kM());
        /// <summary>
        /// This property and the next use the aka.bje members W/X and w/x rather than two-letter
        /// ones. The left argument still applies when Orcamento is false.
        /// </summary>
        public bool OptEntrega_Frete => TerminalParams.Instance.getBoolean(!S.Instance.Orcamento ? aka.bje.W() : aka.bje.X());
        public bool OptEntrega_Transp => TerminalParams.Instance.getBoolean(!S.Instance.Orcamento ? aka.bje.w() : aka.bje.x());
        public bool OptEntrega_Data => TerminalParams.Instance.getBoolean(!S.Instance.Orcamento ? aka.bje.kn() : aka.bje.kN());
        public bool OptEntrega_Hora => TerminalParams.Instance.getBoolean(!S.Instance.Orcamento ? aka.bje.ko() : aka.bje.kO());
        public bool OptEntrega_EnderecoEntrega => TerminalParams.Instance.getBoolean(!S.Instance.Orcamento ? aka.bje.kp() : aka.bje.kP());
        public bool OptEntrega_PedUrgente => TerminalParams.Instance.getBoolean(!S.Instance.Orcamento ? aka.bje.kq() : aka.bje.kQ());
        /// <summary>
        /// This property and the next are separate settings per mode. Enabling one in a mode leaves
        /// the other mode's reading untouched.
        /// </summary>
        public bool OptPedido_PermPrdSemGrpEsp => TerminalParams.Instance.getBoolean(!S.Instance.Orcamento ? aka.bje.kr() : aka.bje.kR());
        public bool OptPedido_PermMultGrpEsp => TerminalParams.Instance.getBoolean(!S.Instance.Orcamento ? aka.bje.ks() : aka.bje.kS());
        public bool OptFinanceiro_CondPgto => TerminalParams.Instance.getBoolean(!S.Instance.Orcamento ? aka.bje.kt() : aka.bje.kT());
        /// <summary>
        /// Each of these four options reads its own pair of arguments, so turning one on does not
        /// turn on any of the others.
        /// </summary>
        public bool OptPedido_UsarBonif => TerminalParams.Instance.getBoolean(!S.Instance.Orcamento ? aka.bje.ku() : aka.bje.kU());
        public bool OptPedido_UsarComodato => TerminalParams.Instance.getBoolean(!S.Instance.Orcamento ? aka.bje.kv() : aka.bje.kV());
        public bool OptPedido_UsarBrinde => TerminalParams.Instance.getBoolean(!S.Instance.Orcamento ? aka.bje.kw() : aka.bje.kW());
        public bool OptPedido_UsarTroca => TerminalParams.Instance.getBoolean(!S.Instance.Orcamento ? aka.bje.kx() : aka.bje.kX());
        public bool OptPedido_QuantZero => TerminalParams.Instance.getBoolean(!S.Instance.Orcamento ? aka.bje.ky() : aka.bje.kY());
        public bool OptPedido_RepetProd => TerminalParams.Instance.getBoolean(!S.Instance.Orcamento ? aka.bje.kz() : aka.bje.kZ());
        /// <summary>
        /// Reads La outside Orcamento mode and LA inside it; like the rest of this block,
        /// lowercase-first is the non-Orcamento argument.
        /// </summary>
        public bool OptPedido_PermSubtotalZero => TerminalParams.Instance.getBoolean(!S.Instance.Orcamento ? aka.bje.La() : aka.bje.LA());
        /// <summary>
        /// The OptEdtPreco_ and OptEditarPreco_ properties from here are independent booleans. Any
        /// precedence between a limit option and a permit option is left to callers.
        /// </summary>
        public bool OptEdtPreco_LimCliente => TerminalParams.Instance.getBoolean(!S.Instance.Orcamento ? aka.bje.Lb() : aka.bje.LB());
        public bool OptEdtPreco_LimProduto => TerminalParams.Instance.getBoolean(!S.Instance.Orcamento ? aka.bje.Lc() : aka.bje.LC());
        public bool OptEdtPreco_LimAcresProd => TerminalParams.Instance.getBoolean(!S.Instance.Orcamento ? aka.bje.Ld() : aka.bje.LD());
        public bool OptEditarPreco_PermiteAcrescimo => TerminalParams.Instance.getBoolean(!S.Instance.Orcamento ? aka.bje.Le() : aka.bje.LE());
        public bool OptEditarPreco_PermiteDesconto => TerminalParams.Instance.getBoolean(!S.Instance.Orcamento ? aka.bje.Lf() : aka.bje.LF());
        /// <summary>
        /// getInt result returned as is for either mode. A zero or negative limit is not replaced
        /// by a default here.
        /// </summary>
        public int OptMaxItemPed => TerminalParams.Instance.getInt(!S.Instance.Orcamento ? aka.bje.Lg() : aka.bje.LG());
        /// <summary>
        /// The properties prefixed OptTroca_, OptBonif_, OptBrinde_ and OptComodato_ repeat the
        /// same suffixes, each with its own pair of aka.bje arguments. Editing one prefix's
        /// property never changes another's.
        /// </summary>
        public bool OptTroca_RepetProd => TerminalParams.Instance.getBoolean(!S.Instance.Orcamento ? aka.bje.Lh() : aka.bje.LH());
        public bool OptTroca_SomarTotal => TerminalParams.Instance.getBoolean(!S.Instance.Orcamento ? aka.bje.Li() : aka.bje.LI());
        public bool OptTroca_BloqFlexGrpProd => TerminalParams.Instance.getBoolean(!S.Instance.Orcamento ? aka.bje.Lj() : aka.bje.LJ());
        public bool OptTroca_IgnSldFlex => TerminalParams.Instance.getBoolean(!S.Instance.Orcamento ? aka.bje.Lk() : aka.bje.LK());
        public bool OptTroca_UsarSldFlexPosPed => TerminalParams.Instance.getBoolean(!S.Instance.Orcamento ? aka.bje.Ll() : aka.bje.LL());
        public bool OptTroca_UsarEmbFechada => TerminalParams.Instance.getBoolean(!S.Instance.Orcamento ? aka.bje.Lm() : aka.bje.LM());
        /// <summary>
        /// Its argument list is written without spaces around the colon, but the order is the same
        /// as the others: Ln when Orcamento is false, LN when it is true.
        /// </summary>
        public bool OptTroca_PermiteAcrescimo => TerminalParams.Instance.getBoolean(!S.Instance.Orcamento ? aka.bje.Ln():aka.bje.LN());
        public bool OptTroca_PermiteAcrescimoKitProm => TerminalParams.Instance.getBoolean(!S.Instance.Orcamento ? aka.bje.Lo() : aka.bje.LO());
        public bool OptTroca_LimiteAcresProduto => TerminalParams.Instance.getBoolean(!S.Instance.Orcamento ? aka.bje.Lp() : aka.bje.LP());
        public bool OptTroca_PermiteDesconto => TerminalParams.Instance.getBoolean(!S.Instance.Orcamento ? aka.bje.Lq() : aka.bje.LQ());
        public bool OptTroca_PermiteDescontoKitProm => TerminalParams.Instance.getBoolean(!S.Instance.Orcamento ? aka.bje.Lr() : aka.bje.LR());
        public bool OptTroca_LimiteProduto => TerminalParams.Instance.getBoolean(!S.Instance.Orcamento ? aka.bje.Ls() : aka.bje.LS());
        public bool OptTroca_LimiteCliente => TerminalParams.Instance.getBoolean(!S.Instance.Orcamento ? aka.bje.Lt() : aka.bje.LT());
        public bool OptTroca_BloqMaiorPedido => TerminalParams.Instance.getBoolean(!S.Instance.Orcamento ? aka.bje.Lu() : aka.bje.LU());
        public bool OptTroca_BloqPercMaiorPed => TerminalParams.Instance.getBoolean(!S.Instance.Orcamento ? aka.bje.Lv() : aka.bje.LV());
        /// <summary>
        /// The only decimal in the OptTroca_ group. It is read independently of
        /// OptTroca_BloqPercMaiorPed, so how the two combine is decided by the caller.
        /// </summary>
        public decimal OptTroca_BloqPercMaiorPedVlr => TerminalParams.Instance.getDecimal(!S.Instance.Orcamento ? aka.bje.Lw() : aka.bje.LW());
        public bool OptTroca_UsarSldFlexNEnvPos => TerminalParams.Instance.getBoolean(!S.Instance.Orcamento ? aka.bje.Lx() : aka.bje.LX());
        public bool OptTroca_TrocaComoDesconto => TerminalParams.Instance.getBoolean(!S.Instance.Orcamento ? aka.bje.Ly() : aka.bje.LY());
        /// <summary>
        /// First of the OptBonif_ group. The left argument of each pair is lowercase-led from here
        /// (la, lb, and so on), still the non-Orcamento one.
        /// </summary>
        public bool OptBonif_UsarEmbFechada => TerminalParams.Instance.getBoolean(!S.Instance.Orcamento ? aka.bje.Lz() : aka.bje.LZ());
        public bool OptBonif_PermiteAcrescimo => TerminalParams.Instance.getBoolean(!S.Instance.Orcamento ? aka.bje.la() : aka.bje.lA());
        public bool OptBonif_PermiteAcrescimoKitProm => TerminalParams.Instance.getBoolean(!S.Instance.Orcamento ? aka.bje.lb() : aka.bje.lB());
        public bool OptBonif_LimiteAcresProduto => TerminalParams.Instance.getBoolean(!S.Instance.Orcamento ? aka.bje.lc() : aka.bje.lC());
        public bool OptBonif_PermiteDesconto => TerminalParams.Instance.getBoolean(!S.Instance.Orcamento ? aka.bje.ld() : aka.bje.lD());
        public bool OptBonif_PermiteDescontoKitProm => TerminalParams.Instance.getBoolean(!S.Instance.Orcamento ? aka.bje.le() : aka.bje.lE());
        public bool OptBonif_LimiteProduto => TerminalParams.Instance.getBoolean(!S.Instance.Orcamento ? aka.bje.lf() : aka.bje.lF());
        public bool OptBonif_LimiteCliente => TerminalParams.Instance.getBoolean(!S.Instance.Orcamento ? aka.bje.lg() : aka.bje.lG());
        public bool OptBonif_RepetProd => TerminalParams.Instance.getBoolean(!S.Instance.Orcamento ? aka.bje.lh() : aka.bje.lH());
        public bool OptBonif_SomarTotal => TerminalParams.Instance.getBoolean(!S.Instance.Orcamento ? aka.bje.li() : aka.bje.lI());
        public bool OptBonif_BloqMaiorPedido => TerminalParams.Instance.getBoolean(!S.Instance.Orcamento ? aka.bje.lj() : aka.bje.lJ());
        public bool OptBonif_BloqPercMaiorPed => TerminalParams.Instance.getBoolean(!S.Instance.Orcamento ? aka.bje.lk() : aka.bje.lK());
        /// <summary>
        /// Like its OptTroca_ counterpart, this decimal comes straight from getDecimal with no
        /// clamping to any range.
        /// </summary>
        public decimal OptBonif_BloqPercMaiorPedVlr => TerminalParams.Instance.getDecimal(!S.Instance.Orcamento ? aka.bje.ll() : aka.bje.lL());
        /// <summary>
        /// Exists only in the OptBonif_ group; the other prefixed groups have no property with this
        /// suffix.
        /// </summary>
        public bool OptBonif_IgnKitBloqMPed => TerminalParams.Instance.getBoolean(!S.Instance.Orcamento ? aka.bje.lm() : aka.bje.lM());
        /// <summary>
        /// First of the OptBrinde_ group, following the same suffix pattern and argument order as
        /// OptBonif_.
        /// </summary>
        public bool OptBrinde_UsarEmbFechada => TerminalParams.Instance.getBoolean(!S.Instance.Orcamento ? aka.bje.ln() : aka.bje.lN());
        public bool OptBrinde_PermiteAcrescimo => TerminalParams.Instance.getBoolean(!S.Instance.Orcamento ? aka.bje.lo() : aka.bje.lO());
        public bool OptBrinde_PermiteAcrescimoKitProm => TerminalParams.Instance.getBoolean(!S.Instance.Orcamento ? aka.bje.lp() : aka.bje.lP());
        public bool OptBrinde_LimiteAcresProduto => TerminalParams.Instance.getBoolean(!S.Instance.Orcamento ? aka.bje.lq() : aka.bje.lQ());
        public bool OptBrinde_PermiteDesconto => TerminalParams.Instance.getBoolean(!S.Instance.Orcamento ? aka.bje.lr() : aka.bje.lR());
        public bool OptBrinde_PermiteDescontoKitProm => TerminalParams.Instance.getBoolean(!S.Instance.Orcamento ? aka.bje.ls() : aka.bje.lS());
        public bool OptBrinde_LimiteProduto => TerminalParams.Instance.getBoolean(!S.Instance.Orcamento ? aka.bje.lt() : aka.bje.lT());
        public bool OptBrinde_LimiteCliente => TerminalParams.Instance.getBoolean(!S.Instance.Orcamento ? aka.bje.lu() : aka.bje.lU());
        public bool OptBrinde_RepetProd => TerminalParams.Instance.getBoolean(!S.Instance.Orcamento ? aka.bje.lv() : aka.bje.lV());
        public bool OptBrinde_SomarTotal => TerminalParams.Instance.getBoolean(!S.Instance.Orcamento ? aka.bje.lw() : aka.bje.lW());
        public bool OptBrinde_BloqMaiorPedido => TerminalParams.Instance.getBoolean(!S.Instance.Orcamento ? aka.bje.lx() : aka.bje.lX());
        public bool OptBrinde_BloqPercMaiorPed => TerminalParams.Instance.getBoolean(!S.Instance.Orcamento ? aka.bje.ly() : aka.bje.lY());
        /// <summary>
        /// Decimal read in the same way as the other BloqPercMaiorPedVlr properties, for example
        /// aka.bje.lz() when Orcamento is false.
        /// </summary>
        public decimal OptBrinde_BloqPercMaiorPedVlr => TerminalParams.Instance.getDecimal(!S.Instance.Orcamento ? aka.bje.lz() : aka.bje.lZ());
        /// <summary>
        /// Has no counterpart in the other prefixed groups.
        /// </summary>
        public bool OptBrinde_ValMaiorFlexPos => TerminalParams.Instance.getBoolean(!S.Instance.Orcamento ? aka.bje.Ma() : aka.bje.MA());
        /// <summary>
        /// First of the OptComodato_ group. It uses the M-led argument pairs, with the left one
        /// applying when Orcamento is false.
        /// </summary>
        public bool OptComodato_UsarEmbFechada =>TerminalParams.Instance.getBoolean(!S.Instance.Orcamento ? aka.bje.Mb() : aka.bje.MB());
        public bool OptComodato_PermiteAcrescimo => TerminalParams.Instance.getBoolean(!S.Instance.Orcamento ? aka.bje.Mc() : aka.bje.MC());
        public bool OptComodato_PermiteAcrescimoKitProm => TerminalParams.Instance.getBoolean(!S.Instance.Orcamento ? aka.bje.Md() : aka.bje.MD());
        public bool OptComodato_LimiteAcresProduto => TerminalParams.Instance.getBoolean(!S.Instance.Orcamento ? aka.bje.Me() : aka.bje.ME());
        public bool OptComodato_PermiteDesconto => TerminalParams.Instance.getBoolean(!S.Instance.Orcamento ? aka.bje.Mf() : aka.bje.MF());
        public bool OptComodato_PermiteDescontoKitProm =>TerminalParams.Instance.getBoolean(!S.Instance.Orcamento ? aka.bje.Mg() : aka.bje.MG());
        public bool OptComodato_LimiteProduto => TerminalParams.Instance.getBoolean(!S.Instance.Orcamento ? aka.bje.Mh() : aka.bje.MH());
        public bool OptComodato_LimiteCliente => TerminalParams.Instance.getBoolean(!S.Instance.Orcamento ? aka.bje.Mi() : aka.bje.MI());
        public bool OptComodato_RepetProd => TerminalParams.Instance.getBoolean(!S.Instance.Orcamento ? aka.bje.Mj() : aka.bje.MJ());
        public bool OptComodato_SomarTotal => TerminalParams.Instance.getBoolean(!S.Instance.Orcamento ? aka.bje.Mk() : aka.bje.MK());
        public bool OptComodato_BloqMaiorPedido => TerminalParams.Instance.getBoolean(!S.Instance.Orcamento ? aka.bje.Ml() : aka.bje.ML());
        public bool OptComodato_BloqPercMaiorPed => TerminalParams.Instance.getBoolean(!S.Instance.Orcamento ? aka.bje.Mm() : aka.bje.MM());
        /// <summary>
        /// Returned unchanged from getDecimal, like the other three BloqPercMaiorPedVlr values.
        /// </summary>
        public decimal OptComodato_BloqPercMaiorPedVlr => TerminalParams.Instance.getDecimal(!S.Instance.Orcamento ? aka.bje.Mn() : aka.bje.MN());
        /// <summary>
        /// Unique to the OptComodato_ group; no other prefix has a CondPagto property.
        /// </summary>
        public bool OptComodato_CondPagto => TerminalParams.Instance.getBoolean(!S.Instance.Orcamento ? aka.bje.Mo() : aka.bje.MO());
        /// <summary>
        /// These four Permite properties take their Orcamento-mode arguments (Jq, Jr, Js, Jt) from
        /// a different sequence than their non-Orcamento ones. The rule is unchanged: left when
        /// Orcamento is false.
        /// </summary>
        public bool OptEditarPreco_PermiteTroca => TerminalParams.Instance.getBoolean(!S.Instance.Orcamento ? aka.bje.MP() : aka.bje.Jq());
        public bool OptEditarPreco_PermiteBonif => TerminalParams.Instance.getBoolean(!S.Instance.Orcamento ? aka.bje.Mp() : aka.bje.Jr());
        public bool OptEditarPreco_PermiteComodato => TerminalParams.Instance.getBoolean(!S.Instance.Orcamento ? aka.bje.MQ() : aka.bje.Js());
        public bool OptEditarPreco_PermiteBrinde => TerminalParams.Instance.getBoolean(!S.Instance.Orcamento ? aka.bje.Mq() : aka.bje.Jt());

        /// <summary>
        /// Null until OptEdtPreco_KitProm is first read. Afterwards it keeps that first answer for
        /// the life of this instance, so rows later added to or removed from KITPROM are not
        /// reflected.
        /// </summary>
        private bool? kitPromExiste;
        /// <summary>
        /// Ignores S.Instance.Orcamento and TerminalParams entirely. Its answer depends only on
        /// whether KITPROM had rows at the first read.
        /// </summary>
        public bool OptEdtPreco_KitProm
        {
            get
            {
                // Only the first read reaches the database; later reads return the stored value
                // directly.
                if (!kitPromExiste.HasValue)
                {
                    // Count() > 0 reduces the row count to a yes/no. For example, 0 rows gives
                    // false and 3 rows gives true.
                    var dbRead = commerce.Util.Database.GetConnection(false);
                    // The lock from dbRead.Lock is held only for the count and is released when
                    // the using block disposes it, even if the count throws. If it throws,
                    // kitPromExiste stays null and the next read tries again.
                    using (var lockobj = dbRead.Lock(aka.bje.MR()))
                        kitPromExiste = dbRead.Table<commerce.DB.KITPROM>().Count() > 0;
                }
                // Reaching this line means kitPromExiste has a value, because the branch above
                // either assigned it or threw before getting here.
                return kitPromExiste.Value;
            }
        }
    }
}
