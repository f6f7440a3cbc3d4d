/*
 * Holds the product-entry state of an order screen that works from a price list: quantity,
 * discount, unit and ST prices, visibility flags, a summary of the active search filters, and
 * operation-selection commands. Discount and unit price are linked. Setting DESCONTO derives the
 * unit and ST prices from the product's table prices, and setting PRECOUNIT derives the discount
 * and ST price back. Each setter writes the other values' backing fields directly, so the two
 * setters never call each other, and both then call T(). Several visibility getters combine their
 * own flag with CamposAddFocused, which is why that setter raises extra notifications.
 */
using commerce.DB;
using commerce.Infrastructure.Mvvm;
using commerce.Models;
using commerce.Resources;
using Nextdata.Extensions;
using System;
using System.Collections.Generic;
using System.Linq;
using Xamarin.Forms;
using A;
using commerce;
using commerce.ViewModels;
using commerce.Terminal;

namespace a
{
    internal partial class PedidoListaPrecosViewModel
    {
        #region Members, Constructors

        /// <summary>
        /// Produto is cleared first, so the DESCONTO and PRECOUNIT setters, which derive prices
        /// only when a product is set, just store zero and do not copy table prices back in.
        /// Assigning QUANTIDADE also runs its setter, which calls TO_QUANTIDADE when the value
        /// changes.
        /// </summary>
        private void ClearForm()
        {
            Produto = null;
            QUANTIDADE = Decimal.Zero;
            QUANTIDADEDEFAULT = Decimal.Zero;
            // ExtraFieldsValues must already be assigned here. Array.Clear zeroes every element in
            // place and keeps the same array and length, so the extra fields stay sized for later
            // use.
            Array.Clear(ExtraFieldsValues, 0, ExtraFieldsValues.Length);
            DESCONTO = Decimal.Zero;
            PRECOVENST = Decimal.Zero;
            PRECOTAB = Decimal.Zero;
            PRECOUNIT = Decimal.Zero;
            PRECOVEN = Decimal.Zero;
            // Raises change notifications for further bound names beyond those the property
            // setters above raise themselves.
            NotifyPropertyChanged(aka.bje.uZ());
            NotifyPropertyChanged(aka.bje.vv());
            NotifyPropertyChanged(aka.bje.wv());
            NotifyPropertyChanged(aka.bje.aDz());
        }

        #endregion

        #region Properties

        public bool USARTABPRECOUNIT => N();

        /// <summary>
        /// Getters such as VISIBLEQNT, VISIBLEQNTCOMMAND and DESCONTOIsVisible read this value, so
        /// a change here also notifies other names.
        /// </summary>
        public bool CamposAddFocused
        {
            get
            {
                return Ps;
            }
            set
            {
                // Assigning false stores true on a tablet or when the terminal boolean parameter
                // is set. For example, on a phone with the parameter off, false stays false, but
                // on a tablet false becomes true. Notifications go out only when the stored value
                // actually changes.
                if (SetProperty(ref Ps, value || Device.Idiom == TargetIdiom.Tablet || TerminalParams.Instance.getBoolean(aka.bje.jI(), false), aka.bje.Hl()))
                {
                    NotifyPropertyChanged(aka.bje.uc());
                    NotifyPropertyChanged(aka.bje.cT());
                    NotifyPropertyChanged(aka.bje.HK());
                    NotifyPropertyChanged(aka.bje.uk());
                }
            }
        }

        /// <summary>
        /// ISVISIBLEMODOPADRAO and MOSTRAFILTRO both return the negation of the same field, so they
        /// always agree.
        /// </summary>
        public bool ISVISIBLEMODOPADRAO => !Pf;

        public bool VISIBLEQNTCOMMAND
        {
            get
            {
                // The setter stores the raw flag. The getter can therefore still return false
                // after true is assigned, until CamposAddFocused is also true.
                return PT && CamposAddFocused;
            }
            set
            {
                SetProperty(ref PT, value, aka.bje.cT());
            }
        }

        public bool VISIBLEQNT
        {
            get
            {
                // Same rule as VISIBLEQNTCOMMAND: the stored flag counts only while
                // CamposAddFocused is true.
                return Pt && CamposAddFocused;
            }
            set
            {
                SetProperty(ref Pt, value, aka.bje.uc());
            }
        }

        /// <summary>
        /// Reads the per-item stock location option from configuration on every access. No change
        /// notification is raised for it.
        /// </summary>
        public bool VISIBLEESTOQUELOC => global::A.S.Instance.C().OptEstoque_UsarLocaisEstoquePorItem;

        public bool DESCONTOIsVisible => DescontoMaximo() && CamposAddFocused;

        public decimal DESCONTO
        {
            get
            {
                return PU;
            }
            set
            {
                // Nothing below runs unless the stored discount changed and a product is set.
                if (SetProperty(ref PU, value, aka.bje.uW()))
                {
                    if (Produto != null)
                    {
                        // A zero discount restores the product's exact table prices rather than
                        // computing them.
                        if (DESCONTO == Decimal.Zero)
                        {
                            Py = Produto.PrecoTab;
                            pB = Produto.PrecoTabST;
                        }
                        else
                        {
                            // Writes the backing fields of PRECOUNIT and PRECOUNITST directly.
                            // This keeps the PRECOUNIT setter from recalculating the discount from
                            // the new price and feeding back into this setter. For example, with
                            // DESCONTO 10 and PrecoTabST 20, the ST price becomes 0.9 × 20 =
                            // 18.00.
                            Py = s();
                            pB = ((Decimal.One - (DESCONTO / 100)) * Produto.PrecoTabST).TruncateDigits(2);
                        }
                        T();
                    }
                }
            }
        }

        public decimal STEPMULTQUANTIDADE
        {
            get
            {
                return Pu;
            }
            set
            {
                SetProperty(ref Pu, value, aka.bje.uX());
            }
        }
        public string LULTVEND
        {
            get
            {
                return PV;
            }
            set
            {
                SetProperty(ref PV, value, aka.bje.vl());
            }
        }
        public bool MOSTRAFILTRO => !Pf;

        public bool ENABLEQUANT
        {
            get
            {
                return Pv;
            }
            set
            {
                SetProperty(ref Pv, value, aka.bje.vo());
            }
        }

        public decimal QUANTIDADE
        {
            get
            {
                return PW;
            }
            set
            {
                // Before storing, the incoming value goes through TruncateDigits with PH as its
                // argument. TO_QUANTIDADE runs only when the stored value changes.
                if (SetProperty(ref PW, value.TruncateDigits(PH), aka.bje.ug()))
                {
                    NotifyPropertyChanged(aka.bje.ug());
                    TO_QUANTIDADE();
                }
            }
        }

        public decimal QUANTIDADEDEFAULT
        {
            get
            {
                return Pw;
            }
            set
            {
                SetProperty(ref Pw, value, aka.bje.uu());
            }
        }

        public decimal PRECOVEN
        {
            get
            {
                return PX;
            }
            set
            {
                SetProperty(ref PX, value, aka.bje.uq());
            }
        }

        public decimal PRECOVENST
        {
            get
            {
                return Px;
            }
            set
            {
                SetProperty(ref Px, value, aka.bje.ux());
            }
        }

        public decimal PRECOTAB
        {
            get
            {
                return PY;
            }
            set
            {
                SetProperty(ref PY, value, aka.bje.vp());
            }
        }

        public decimal PRECOUNIT
        {
            get
            {
                return Py;
            }
            set
            {
                if (SetProperty(ref Py, value, aka.bje.uY()) && Produto != null)
                {
                    // Derives the discount as a percentage below the table price. For example,
                    // PrecoTab 50 and PRECOUNIT 45 give 100 − 90 = 10, and PRECOUNIT 55 gives −10.
                    // A table price of zero or less yields a discount of zero instead of dividing
                    // by it. PU is written directly, so the DESCONTO setter and its recalculation
                    // of the unit price do not run.
                    PU = Produto.PrecoTab > Decimal.Zero ? (100 - 100 * PRECOUNIT / Produto.PrecoTab).TruncateDigits(2) : Decimal.Zero;
                    // Because the discount was just refreshed from the new unit price, the ST
                    // price follows it. When the derived discount is zero, the ST price becomes
                    // the table ST price, as in the DESCONTO setter.
                    pB = DESCONTO != Decimal.Zero ? ((Decimal.One - (DESCONTO / 100)) * Produto.PrecoTabST).TruncateDigits(2) : Produto.PrecoTabST;
                    T();
                }
            }
        }

        public decimal LTOTALPED
        {
            get
            {
                return PZ;
            }
            set
            {
                SetProperty(ref PZ, value, aka.bje.wr());
            }
        }


        public decimal LFLEX
        {
            get
            {
                return Pz;
            }
            set
            {
                SetProperty(ref Pz, value, aka.bje.vb());
            }
        }

        public string LCOMIS
        {
            get
            {
                return pA;
            }
            set
            {
                SetProperty(ref pA, value, aka.bje.wS());
            }
        }

        /// <summary>
        /// Gives the unit price per fraction, for example PRECOUNIT 12 with FRACIONAMENTO 6 gives
        /// 2. With no product, the lifted comparison is false and the result is zero, as it is for
        /// a FRACIONAMENTO of zero or less. The value is computed on every read and raises no
        /// notification of its own.
        /// </summary>
        public decimal LPUNIT => Produto?.FRACIONAMENTO > Decimal.Zero ? PRECOUNIT / Produto.FRACIONAMENTO : Decimal.Zero;

        public decimal IPI
        {
            get
            {
                return pa;
            }
            set
            {
                SetProperty(ref pa, value, aka.bje.vE());
            }
        }

        /// <summary>
        /// Uses the same formula as LPUNIT, so the two always return equal values.
        /// </summary>
        public decimal PRECOUNITFRACIONADO => Produto?.FRACIONAMENTO > Decimal.Zero ? PRECOUNIT / Produto.FRACIONAMENTO : Decimal.Zero;

        public decimal PRECOUNITST
        {
            get
            {
                return pB;
            }
            set
            {
                SetProperty(ref pB, value, aka.bje.vA());
            }
        }

        private bool Eh_Bonificacao_Pronta_Entrega
        {
            get
            {
                return pb;
            }
            set
            {
                pb = value;
            }
        }

        private Guid PRODGRUPOESPBONIF_ID
        {
            get
            {
                return pC;
            }
            set
            {
                pC = value;
            }
        }

        private Guid KIT_ID
        {
            get
            {
                return pc;
            }
            set
            {
                pc = value;
            }
        }

        private Guid PROMO_ID
        {
            get
            {
                return pD;
            }
            set
            {
                pD = value;
            }
        }

        private int TOP_BONIF_ITEM_PEDIDO
        {
            get
            {
                return pd;
            }
            set
            {
                pd = value;
            }
        }

        private decimal[] ExtraFieldsValues
        {
            get
            {
                return pE;
            }
            set
            {
                pE = value;
            }
        }

        public Xamarin.Forms.Command ADDCommand
        {
            get
            {
                return pe;
            }
            private set
            {
                pe = value;
            }
        }

        /// <summary>
        /// Navigates back to the root page only when AcquireTapLock returns true. Otherwise the tap
        /// is ignored.
        /// </summary>
        public async void _ADDCommand(object obj)
        {
            if (AcquireTapLock())
            {
                await PopToRootAsync();
            }
        }

        /// <summary>
        /// Mirrors DESCONTO and has no backing field or notification of its own.
        /// </summary>
        public decimal DESC1 => DESCONTO;

        public decimal DESC2
        {
            get
            {
                return pf;
            }
            set
            {
                SetProperty(ref pf, value, aka.bje.aGF());
            }
        }

        public decimal DESC3
        {
            get
            {
                return pG;
            }
            set
            {
                SetProperty(ref pG, value, aka.bje.aGf());
            }
        }

        public decimal DESC4
        {
            get
            {
                return pg;
            }
            set
            {
                SetProperty(ref pg, value, aka.bje.aGG());
            }
        }

        public decimal DESC5
        {
            get
            {
                return pH;
            }
            set
            {
                SetProperty(ref pH, value, aka.bje.aGg());
            }
        }

        public decimal DESC6
        {
            get
            {
                return ph;
            }
            set
            {
                SetProperty(ref ph, value, aka.bje.aGH());
            }
        }

        public decimal DESC7
        {
            get
            {
                return pI;
            }
            set
            {
                SetProperty(ref pI, value, aka.bje.aGh());
            }
        }

        public decimal DESC8
        {
            get
            {
                return pi;
            }
            set
            {
                SetProperty(ref pi, value, aka.bje.aGI());
            }
        }

        public decimal DESC9
        {
            get
            {
                return pJ;
            }
            set
            {
                SetProperty(ref pJ, value, aka.bje.aGi());
            }
        }

        public decimal DESC10
        {
            get
            {
                return pj;
            }
            set
            {
                SetProperty(ref pj, value, aka.bje.aGJ());
            }
        }

        public string OBS
        {
            get
            {
                return pK;
            }
            set
            {
                SetProperty(ref pK, value, aka.bje.be());
            }
        }

        private void Buscar()
        {
            Search();
        }

        /// <summary>
        /// Builds a readable summary of the filters in effect. Entries whose value is null,
        /// Guid.Empty, an empty Guid list or false count as unset and are skipped. Each remaining
        /// known key adds one localized label, some of them only under a condition. Unknown keys
        /// add nothing. Non-empty free text in Filter adds the search label. The labels are joined
        /// with a separator, and a fixed fallback string is returned when none apply. For example,
        /// an active brand filter plus search text gives two joined labels.
        /// </summary>
        private string DescricaoFiltros()
        {
            Dictionary<string, object> filtros = Produtos.Filtro.Dictionary;
            // Capacity is the number of filter entries. The extra search label can push past it,
            // in which case the list just grows.
            List<string> descricoes = new List<string>(filtros.Count);
            foreach (KeyValuePair<string, object> filtro in filtros)
            {
                if (filtro.Value == null)
                    continue;
                if (filtro.Value is Guid guid && guid == Guid.Empty)
                    continue;
                if (filtro.Value is List<Guid> guids && guids.Count == 0)
                    continue;
                if (filtro.Value is bool ativo && !ativo)
                    continue;

                string key = filtro.Key;
                if (key == aka.bje.ow())
                {
                    // The stock location label appears only when per-item stock locations are
                    // turned off.
                    if (!global::A.S.Instance.C().OptEstoque_UsarLocaisEstoquePorItem)
                        descricoes.Add(AppResources.LocalDeEstoque);
                }
                else if (key == aka.bje.aEE())
                {
                    // For this key and the group, subgroup, special group and favourite keys, the
                    // label is added only while the related field is Guid.Empty. A set field
                    // leaves the filter out of the summary.
                    if (PA == Guid.Empty)
                        descricoes.Add(AppResources.repres);
                }
                else if (key == aka.bje.aEe())
                {
                    descricoes.Add(AppResources.marca);
                }
                else if (key == aka.bje.aEF())
                {
                    if (Pa == Guid.Empty)
                        descricoes.Add(AppResources.grupo);
                }
                else if (key == aka.bje.aEf())
                {
                    if (PB == Guid.Empty)
                        descricoes.Add(AppResources.subgrupo);
                }
                else if (key == aka.bje.tx())
                {
                    // The kit and promotional-kit labels depend on the same terminal parameter and
                    // are shown only while it is false.
                    if (!TerminalParams.Instance.getBoolean(aka.bje.aBb(), false))
                        descricoes.Add(AppResources.kit);
                }
                else if (key == aka.bje.aEG())
                {
                    if (!TerminalParams.Instance.getBoolean(aka.bje.aBb(), false))
                        descricoes.Add(AppResources.kitPromo);
                }
                else if (key == aka.bje.aEg())
                {
                    if (ID_PRODGRUPOESP == Guid.Empty)
                        descricoes.Add(AppResources.grupoesp);
                }
                else if (key == aka.bje.Uf())
                {
                    descricoes.Add(AppResources.CaixaAberta);
                }
                else if (key == aka.bje.aEH())
                {
                    descricoes.Add(AppResources.genero);
                }
                else if (key == aka.bje.aEh())
                {
                    descricoes.Add(AppResources.linha);
                }
                else if (key == aka.bje.UA())
                {
                    if (ID_FAVORITO == Guid.Empty)
                        descricoes.Add(AppResources.Favorito);
                }
                else if (key == aka.bje.aEi())
                {
                    descricoes.Add(AppResources.PerfilCliente);
                }
                else if (key == aka.bje.Uh())
                {
                    descricoes.Add(AppResources.Operacao);
                }
                else if (key == aka.bje.aEK())
                {
                    descricoes.Add(AppResources.PrecoIntervalo);
                }
            }

            // Free text typed into the search box counts as one more filter.
            if (!String.IsNullOrEmpty(Filter))
                descricoes.Add(AppResources.buscar);

            if (descricoes.Count != 0)
                return String.Join(aka.bje.FE(), descricoes);

            return aka.bje.G();
        }
        #endregion

        #region Commands

        /// <summary>
        /// The five Selecionar methods differ only in the Pedidos operation value they pass to D.
        /// </summary>
        private void SelecionarVenda()
        {
            D(commerce.Models.Pedidos.Operacao.Venda);
        }

        private void SelecionarTroca()
        {
            D(commerce.Models.Pedidos.Operacao.Troca);
        }

        private void SelecionarBonificacao()
        {
            D(commerce.Models.Pedidos.Operacao.Bonificacao);
        }

        private void SelecionarComodato()
        {
            D(commerce.Models.Pedidos.Operacao.Comodato);
        }

        private void SelecionarBrinde()
        {
            D(commerce.Models.Pedidos.Operacao.Brinde);
        }

        #endregion

        #region Loaders
        /// <summary>
        /// Produto must not be null here, because both comparison predicates dereference it to
        /// match a list item against the current product.
        /// </summary>
        private bool MesmoCodigoAlt(ProdutoLst prod)
        {
            return prod.CODIGOALT == Produto.CODIGOALT;
        }

        private bool MesmoProdutoId(ProdutoLst prod)
        {
            return prod.PRODUTO_ID == Produto.PRODUTO_ID;
        }
        #endregion
    }
}
