/*
 * Runs the page's code-behind for PedidoDetalheVM. The constructor fills two pickers with
 * localized choices and wires a tap on MotivoRecusaLabel. That label works as a placeholder over
 * MotivoRecusaEditor. It is hidden when tapped, when the editor gains focus, or when the bound
 * MOTIVORECUSA already holds text. It shows again when an empty editor loses focus. A picker
 * change copies the selected item's text into DESCONTOLabel.
 */
using commerce.ViewModels.Pedidos;
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace commerce
{
    public partial class Orcamentos_AprovaPage
    {
        internal Orcamentos_AprovaPage() : base()
        {
            InitializeComponent();
            DESCONTOTipoPicker.Items.Add(commerce.Resources.AppResources.Desconto);
            DESCONTOTipoPicker.Items.Add(commerce.Resources.AppResources.Acrescimo);
            // Index 0 makes the first item added, Desconto, the default selection.
            DESCONTOTipoPicker.SelectedIndex = 0;

            DESCONTOTipoCalculoPicker.Items.Add(commerce.Resources.AppResources.Percentual);
            DESCONTOTipoCalculoPicker.Items.Add(commerce.Resources.AppResources.ValorFixo);
            DESCONTOTipoCalculoPicker.SelectedIndex = 0;

            MotivoRecusaLabel.GestureRecognizers.Add(new TapGestureRecognizer
            {
                Command = new Command(() => AbrirMotivoTapped())
            });

        }

        protected override void OnBindingContextChanged()
        {
            base.OnBindingContextChanged();
            var viewmodel = BindingContext as PedidoDetalheVM;
            if (viewmodel != null)
            {
                // Existing text would sit under the label, so the label is hidden. This method
                // never sets it visible again.
                if (!string.IsNullOrWhiteSpace(viewmodel.MOTIVORECUSA))
                    MotivoRecusaLabel.IsVisible = false;
            }
        }

        void PickerIndexChanged(object sender, EventArgs e)
        {
            var viewmodel = BindingContext as PedidoDetalheVM;
            if (viewmodel != null)
            {
                var picker = sender as Picker;
                var selectedIndex = picker?.SelectedIndex ?? 0;
                // The view model receives the item's text, not its index. For example, index 1 of
                // a picker filled like DESCONTOTipoPicker yields the Acrescimo resource string.
                viewmodel.DESCONTOLabel = picker.Items[selectedIndex];
            }
        }

        void PickerIndexChanged2(object sender, EventArgs e)
        {
        }

        void AbrirMotivoTapped()
        {
            MotivoRecusaLabel.IsVisible = false;
            MotivoRecusaEditor.Focus();
        }


        protected void EditorFocused(object sender, FocusEventArgs e)
        {
            if (e.IsFocused)
            {
                MotivoRecusaLabel.IsVisible = false;
            }
            else
            {
                var editor = sender as Editor;
                // Only an empty editor brings the label back, so it never covers typed text.
                if (editor != null && string.IsNullOrEmpty(editor.Text))
                    MotivoRecusaLabel.IsVisible = true;
            }

        }
    }
}
