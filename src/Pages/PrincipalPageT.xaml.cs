/*
 * Builds a three-column dashboard page entirely in code: a scrolling menu of command buttons, a
 * banner list, and a scrolling stack of data grids and charts. Every binding path resolves against
 * the Principal view model set as BindingContext in the constructor, and the paths, resource keys,
 * texts and layout values come from the nested AppStrings class. InitializeComponent must run
 * first because it assigns the fields that the constructor and the event handlers use. A data
 * trigger hides the banner list, and its PropertyChanged handler then collapses the banner column.
 * Each banner row is built by BannerTemplateLoader, which calls CreateBannerItemTemplate.
 */
using System;
using commerce.Controls.Behaviors;
using commerce.Controls.Xaml;
using commerce.Extensions;
using Xamarin.Forms.Internals;
using commerce.ViewModels;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Syncfusion.SfChart.XForms;
using Syncfusion.SfDataGrid.XForms;
using System.ComponentModel;

namespace commerce.Pages
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class PrincipalPageT : ContentPage
	{
		public PrincipalPageT ()
		{
			InitializeComponent ();

            // Set after the tree is built; the children inherit this context, so every path-based
            // binding created in InitializeComponent resolves once it is assigned.
            BindingContext = new Principal();

            // chart is only assigned inside InitializeComponent, so subscribing before that call
            // would throw a NullReferenceException.
            chart.SelectionChanging += Chart_SelectionChanging;
        }

        /// <summary>
        /// Runs each time the page appears, not just once, so Loaded can run several times; the ?.
        /// skips the call if BindingContext is not a Principal.
        /// </summary>
        protected override void OnAppearing()
        {
			(BindingContext as Principal)?.Loaded();
		}

        /// <summary>
        /// The event arguments are ignored: any selection change on the monthly chart leads to the
        /// same view model call.
        /// </summary>
        private void Chart_SelectionChanging(object sender, ChartSelectionChangingEventArgs e)
        {
            (BindingContext as Principal)?.RedirecionaRelatorio();
        }

        void BannersListView_OnPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // PropertyChanged fires for every property of the list, so only visibility changes
            // resize the grid.
            if (e.PropertyName == "IsVisible")
            {
                // Column 1 holds the banners. With all three columns at Star, a 900-wide grid
                // gives each column about 300. At width 0, the menu and the dashboard split the
                // space at about 450 each.
                PrincipalGrid.ColumnDefinitions[1].Width = BannersListView.IsVisible ? GridLength.Star : new GridLength(0);
            }
        }

        /// <summary>
        /// These fields are assigned only by InitializeComponent and stay null until it has run.
        /// </summary>
        Grid PrincipalGrid;
        ListView BannersListView;
        SfDataGrid MENSAGENSDataGrid;
        SfDataGrid PEDIDOSDODIADataGrid;
        SfDataGrid PEDIDOSDIFERENCIADOSDataGrid;
        SfChart chart;

        /// <summary>
        /// Translate runs TranslateExtension with no service provider. DefinitionLength parses the
        /// "*" string into a star length. MenuButton binds Command and HeightRequest to view model
        /// paths; a null icon leaves the image unset, and a null visiblePath leaves the button
        /// visible. SelectionBehavior turns a grid's GridTapped event into the bound command. Each
        /// section is then built and added to the dashboard stack in display order, and
        /// PrincipalGrid becomes the page content only at the end.
        /// </summary>
        private void InitializeComponent()
        {
            string Translate(string key) =>
                (string)((IMarkupExtension)new TranslateExtension { Text = key }).ProvideValue(null);

            Style StaticStyle(string key) => (Style)Application.Current.Resources[key];

            GridLength DefinitionLength() =>
                (GridLength)new GridLengthTypeConverter().ConvertFromInvariantString(AppStrings.GridDefinitionLength());

            Controls.Button MenuButton(string text, string commandPath, object commandParameter, string icon, string visiblePath)
            {
                var button = new Controls.Button
                {
                    Text = text,
                    Style = StaticStyle(AppStrings.MenuButtonStyleKey()),
                    CommandParameter = commandParameter,
                    ContentLayout = (Button.ButtonContentLayout)new Button.ButtonContentTypeConverter()
                        .ConvertFromInvariantString(AppStrings.MenuButtonContentLayout())
                };
                button.SetBinding(Button.CommandProperty, commandPath);
                if (icon != null)
                {
                    button.Image = icon;
                }
                button.SetBinding(VisualElement.HeightRequestProperty, AppStrings.MenuButtonHeightPath());
                if (visiblePath != null)
                {
                    button.SetBinding(VisualElement.IsVisibleProperty, visiblePath);
                }
                return button;
            }

            EventToCommandBehavior SelectionBehavior(string commandPath)
            {
                var behavior = new EventToCommandBehavior();
                behavior.SetValue(EventToCommandBehavior.EventNameProperty, AppStrings.SelectionEventName());
                behavior.SetBinding(EventToCommandBehavior.CommandProperty, commandPath);
                // The command gets the tapped row, as the other grids hand on theirs.
                behavior.Converter = new Converters.GridTappedEventArgsToRowDataConverter();
                return behavior;
            }

            this.SetBinding(Page.TitleProperty, AppStrings.TitlePath());

            PrincipalGrid = new Grid();
            PrincipalGrid.RowDefinitions.Add(new RowDefinition { Height = DefinitionLength() });
            PrincipalGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = DefinitionLength() });
            PrincipalGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = DefinitionLength() });
            PrincipalGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = DefinitionLength() });

            // Menu column
            double menuSpacing = Device.RuntimePlatform == Device.iOS ? 5d : 0d;
            var menuGrid = new Controls.GridPrincipal
            {
                HorizontalOptions = LayoutOptions.FillAndExpand,
                ColumnSpacing = menuSpacing,
                RowSpacing = menuSpacing
            };
            for (int row = 0; row < 9; row++)
            {
                menuGrid.RowDefinitions.Add(new RowDefinition { Height = DefinitionLength() });
            }
            menuGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = DefinitionLength() });
            menuGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = DefinitionLength() });

            var menuButtons = ((Grid)menuGrid).Children;
            menuButtons.Add(MenuButton(Translate(AppStrings.MenuItem1Text()), AppStrings.MenuItem1CommandPath(),
                Translate(AppStrings.MenuItem1Text()), AppStrings.DefaultMenuIcon(), null));
            menuButtons.Add(MenuButton(Translate(AppStrings.MenuItem2Text()), AppStrings.MenuItem2CommandPath(),
                Translate(AppStrings.MenuItem2Text()), AppStrings.DefaultMenuIcon(), null));
            menuButtons.Add(MenuButton(Translate(AppStrings.MenuItem3Text()), AppStrings.MenuItem3CommandPath(),
                Translate(AppStrings.MenuItem3Text()), AppStrings.DefaultMenuIcon(), null));
            menuButtons.Add(MenuButton(Translate(AppStrings.MenuItem4Text()), AppStrings.MenuItem4CommandPath(),
                Translate(AppStrings.MenuItem4Parameter()), AppStrings.MenuItem4Icon(), null));
            menuButtons.Add(MenuButton(Translate(AppStrings.MenuItem5Text()), AppStrings.MenuItem5CommandPath(),
                Translate(AppStrings.MenuItem5Text()), AppStrings.MenuItem5Icon(), null));

            var boundTextButton = MenuButton(null, AppStrings.MenuItem6CommandPath(),
                Translate(AppStrings.MenuItem6Parameter()), AppStrings.MenuItem6Icon(), AppStrings.MenuItem6VisiblePath());
            boundTextButton.SetBinding(Button.TextProperty, AppStrings.MenuItem6TextPath());
            menuButtons.Add(boundTextButton);

            menuButtons.Add(MenuButton(Translate(AppStrings.MenuItem7Text()), AppStrings.MenuItem7CommandPath(),
                Translate(AppStrings.MenuItem7Text()), AppStrings.MenuItem7Icon(), AppStrings.MenuItem7VisiblePath()));
            menuButtons.Add(MenuButton(Translate(AppStrings.MenuItem8Text()), AppStrings.MenuItem8CommandPath(),
                Translate(AppStrings.MenuItem8Text()), AppStrings.MenuItem8Icon(), AppStrings.MenuItem8VisiblePath()));
            menuButtons.Add(MenuButton(Translate(AppStrings.MenuItem9Text()), AppStrings.MenuItem9CommandPath(),
                Translate(AppStrings.MenuItem9Parameter()), AppStrings.MenuItem9Icon(), AppStrings.MenuItem9VisiblePath()));
            menuButtons.Add(MenuButton(Translate(AppStrings.MenuItem10Text()), AppStrings.MenuItem10CommandPath(),
                Translate(AppStrings.MenuItem10Text()), AppStrings.MenuItem10Icon(), AppStrings.MenuItem10VisiblePath()));
            menuButtons.Add(MenuButton(Translate(AppStrings.MenuItem11Text()), AppStrings.MenuItem11CommandPath(),
                Translate(AppStrings.MenuItem11Text()), AppStrings.MenuItem11Icon(), AppStrings.MenuItem11VisiblePath()));
            menuButtons.Add(MenuButton(Translate(AppStrings.MenuItem12Text()), AppStrings.MenuItem12CommandPath(),
                Translate(AppStrings.MenuItem12Text()), AppStrings.MenuItem12Icon(), AppStrings.MenuItem12VisiblePath()));
            menuButtons.Add(MenuButton(Translate(AppStrings.MenuItem13Text()), AppStrings.MenuItem13CommandPath(),
                Translate(AppStrings.MenuItem13Text()), AppStrings.MenuItem13Icon(), null));
            menuButtons.Add(MenuButton(AppStrings.MenuItem14Text(), AppStrings.MenuItem14CommandPath(),
                Translate(AppStrings.MenuItem13Text()), null, AppStrings.MenuItem14VisiblePath()));

            var menuFooter = new Label
            {
                HorizontalOptions = LayoutOptions.FillAndExpand,
                TextColor = Color.Gray
            };
            menuFooter.SetBinding(Label.TextProperty, AppStrings.MenuFooterTextPath());

            var menuStack = new StackLayout
            {
                Orientation = StackOrientation.Vertical,
                Padding = new Thickness(5d),
                Children = { menuGrid, menuFooter }
            };
            var menuScrollView = new ScrollView { Content = menuStack };
            Grid.SetRow(menuScrollView, 0);
            Grid.SetColumn(menuScrollView, 0);
            PrincipalGrid.Children.Add(menuScrollView);

            // Banners column
            BannersListView = new ListView
            {
                HasUnevenRows = true,
                SeparatorVisibility = SeparatorVisibility.None
            };
            Grid.SetRow(BannersListView, 0);
            Grid.SetColumn(BannersListView, 1);
            BannersListView.SetBinding(ListView.ItemsSourceProperty, AppStrings.BannersPath());
            BannersListView.PropertyChanged += BannersListView_OnPropertyChanged;

            var bannersTrigger = new DataTrigger(typeof(ListView))
            {
                Binding = new Binding(AppStrings.BannersTriggerPath()),
                Value = AppStrings.BannersTriggerValue()
            };
            bannersTrigger.Setters.Add(new Setter
            {
                Property = VisualElement.IsVisibleProperty,
                Value = new VisualElement.VisibilityConverter().ConvertFromInvariantString(AppStrings.BannersTriggerVisibility())
            });
            BannersListView.Triggers.Add(bannersTrigger);

            var bannerTemplate = new DataTemplate();
            var bannerTemplateLoader = new BannerTemplateLoader
            {
                parentValues = new object[] { bannerTemplate, BannersListView, PrincipalGrid, this },
                root = this
            };
            ((IDataTemplate)bannerTemplate).LoadTemplate = bannerTemplateLoader.LoadDataTemplate;
            BannersListView.ItemTemplate = bannerTemplate;
            PrincipalGrid.Children.Add(BannersListView);

            // Summary section
            var firstSection = new StackLayout { HeightRequest = 250d };
            firstSection.SetBinding(VisualElement.IsVisibleProperty, AppStrings.FirstSectionVisiblePath());
            firstSection.Children.Add(new Label
            {
                Text = AppStrings.FirstSectionTitle(),
                Style = StaticStyle(AppStrings.SectionTitleStyleKey()),
                HorizontalOptions = LayoutOptions.FillAndExpand
            });
            var firstSectionGrid = new SfDataGrid
            {
                HorizontalOptions = LayoutOptions.FillAndExpand,
                HeightRequest = 250d,
                AutoGenerateColumns = false,
                ShowRowHeader = false,
                ColumnSizer = ColumnSizer.Star
            };
            firstSectionGrid.SetBinding(SfDataGrid.ItemsSourceProperty,
                new Binding(AppStrings.FirstSectionItemsPath(), BindingMode.OneWay));
            firstSectionGrid.Behaviors.Add(SelectionBehavior(AppStrings.FirstSectionCommandPath()));
            firstSectionGrid.Columns.Add(new GridTextColumn { MappingName = nameof(Principal.Alerta.Descricao) });
            firstSection.Children.Add(firstSectionGrid);

            // Messages
            var messagesTitle = new Label
            {
                Text = AppStrings.MessagesSection(),
                Style = StaticStyle(AppStrings.SectionTitleStyleKey()),
                HorizontalOptions = LayoutOptions.FillAndExpand
            };
            MENSAGENSDataGrid = new SfDataGrid
            {
                AutoGenerateColumns = false,
                ColumnSizer = ColumnSizer.LastColumnFill,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                HeightRequest = 250d,
                SelectionMode = Syncfusion.SfDataGrid.XForms.SelectionMode.None
            };
            MENSAGENSDataGrid.SetBinding(SfDataGrid.ItemsSourceProperty,
                new Binding(AppStrings.MessagesSection(), BindingMode.OneWay));
            MENSAGENSDataGrid.Behaviors.Add(SelectionBehavior(AppStrings.MessagesCommandPath()));
            MENSAGENSDataGrid.Columns.Add(new GridTextColumn
            {
                HeaderText = AppStrings.DateColumn(),
                MappingName = AppStrings.DateColumn(),
                Width = 100d,
                Format = AppStrings.DateFormat()
            });
            MENSAGENSDataGrid.Columns.Add(new GridTextColumn
            {
                HeaderText = AppStrings.MessageColumn(),
                MappingName = AppStrings.MessageColumn()
            });

            // Today's orders
            var dailyOrdersTitle = new Label
            {
                Text = AppStrings.DailyOrdersTitle(),
                Style = StaticStyle(AppStrings.SectionTitleStyleKey()),
                HorizontalOptions = LayoutOptions.FillAndExpand
            };
            PEDIDOSDODIADataGrid = new SfDataGrid
            {
                AutoGenerateColumns = false,
                ColumnSizer = ColumnSizer.LastColumnFill,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                HeightRequest = 250d,
                SelectionMode = Syncfusion.SfDataGrid.XForms.SelectionMode.None
            };
            PEDIDOSDODIADataGrid.SetBinding(SfDataGrid.ItemsSourceProperty,
                new Binding(AppStrings.DailyOrdersPath(), BindingMode.OneWay));
            PEDIDOSDODIADataGrid.Behaviors.Add(SelectionBehavior(AppStrings.DailyOrdersCommandPath()));
            PEDIDOSDODIADataGrid.Columns.Add(new GridTextColumn
            {
                HeaderText = AppStrings.OrderKeyHeader(),
                MappingName = AppStrings.OrderKeyColumn(),
                Width = 90d,
                Format = AppStrings.OrderKeyFormat()
            });
            PEDIDOSDODIADataGrid.Columns.Add(new GridTextColumn
            {
                HeaderText = AppStrings.OrderDetailHeader(),
                MappingName = AppStrings.OrderDetailColumn(),
                TextAlignment = (Xamarin.Forms.TextAlignment)new TextAlignmentConverter()
                    .ConvertFromInvariantString(AppStrings.OrderDetailAlignment())
            });

            // Chart
            var chartTitle = new Label
            {
                Text = AppStrings.ChartTitle(),
                Style = StaticStyle(AppStrings.SectionTitleStyleKey()),
                HorizontalOptions = LayoutOptions.FillAndExpand
            };
            var chartNote = new Label
            {
                IsVisible = (bool)new VisualElement.VisibilityConverter()
                    .ConvertFromInvariantString(AppStrings.ChartNoteVisibility())
            };
            chartNote.SetBinding(Label.TextProperty, AppStrings.ChartNotePath());

            chart = new SfChart
            {
                HorizontalOptions = LayoutOptions.FillAndExpand,
                HeightRequest = 350d,
                PrimaryAxis = new CategoryAxis
                {
                    Title = new ChartAxisTitle { Text = AppStrings.ChartCategoryAxisTitle() }
                },
                SecondaryAxis = new NumericalAxis
                {
                    Title = new ChartAxisTitle { Text = AppStrings.ValueAxisTitle() }
                }
            };
            chart.ChartBehaviors.Add(new ChartZoomPanBehavior());
            var chartSeries = new ColumnSeries
            {
                DataMarker = new ChartDataMarker(),
                ColorModel = new ChartColorModel { Palette = ChartColorPalette.Metro }
            };
            chartSeries.SetBinding(ChartSeries.ItemsSourceProperty, AppStrings.ChartItemsPath());
            chart.Series.Add(chartSeries);

            // Comparison
            var comparisonTitle = new Label
            {
                Text = Translate(AppStrings.ComparisonTitle()),
                Style = StaticStyle(AppStrings.SectionTitleStyleKey()),
                HorizontalOptions = LayoutOptions.FillAndExpand
            };
            comparisonTitle.SetBinding(VisualElement.IsVisibleProperty, AppStrings.ComparisonTitleVisiblePath());

            var comparisonGrid = new SfDataGrid
            {
                AutoGenerateColumns = false,
                ColumnSizer = ColumnSizer.Auto,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                HeightRequest = 250d
            };
            comparisonGrid.SetBinding(SfDataGrid.ItemsSourceProperty,
                new Binding(AppStrings.ComparisonItemsPath(), BindingMode.OneWay));
            comparisonGrid.SetBinding(VisualElement.IsVisibleProperty, AppStrings.ComparisonGridVisiblePath());
            comparisonGrid.Columns.Add(new GridTextColumn
            {
                MappingName = AppStrings.ItemNameColumn(),
                HeaderText = AppStrings.ComparisonNameHeader()
            });
            comparisonGrid.Columns.Add(new GridTextColumn
            {
                MappingName = AppStrings.ComparisonFirstValue(),
                HeaderText = AppStrings.ComparisonFirstValue()
            });
            comparisonGrid.Columns.Add(new GridTextColumn
            {
                MappingName = AppStrings.ComparisonSecondValue(),
                HeaderText = AppStrings.ComparisonSecondValue()
            });

            var comparisonChart = new SfChart
            {
                HorizontalOptions = LayoutOptions.FillAndExpand,
                HeightRequest = 350d,
                Legend = new ChartLegend { ToggleSeriesVisibility = true },
                PrimaryAxis = new CategoryAxis
                {
                    Title = new ChartAxisTitle { Text = AppStrings.ComparisonAxisTitle() }
                },
                SecondaryAxis = new NumericalAxis
                {
                    Title = new ChartAxisTitle { Text = AppStrings.ValueAxisTitle() }
                }
            };
            comparisonChart.SetBinding(VisualElement.IsVisibleProperty, AppStrings.ComparisonChartVisiblePath());
            comparisonChart.ChartBehaviors.Add(new ChartZoomPanBehavior());

            var firstValueSeries = new ColumnSeries
            {
                Width = 0.2,
                Spacing = 0.7,
                Label = AppStrings.ComparisonFirstValue(),
                XBindingPath = AppStrings.ItemNameColumn(),
                YBindingPath = AppStrings.ComparisonFirstValue(),
                DataMarker = new ChartDataMarker()
            };
            firstValueSeries.SetBinding(ChartSeries.ItemsSourceProperty, AppStrings.ComparisonItemsPath());
            comparisonChart.Series.Add(firstValueSeries);

            var secondValueSeries = new ColumnSeries
            {
                Width = 0.2,
                Spacing = 0.7,
                Label = AppStrings.ComparisonSecondValue(),
                XBindingPath = AppStrings.ItemNameColumn(),
                YBindingPath = AppStrings.ComparisonSecondValue(),
                DataMarker = new ChartDataMarker()
            };
            secondValueSeries.SetBinding(ChartSeries.ItemsSourceProperty, AppStrings.ComparisonItemsPath());
            comparisonChart.Series.Add(secondValueSeries);

            // Special orders
            var specialOrdersTitle = new Label
            {
                Text = AppStrings.SpecialOrdersTitle(),
                Style = StaticStyle(AppStrings.SectionTitleStyleKey()),
                HorizontalOptions = LayoutOptions.FillAndExpand
            };
            PEDIDOSDIFERENCIADOSDataGrid = new SfDataGrid
            {
                AutoGenerateColumns = false,
                ColumnSizer = ColumnSizer.LastColumnFill,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                HeightRequest = 250d,
                SelectionMode = Syncfusion.SfDataGrid.XForms.SelectionMode.None
            };
            PEDIDOSDIFERENCIADOSDataGrid.SetBinding(SfDataGrid.ItemsSourceProperty,
                new Binding(AppStrings.SpecialOrdersPath(), BindingMode.OneWay));
            PEDIDOSDIFERENCIADOSDataGrid.Behaviors.Add(SelectionBehavior(AppStrings.SpecialOrdersCommandPath()));
            PEDIDOSDIFERENCIADOSDataGrid.Columns.Add(new GridTextColumn
            {
                HeaderText = AppStrings.DateColumn(),
                MappingName = AppStrings.OrderKeyColumn(),
                Width = 90d,
                Format = AppStrings.DateFormat()
            });
            PEDIDOSDIFERENCIADOSDataGrid.Columns.Add(new GridTextColumn
            {
                HeaderText = AppStrings.OrderDetailHeader(),
                MappingName = AppStrings.OrderDetailColumn(),
                TextAlignment = (Xamarin.Forms.TextAlignment)new TextAlignmentConverter()
                    .ConvertFromInvariantString(AppStrings.OrderDetailAlignment())
            });

            var dashboardStack = new StackLayout
            {
                Padding = new Thickness(3d, 3d, 3d, 3d),
                Children =
                {
                    firstSection,
                    messagesTitle,
                    MENSAGENSDataGrid,
                    dailyOrdersTitle,
                    PEDIDOSDODIADataGrid,
                    chartTitle,
                    chartNote,
                    chart,
                    comparisonTitle,
                    comparisonGrid,
                    comparisonChart,
                    specialOrdersTitle,
                    PEDIDOSDIFERENCIADOSDataGrid
                }
            };
            var dashboardScrollView = new ScrollView
            {
                Orientation = ScrollOrientation.Vertical,
                Content = dashboardStack
            };
            var dashboardPanel = new StackLayout
            {
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.FillAndExpand,
                Children = { dashboardScrollView }
            };
            Grid.SetRow(dashboardPanel, 0);
            Grid.SetColumn(dashboardPanel, 2);
            PrincipalGrid.Children.Add(dashboardPanel);

            Content = PrincipalGrid;
        }

        /// <summary>
        /// Builds the row template for the banner list; each item is bound by the property names
        /// Imagem and Click, the banner itself being the command parameter.
        /// </summary>
        private static DataTemplate CreateBannerItemTemplate()
        {
            // The factory delegate runs on every CreateContent call, so each list row gets its own
            // button and layout.
            return new DataTemplate(() =>
            {
                var bannerButton = new Controls.ImageButton();
                bannerButton.SetBinding(Image.SourceProperty, "Imagem");
                // AspectFit scales the whole image to fit inside the button without cropping, and
                // the list's uneven rows let each row follow that height.
                bannerButton.SetValue(Image.AspectProperty, Aspect.AspectFit);
                bannerButton.SetBinding(Controls.ImageButton.CommandProperty, nameof(Principal.PrincipalBanner.Click));
                // SelfPath binds to the row's own item, so the Click command receives the banner
                // that was tapped.
                bannerButton.SetBinding(Controls.ImageButton.CommandParameterProperty, Binding.SelfPath);
                bannerButton.HorizontalOptions = LayoutOptions.FillAndExpand;

                var layout = new StackLayout
                {
                    Padding = new Thickness(3, 3, 3, 3),
                    HorizontalOptions = LayoutOptions.FillAndExpand
                };
                layout.Children.Add(bannerButton);

                // ListView item templates must produce a Cell, so the layout is wrapped in a
                // ViewCell.
                return new ViewCell { View = layout };
            });
        }

        /// <summary>
        /// Texts, resource keys (Text), binding paths (Path), styles and layout values of the page.
        /// </summary>
        static class AppStrings
        {
            /// <summary>
            /// DefinitionLength parses this into GridLength.Star for every row and column, so
            /// siblings share the space equally.
            /// </summary>
            internal static string GridDefinitionLength() => "*";
            internal static string MenuButtonStyleKey() => "PrincipalPageButton";
            internal static string SectionTitleStyleKey() => "PrincipalHeader";
            /// <summary>
            /// Parsed by ButtonContentTypeConverter: the image sits above the text with 5 units of
            /// spacing.
            /// </summary>
            internal static string MenuButtonContentLayout() => "Top, 5";
            internal static string MenuButtonHeightPath() => nameof(Principal.ButtonHeight);
            /// <summary>
            /// The event name EventToCommandBehavior listens for on each SfDataGrid.
            /// </summary>
            internal static string SelectionEventName() => nameof(SfDataGrid.GridTapped);
            internal static string TitlePath() => nameof(Principal.Title);
            internal static string MenuFooterTextPath() => nameof(Principal.AppVersion);
            internal static string DefaultMenuIcon() => "menu.png";
            /// <summary>
            /// Menu texts like this one are passed through Translate as keys and also serve as the
            /// command parameter.
            /// </summary>
            internal static string MenuItem1Text() => "clientes";
            internal static string MenuItem1CommandPath() => nameof(Principal.ClientesCommand);
            internal static string MenuItem2Text() => "Produtos";
            internal static string MenuItem2CommandPath() => nameof(Principal.ProdutosCommand);
            internal static string MenuItem3Text() => "pedidos";
            internal static string MenuItem3CommandPath() => nameof(Principal.PedidosCommand);
            internal static string MenuItem4Text() => "relatorios";
            internal static string MenuItem4Parameter() => "relatorios";
            internal static string MenuItem4CommandPath() => nameof(Principal.RelatoriosCommand);
            internal static string MenuItem4Icon() => "menu_relatorios.png";
            internal static string MenuItem5Text() => "Sincronizar";
            internal static string MenuItem5CommandPath() => nameof(Principal.SincronizacaoCommand);
            internal static string MenuItem5Icon() => "menu_sincronizar.png";
            internal static string MenuItem6TextPath() => nameof(Principal.OrcamentosLabel);
            internal static string MenuItem6Parameter() => "Orcamentos";
            internal static string MenuItem6CommandPath() => nameof(Principal.OrcamentosCommand);
            internal static string MenuItem6Icon() => "menu_orcamentos.png";
            internal static string MenuItem6VisiblePath() => nameof(Principal.IsOrcamentosVisible);
            internal static string MenuItem7Text() => "OrcamentosB2B";
            internal static string MenuItem7CommandPath() => nameof(Principal.OrcamentosB2BCommand);
            internal static string MenuItem7Icon() => "menu_orcamentos.png";
            internal static string MenuItem7VisiblePath() => nameof(Principal.IsOrcamentosB2BVisible);
            internal static string MenuItem8Text() => "rotas";
            internal static string MenuItem8CommandPath() => nameof(Principal.RotasCommand);
            internal static string MenuItem8Icon() => "menu_rotas.png";
            internal static string MenuItem8VisiblePath() => nameof(Principal.IsRotasVisible);
            internal static string MenuItem9Text() => "Km";
            internal static string MenuItem9Parameter() => "Km";
            internal static string MenuItem9CommandPath() => nameof(Principal.KMCommand);
            internal static string MenuItem9Icon() => "menu_km.png";
            internal static string MenuItem9VisiblePath() => nameof(Principal.IsKmVisible);
            internal static string MenuItem10Text() => "mensagens";
            internal static string MenuItem10CommandPath() => nameof(Principal.MensagensCommand);
            internal static string MenuItem10Icon() => "menu_mensagens.png";
            internal static string MenuItem10VisiblePath() => nameof(Principal.IsMensagensVisible);
            internal static string MenuItem11Text() => "noticias";
            internal static string MenuItem11CommandPath() => nameof(Principal.NoticiasCommand);
            internal static string MenuItem11Icon() => "menu_noticias.png";
            internal static string MenuItem11VisiblePath() => nameof(Principal.IsNoticiasVisible);
            internal static string MenuItem12Text() => "Tutoriais";
            internal static string MenuItem12CommandPath() => nameof(Principal.TutorialCommand);
            internal static string MenuItem12Icon() => "menu_tutoriais.png";
            internal static string MenuItem12VisiblePath() => nameof(Principal.IsTutorialVisible);
            internal static string MenuItem13Text() => "Sistema";
            internal static string MenuItem13CommandPath() => nameof(Principal.SistemaCommand);
            internal static string MenuItem13Icon() => "menu_configuracoes.png";
            internal static string MenuItem14Text() => "Teste";
            internal static string MenuItem14CommandPath() => nameof(Principal.TesteCommand);
            internal static string MenuItem14VisiblePath() => nameof(Principal.IsTesteVisible);
            internal static string BannersPath() => nameof(Principal.Banners);
            /// <summary>
            /// The data trigger reads the Count of the Banners collection; when it equals the value
            /// below, the setter applies IsVisible parsed from "False".
            /// </summary>
            internal static string BannersTriggerPath() => "Banners.Count";
            internal static string BannersTriggerValue() => "0";
            internal static string BannersTriggerVisibility() => "False";
            internal static string FirstSectionVisiblePath() => nameof(Principal.UsarQuadroDeAvisos);
            internal static string FirstSectionTitle() => "Avisos";
            internal static string FirstSectionItemsPath() => nameof(Principal.AlertasItemSource);
            internal static string FirstSectionCommandPath() => nameof(Principal.AlertaCommand);
            /// <summary>
            /// Used both as the comparison grid's name column and as the X path of both comparison
            /// series.
            /// </summary>
            internal static string ItemNameColumn() => "Category";
            internal static string MessagesSection() => nameof(Principal.Mensagens);
            internal static string MessagesCommandPath() => nameof(Principal.MensagensInboxCommand);
            internal static string DateColumn() => "Data";
            /// <summary>
            /// A .NET custom date format: day/month/four-digit year, e.g. 07/03/2024.
            /// </summary>
            internal static string DateFormat() => "dd/MM/yyyy";
            internal static string MessageColumn() => "Assunto";
            internal static string DailyOrdersTitle() => "Pedidos não transmitidos";
            internal static string DailyOrdersPath() => nameof(Principal.PedidosNTransmitidos);
            internal static string DailyOrdersCommandPath() => nameof(Principal.PedidosNTransmitidosCommand);
            internal static string OrderKeyHeader() => "Valor";
            /// <summary>
            /// The two order grids read the row properties Item1 and Item2 by name.
            /// </summary>
            internal static string OrderKeyColumn() => "Item1";
            /// <summary>
            /// Standard numeric format with two decimals: 1234.5 shows as 1,234.50 under a culture
            /// that uses comma grouping.
            /// </summary>
            internal static string OrderKeyFormat() => "N2";
            internal static string OrderDetailHeader() => "Cliente";
            internal static string OrderDetailColumn() => "Item2";
            /// <summary>
            /// Parsed by TextAlignmentConverter into TextAlignment.Start.
            /// </summary>
            internal static string OrderDetailAlignment() => "Start";
            internal static string ChartTitle() => "Faturamento mensal";
            /// <summary>
            /// Parsed to false, so the note label starts hidden even though its text is bound.
            /// </summary>
            internal static string ChartNoteVisibility() => "False";
            internal static string ChartNotePath() => nameof(Principal.ID_RELATORIO);
            internal static string ChartCategoryAxisTitle() => "Mês";
            internal static string ValueAxisTitle() => "Valor";
            internal static string ChartItemsPath() => nameof(Principal.FaturamentoMensal);
            internal static string ComparisonTitle() => "MetaNumClientes";
            internal static string ComparisonTitleVisiblePath() => nameof(Principal.MetaNumeroDeClientesHeaderIsVisible);
            internal static string ComparisonItemsPath() => nameof(Principal.ItemsSourceMetaNumeroDeClientes);
            internal static string ComparisonGridVisiblePath() => nameof(Principal.MetaNumeroDeClientesAlternativoIsVisible);
            internal static string ComparisonChartVisiblePath() => nameof(Principal.MetaNumeroDeClientesIsVisible);
            internal static string ComparisonNameHeader() => "Meta";
            /// <summary>
            /// Serves as mapping name, header, series label and Y binding path, so the row property
            /// name must match this text.
            /// </summary>
            internal static string ComparisonFirstValue() => "FirstValue";
            internal static string ComparisonSecondValue() => "SecondValue";
            internal static string ComparisonAxisTitle() => "Meta";
            internal static string SpecialOrdersTitle() => "Orçamentos para aprovar";
            internal static string SpecialOrdersPath() => nameof(Principal.PedidosDiferenciados);
            internal static string SpecialOrdersCommandPath() => nameof(Principal.PedidosDiferenciadosCommand);
        }

        /// <summary>
        /// Builds one banner row each time the list asks its template for content.
        /// </summary>
        sealed class BannerTemplateLoader
        {
            internal object[] parentValues;
            internal PrincipalPageT root;
            /// <summary>
            /// Each call builds a new template and creates its content, so no views are shared
            /// between rows.
            /// </summary>
            internal object LoadDataTemplate() => CreateBannerItemTemplate().CreateContent();
        }
    }
}
