/*
 * Builds the login screen: a gray version label pinned to the layout's bottom-left and bound to
 * the view model's Version, plus Enter-key chaining from user to password to login.
 */
using commerce.Helpers;
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace commerce.Pages.Sistema
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class LoginPage : ContentPage
	{
		public LoginPage()
		{
			InitializeComponent();
			var topBar = layout;
						
			/* ------------------------------- PROGRAMAS -------------------------------- */
			Label nombrePrograma = new Label()
			{
				Text = Messages.Version,
				FontAttributes = FontAttributes.None,
				TextColor = Color.Gray
			};
			// Height is measured once from the constant text, so later bound text keeps this
			// offset.
			var textHeight = (int)DependencyService.Get<TextMeter>().MeasureTextSize(nombrePrograma.Text, 4000, nombrePrograma.FontSize, nombrePrograma.FontFamily).Height;
			topBar.Children.Add(nombrePrograma,
			Constraint.Constant(0),
			Constraint.RelativeToParent((parent) =>
			{
				// Parent height 600 with text height 20 puts the label's top at 580.
				return parent.Height - textHeight;
			}));
			nombrePrograma.SetBinding(Label.TextProperty, General.PkgVersion);
			
			UserEntry.Completed += (s, e) => PassEntry.Focus();
			// Pressing Enter in the password field runs the button's bound command with no
			// parameter.
			PassEntry.Completed += (s, e) => LoginButton.Command.Execute(null);
		}

		static class Messages { internal const string Version = "Versão"; }
		static class General { internal const string PkgVersion = nameof(ViewModels.Sistema.Login.Version); }
  }
}
