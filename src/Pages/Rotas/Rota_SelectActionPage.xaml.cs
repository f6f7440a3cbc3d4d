namespace commerce.Pages.Rotas {
    public partial class Rota_SelectActionPage : global::commerce.Controls.BasePage {
        
        public Rota_SelectActionPage() {
            this.InitializeComponent();
        }
        
        public Rota_SelectActionPage(commerce.Models.Rotas.VisitaViewModel Visita, long muiVisitasRestantes = 0) {
            this.InitializeComponent();
            // Commands are loaded before the binding context is set, so the bindings see them on
            // the first pass.
            commerce.ViewModels.Rotas.RotasSelectAction xVm = new commerce.ViewModels.Rotas.RotasSelectAction();
            xVm.LoadCommands(Visita);
            this.BindingContext = xVm;
        }
    }
}
