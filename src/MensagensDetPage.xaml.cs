/*
 * Code-behind for a BasePage subclass whose constructor only builds its XAML layout.
 */
using Acr.UserDialogs;
using Xamarin.Forms;
using SQLite;
using Newtonsoft.Json;
using commerce.Controls;
using System.Xml.Linq;

namespace commerce
{
    public partial class MensagensDetPage : BasePage
    {
        public MensagensDetPage()
        {
            // Must run first so elements named in the XAML exist.
            InitializeComponent();            
        }
    }
}
