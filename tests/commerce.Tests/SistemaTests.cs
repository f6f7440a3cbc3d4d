/*
 * Checks the system features of the app against a database prepared by a shared fixture: the
 * challenge code that opens the system menu, reloading settings at startup, tabs and toolbar items
 * on a tabbed page, ranking in the search picker and the server version check. Some view models
 * are created without running their constructors, and only the members each test needs are set,
 * one of them through reflection. The version test runs a local HTTP listener that answers exactly
 * one request for each helper call.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Text.RegularExpressions;
using System.Windows.Input;
using commerce.Common;
using commerce.Controls.Behaviors;
using commerce.DB;
using commerce.Util;
using BuscaVM = commerce.ViewModels.Sistema.BuscaPage;
using Nextdata.Extensions;
using Xamarin.Forms;
using Xunit;

// Xamarin.Forms keeps one current application and one main loop, so tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace commerce.Tests
{
	public class SistemaTests : IClassFixture<DatabaseFixture>
	{
		/// <summary>
		/// Each test gets a new class instance, so the database is initialised from the fixture's
		/// path before every test.
		/// </summary>
		public SistemaTests(DatabaseFixture db) => Database.Init(db.Path);

		[Fact]
		public async void The_system_menu_opens_with_the_answer_to_its_challenge_and_not_with_another_code()
		{
			var chave = new Models.Sistema.ChaveDeAcesso(Liberacao.AcessoAoMenuSistema);
			// The challenge is the first run of digits in the description. The accepted answer is
			// 4321 minus it, so a challenge of 21 expects "4300", and "4301" must fail.
			var desafio = int.Parse(Regex.Match(chave.Description, @"\d+").Value);

			Assert.True(await chave.A((4321 - desafio).ToString()));
			Assert.False(await chave.A((4322 - desafio).ToString()));
		}

		[Fact]
		public async void Startup_loading_reads_the_settings_again()
		{
			// The value is read through the configuration instance, so a row inserted straight
			// into the table stays invisible until the startup load runs again.
			Assert.Equal("", AppConfig.Instance.getString("StartupLoad"));
			Database.GetConnection().Execute("INSERT INTO APPCONFIG (APPCONFIG_ID, DESCRICAO, VALOR) VALUES (?, ?, ?)", 940.ToGuid(), "StartupLoad", "lido");
			Assert.Equal("", AppConfig.Instance.getString("StartupLoad"));

			await Services.Load.Run();

			Assert.Equal("lido", AppConfig.Instance.getString("StartupLoad"));
		}

		[Fact]
		public void A_tabbed_page_shows_its_visible_tabs_and_the_toolbar_items_its_view_model_asks_for()
		{
			Forms.Init();
			// The constructor is skipped, so only the toolbar flags set below are in play.
			var vm = (ViewModels.Sistema.Alerta)RuntimeHelpers.GetUninitializedObject(typeof(ViewModels.Sistema.Alerta));
			var pagina = new Controls.BaseTabbedPage { BindingContext = vm };
			var aba = new ContentPage();
			var oculta = new ContentPage { IsVisible = false };
			pagina.Children.Add(aba);
			pagina.Children.Add(oculta);
			// Both collections are read through the base types, and the same references are
			// checked again after the changes.
			var abas = ((TabbedPage)pagina).Children;
			var barra = ((Page)pagina).ToolbarItems;

			Assert.Equal(new[] { aba }, abas);
			Assert.Empty(barra);

			oculta.IsVisible = true;
			vm.ShowToolbarOkCommand = true;
			vm.ShowToolbarCancelCommand = true;
			Assert.Equal(new[] { aba, oculta }, abas);
			Assert.Equal(2, barra.Count);
		}

		[Fact]
		public void The_search_picker_ranks_starts_before_details_and_finds_inside_from_three_letters()
		{
			var busca = (BuscaVM)RuntimeHelpers.GetUninitializedObject(typeof(BuscaVM));
			var itens = new List<BuscaVM.Item>
			{
				new BuscaVM.Item(false, 1, "Cabo", "x"),
				new BuscaVM.Item(false, 2, "Abacate", "y"),
				new BuscaVM.Item(false, 3, "Zeta", "Abrasivo"),
			};
			typeof(BuscaVM).GetField("_itemSearchSource", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(busca, itens);

			// With two letters, only item starts and details match, and start matches come first,
			// so "Cabo" is left out.
			busca.Search = "ab";
			Assert.Equal(new object[] { 2, 3 }, busca.ItemSource.Select(i => i.Value));

			// From three letters, text inside a name also matches.
			busca.Search = "abo";
			Assert.Equal(new object[] { 1 }, busca.ItemSource.Select(i => i.Value));

			busca.Search = "";
			// An empty search gives back the source list itself, not a copy.
			Assert.Same(itens, busca.ItemSource);
		}

		[Fact]
		public async void The_version_check_reads_the_servers_version_and_falls_back_to_the_apps()
		{
			var listener = new System.Net.HttpListener();
			// Binding to port 0 lets the system choose a free port, which is released so that the
			// HTTP listener can take it.
			var porta = new System.Net.Sockets.TcpListener(System.Net.IPAddress.Loopback, 0);
			porta.Start();
			var endereco = $"http://localhost:{((System.Net.IPEndPoint)porta.LocalEndpoint).Port}/";
			porta.Stop();
			listener.Prefixes.Add(endereco);
			listener.Start();
			UserConfig.Instance.setParam("VersionUrlAddress", endereco);
			UserConfig.Instance.setParam("GetVersionUrl", "versao");
			async System.Threading.Tasks.Task Responde(int status, string corpo)
			{
				var ctx = await listener.GetContextAsync();
				ctx.Response.StatusCode = status;
				var bytes = System.Text.Encoding.UTF8.GetBytes(corpo);
				ctx.Response.OutputStream.Write(bytes, 0, bytes.Length);
				ctx.Response.Close();
			}

			// The server task is started before the check, so the request has something to answer
			// it.
			var servidor = Responde(200, "2.3.1");
			Assert.Equal(new Version(2, 3, 1), await Extentions.VersionChecker.Check());
			await servidor;
			servidor = Responde(500, "");
			// A failed response makes the check fall back to the app assembly's version.
			Assert.Equal(typeof(App).Assembly.GetName().Version, await Extentions.VersionChecker.Check());
			await servidor;
			listener.Stop();
		}
	}
}
