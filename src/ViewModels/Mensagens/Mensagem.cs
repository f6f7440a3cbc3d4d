/*
 * Wraps a received or sent message row as a bindable view model, and lets the user compose,
 * address and save an outgoing message. The constructor chosen sets the mode: an INBOX row is
 * read-only and tracks read state, an OUTBOX row is read-only unless its SQLite attribute marks it
 * New, and the parameterless one starts a blank draft. Enviar_Clicked checks recipients, subject
 * and body, writes an OUTBOX row under a database lock, then awaits a().PopModalAsync().
 * AdicionarDestinatarios_Clicked fills TO and STO from a multi-select search, and MarcarComoLida
 * updates both the display state and the stored ATRIB flag.
 */
namespace commerce.ViewModels.Mensagens
{
	using Infrastructure;
	using Nextdata.Extensions;
	using SQLite;
	using System;
	using System.Collections;
	using System.Collections.Generic;
	using System.Linq;
	using System.Linq.Expressions;
	using Xamarin.Forms;

	public partial class Mensagem : Base
	{
		private MensagemTipo _Tipo;
		public MensagemTipo Tipo
		{
			get => _Tipo;
			set => _Tipo = value;
		}

		private Guid _Id;
		public Guid Id
		{
			get => _Id;
			private set => _Id = value;
		}

		private bool _SELECIONADA;
		public bool SELECIONADA
		{
			get => _SELECIONADA;
			set => SetProperty(ref _SELECIONADA, value);
		}

		private bool _Editar;
		public bool Editar
		{
			get => _Editar;
			set => _Editar = value;
		}

		private bool _Lida;
		public bool Lida
		{
			get => _Lida;
			set => SetProperty(ref _Lida, value);
		}

		private string _FROM;
		public string FROM
		{
			get => _FROM;
			set => SetProperty(ref _FROM, value);
		}

		private FontAttributes _FROM_FONTATTR;
		public FontAttributes FROM_FONTATTR
		{
			get => _FROM_FONTATTR;
			set => SetProperty(ref _FROM_FONTATTR, value);
		}

		private DateTime _DATA;
		public DateTime DATA
		{
			get => _DATA;
			set
			{
				SetProperty(ref _DATA, value);
				// DATA_FORMATADA is computed from DATA, so its change has to be raised here or
				// bound labels would keep the old text.
				OnPropertyChanged(nameof(DATA_FORMATADA));
			}
		}

		/// <summary>
		/// A message dated today shows only the short time, and any other date shows the short date
		/// and time.
		/// </summary>
		public string DATA_FORMATADA => DATA.ToString(DATA.Date == DateTime.Today ? DATETIMEFORMAT.TIMESHORT : DATETIMEFORMAT.DATETIMESHORT);

		private string _SUBJ;
		public string SUBJ
		{
			get => _SUBJ;
			set => SetProperty(ref _SUBJ, value);
		}

		private Color _SUBJ_FONTCOLOR;
		public Color SUBJ_FONTCOLOR
		{
			get => _SUBJ_FONTCOLOR;
			set => SetProperty(ref _SUBJ_FONTCOLOR, value);
		}

		private string _BODY;
		public string BODY
		{
			get => _BODY;
			set => SetProperty(ref _BODY, value);
		}

		private string _STO;
		public string STO
		{
			get => _STO;
			set => SetProperty(ref _STO, value);
		}

		private long[] _TO;
		public long[] TO
		{
			get => _TO;
			set => SetProperty(ref _TO, value);
		}

		public Mensagem(DB.INBOX msg)
		{
			Title = Resources.AppResources.mensagem;
			Tipo = MensagemTipo.Inbox;
			Id = msg.INBOX_ID;
			Editar = false;
			// A received message is unread while its ATRIB is 1; MarcarComoLida sets it to 0.
			Lida = msg.ATRIB != 1;
			FROM = msg.FROM;
			// Unread messages show the sender in bold and the subject in black, and read ones show
			// them in normal weight and gray.
			FROM_FONTATTR = Lida ? FontAttributes.None : FontAttributes.Bold;
			// Stored recipient names are separated by semicolons and are shown with
			// INFORMATIONSEPARATOR2, the separator AdicionarDestinatarios_Clicked also uses.
			STO = msg.STO.Replace(CHAR.SEMICOLON, INFORMATIONSEPARATOR2);
			DATA = msg.DATA;
			SUBJ = msg.SUBJ;
			SUBJ_FONTCOLOR = Lida ? Color.Gray : Color.Black;
			BODY = msg.BODY;
			CancelarCommand = new Command(Cancelar_Clicked);
		}

		public Mensagem(DB.OUTBOX msg)
		{
			Title = Resources.AppResources.mensagem;
			Tipo = MensagemTipo.Outbox;
			Id = msg.OUTBOX_ID;
			Editar = false;
			FROM = msg.FROM;
			FROM_FONTATTR = FontAttributes.None;
			STO = msg.STO.Replace(CHAR.SEMICOLON, INFORMATIONSEPARATOR2);
			DATA = msg.DATA;
			SUBJ = msg.SUBJ;
			SUBJ_FONTCOLOR = Color.Gray;
			BODY = msg.BODY;
			CancelarCommand = new Command(Cancelar_Clicked);

			// Only an unsent draft becomes editable. Otherwise EnviarCommand and
			// AdicionarDestinatarios stay null and the stored ids are not loaded into TO.
			if (msg.__ATTRIB__ == SQLiteObject.enuAttrib.New)
			{
				Title = Resources.AppResources.EditarMensagem;
				Editar = true;
				// Each semicolon-separated entry must parse as a long, so "12;7" gives [12, 7].
				TO = msg.TO.Split(';').ToList().Select(long.Parse).ToArray();
				EnviarCommand = new Command(Enviar_Clicked);
				AdicionarDestinatarios = new Command(AdicionarDestinatarios_Clicked);
			}
		}

		public Mensagem()
		{
			Title = Resources.AppResources.NovaMensagem;
			Tipo = MensagemTipo.Outbox;
			Editar = true;
			EnviarCommand = new Command(Enviar_Clicked);
			CancelarCommand = new Command(Cancelar_Clicked);
			// TO starts null, so sending is refused until recipients are chosen.
			AdicionarDestinatarios = new Command(AdicionarDestinatarios_Clicked);
		}

		private Command _EnviarCommand;
		public Command EnviarCommand
		{
			get => _EnviarCommand;
			set => _EnviarCommand = value;
		}
		private async void Enviar_Clicked()
		{
			// The checks run in the order recipients, subject, body. The first one that fails
			// shows an alert and returns without saving.
			if (TO == null || TO.Length == 0)
			{
				await B().DisplayAlert(Resources.AppResources.validacao, Resources.AppResources.DestinatariosNaoInformado, Resources.AppResources.ok);
				return;
			}
			if (string.IsNullOrWhiteSpace(SUBJ))
			{
				await B().DisplayAlert(Resources.AppResources.validacao, Resources.AppResources.AssuntoNaoInformado, Resources.AppResources.ok);
				return;
			}
			if (string.IsNullOrWhiteSpace(BODY))
			{
				await B().DisplayAlert(Resources.AppResources.validacao, Resources.AppResources.CorpoMensagemNaoInformado, Resources.AppResources.ok);
				return;
			}

			// The date and sender are stamped at send time and overwrite any earlier values.
			DATA = DateTime.Now;
			FROM = commerce.Util.UserLogin.USER_LOGIN;

			var db = commerce.Util.Database.GetConnection();
			using (db.Lock(LOCKED.OUTBOX_INSERT))
			{
				// Find and InsertOrReplace run under the same lock, so an existing row with this
				// Id is rewritten in place and otherwise a new row is created.
				var outbox = db.Find<DB.OUTBOX>(Id);
				if (outbox == null)
					outbox = new DB.OUTBOX();

				outbox.DATA = DATA;
				outbox.SUBJ = SUBJ;
				outbox.BODY = BODY;
				// Line breaks in the display names are flattened to spaces before storage.
				outbox.STO = STO.Replace(Environment.NewLine, CHAR.SPACE);
				// The ids are joined with semicolons, the form the OUTBOX constructor splits back.
				outbox.TO = string.Join(CHAR.SEMICOLON, TO);
				outbox.FROM = FROM;
				db.InsertOrReplace(outbox);
			}

			await a().PopModalAsync();
		}

		private Command _CancelarCommand;
		public Command CancelarCommand
		{
			get => _CancelarCommand;
			set => _CancelarCommand = value;
		}
		private async void Cancelar_Clicked()
		{
			await a().PopModalAsync();
		}

		private Command _AdicionarDestinatarios;
		public Command AdicionarDestinatarios
		{
			get => _AdicionarDestinatarios;
			set => _AdicionarDestinatarios = value;
		}
		private async void AdicionarDestinatarios_Clicked()
		{
			List<DB.MSGDEST> list;
			List<DB.MSGDEST> SELECIONADOS;
			var db = commerce.Util.Database.GetConnection();
			using (db.Lock(LOCKED.MSGDEST_SELECT))
			{
				list = db.Table<DB.MSGDEST>().OrderBy(c => c.NOME).ToList();
				// Destinations whose id is already in TO are preselected in the search.
				SELECIONADOS = list.Where(d => TO != null && TO.Contains(d.MSGDEST_ID.ToLong())).ToList();
			}

			var busca = new ViewModels.Sistema.BuscaPage(list, nameof(DB.MSGDEST.NOME), string.Empty, SELECIONADOS)
			{
				Title = Resources.AppResources.selecione,
				IsMultiSelect = true,
			};

			var obj = await busca.Result();
			var SELECIONADOS2 = obj as IList;
			// If the result is not a list, TO and STO are left as they were.
			if (SELECIONADOS2 != null)
			{
				// TO and STO are built from the same selection in the same order, so ids and names
				// line up.
				TO = SELECIONADOS2.Cast<DB.MSGDEST>().Select(d => d.MSGDEST_ID.ToLong()).ToArray();
				STO = string.Join(INFORMATIONSEPARATOR2, SELECIONADOS2.Cast<DB.MSGDEST>().Select(d => d.NOME));
			}
		}

		public void MarcarComoLida()
		{
			if (!Lida)
			{
				Lida = true;
				FROM_FONTATTR = FontAttributes.None;
			}

			// Only Inbox rows carry a stored read flag. The row is written only while ATRIB is
			// still 1, so repeated calls do no further updates.
			if (Tipo == MensagemTipo.Inbox)
			{
				var db = commerce.Util.Database.GetConnection();
				using (db.Lock(LOCKED.INBOX_SELECT))
				{
					var inbox = db.Find<DB.INBOX>(Id);
					if (inbox?.ATRIB == 1)
					{
						inbox.ATRIB = 0;
						db.Update(inbox);
					}
				}
			}
		}
	}
}
