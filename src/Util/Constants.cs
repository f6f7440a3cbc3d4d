/*
 * Gathers string constants shared across screens: theme names, setting and lock keys, folder
 * names, query-string names, binding paths and the order e-mail texts. Most keys come from nameof,
 * so the stored key equals the identifier. The login and theme keys are read from aka.bje calls
 * instead, and ORGANIZATION_ID and OPERADOR_ID return the same call. Nested classes group the
 * display-option keys, the keys of the selected client item, and an analytics event with its
 * property names.
 */
namespace commerce.Util
{
    /// <summary>
    /// Names shared by several screens. A setting or lock key is stored under its own name.
    /// </summary>
    public static partial class Constants
    {
        // Themes: compared after ToLower().Trim(), so they are lower case.
        public const string BLACK = "black";
        public const string LIGHT_BLUE = "light_blue";
        public const string GREEN = "green";
        public const string NORMAL = "normal";

        // Settings keys.
        public const string LOG_SERVICO = nameof(LOG_SERVICO);
        public const string LOG_SERVICO_BAIXA = nameof(LOG_SERVICO_BAIXA);
        public const string SER_SERVICO = nameof(SER_SERVICO);
        public const string SER_SERVICO_BAIXA = nameof(SER_SERVICO_BAIXA);
        public const string LOG_CONTINUAR_PEDIDO = nameof(LOG_CONTINUAR_PEDIDO);
        // The login and the theme: under the names Login stores them.
        public static string ORGANIZATION_ID => aka.bje.qe();
        /// <summary>
        /// Same call as ORGANIZATION_ID, so both names give the same key and read or write one
        /// stored value.
        /// </summary>
        public static string OPERADOR_ID => aka.bje.qe();
        public static string THEME => aka.bje.EG();
        public const string TIPO_VENDEDOR = nameof(TIPO_VENDEDOR);
        public const string ANEXOS = nameof(ANEXOS);
        public const string Diretorio_de_Dados = nameof(Diretorio_de_Dados);
        public const string ImagesDirKey = nameof(ImagesDirKey);
        public const string DATA_HORA_CONTROLE = nameof(DATA_HORA_CONTROLE);
        /// <summary>
        /// Unlike its neighbours, this key's stored text differs from the constant's name, so
        /// renaming the constant leaves the key unchanged.
        /// </summary>
        public const string SPF_ACEITANDO_TERMOS_TTS = "TextToSpeech";
        public const string BrowserReplaceBaseUrlToken = nameof(BrowserReplaceBaseUrlToken);
        public const string CONFIG_EMAIL_VENDA_HABILITA = nameof(CONFIG_EMAIL_VENDA_HABILITA);
        public const string CONFIG_EMAIL_PARA_ENVIO_HABILITA = nameof(CONFIG_EMAIL_PARA_ENVIO_HABILITA);
        public const string SETTING_VALOR_ALMOCO = nameof(SETTING_VALOR_ALMOCO);
        public const string SETTING_VALOR_JANTA = nameof(SETTING_VALOR_JANTA);
        public const string SETTING_VALOR_HOTEL = nameof(SETTING_VALOR_HOTEL);
        public const string SETTING_VALOR_PEDAGIO = nameof(SETTING_VALOR_PEDAGIO);
        public const string SETTING_KM_MAXIMO = nameof(SETTING_KM_MAXIMO);
        public const string SETTING_KM_MINIMO = nameof(SETTING_KM_MINIMO);
        public const string SETTING_KM_LIMITE = nameof(SETTING_KM_LIMITE);
        public const string SETTING_KM_MARGEM_LIMITE = nameof(SETTING_KM_MARGEM_LIMITE);
        public const string Config_IndexCamposGrid_Ped_Prod = nameof(Config_IndexCamposGrid_Ped_Prod);
        public const string Config_Imagens = nameof(Config_Imagens);
        public const string Config_DetalhesObsPedidoProduto = nameof(Config_DetalhesObsPedidoProduto);

        /// <summary>
        /// Value of TIPO_VENDEDOR for a seller.
        /// </summary>
        public const string VENDEDOR = nameof(VENDEDOR);

        // Folders under the documents folder.
        public const string ANEXO = nameof(ANEXO);
        public const string Data = nameof(Data);

        // Query-string names the tutorial browser gets.
        public const string BrowserUrlKey = "url";
        public const string BrowserAuthenticationTokenKey = "token";

        /// <summary>
        /// Between the app version and the installation id.
        /// </summary>
        public const string AppVersionSufixo = "-";

        // Property, binding and style names.
        public const string IMAGE = "Image";
        public const string ISVISIBLE = "IsVisible";
        public const string ISLEFT = "IsLeftItem";
        public const string DESCRICAO = nameof(DESCRICAO);
        /// <summary>
        /// Text of a (value, text) tuple.
        /// </summary>
        public const string TEXTO = "Item2";
        /// <summary>
        /// Text of a (year-month, week, text) tuple.
        /// </summary>
        public const string AN = "Item3";
        /// <summary>
        /// Built with nameof on PedidoProduto members, so renaming COROPERACAO or IMAGESOURCE
        /// updates these binding paths at compile time. A string path would instead fail silently.
        /// </summary>
        public const string Path_SelectBackCellColor = nameof(Models.Pedidos.PedidoProduto.COROPERACAO);
        public const string Path_SelectImagePath = nameof(Models.Pedidos.PedidoProduto.IMAGESOURCE);
        /// <summary>
        /// The button style drawn in the theme's primary colour.
        /// </summary>
        public const string BUTTONPRIMARY = "DefaultButton";
        /// <summary>
        /// The standard .NET currency format specifier. Without an explicit provider it uses the
        /// current culture's symbol and number of decimals.
        /// </summary>
        public const string FormatCurrentUnitPrice = "C";
        public const string Empty = "";

        // Order e-mail: texts, and the status tokens the server replies with.
        public const string S = "";
        public const string sStrSep = " ";
        public const string sStrVirg = ", ";
        public const string sStrParent = "(";
        public const string sStrInterrog = "?";
        public const string sStrNomeArquivo = "PedidoGeral.cs";
        /// <summary>
        /// Each value is the literal token expected in the web service reply. Changing its spelling
        /// or case would stop it matching that reply.
        /// </summary>
        public const string sStrUserOuSenhaErrado = "UserOuSenhaErrado";
        public const string sStrEmailEnviado = "EmailEnviado";
        public const string sStrPedidoNaoEncontrado = "PedidoNaoEncontrado";
        public const string sStrEmailNaoCadastradoCliente = "EmailNaoCadastradoCliente";
        /// <summary>
        /// The value must stay exactly as written, digit included, because it is the reply text and
        /// not a message for the user.
        /// </summary>
        public const string sReplyError2Enviar = "Error2Enviar";
        public const string sStrEmailErrado = "EmailErrado";
        public const string sStrVendNaoInformadoEmail = "VendNaoInformadoEmail";

        /// <summary>
        /// Keys of display options, each value being its member name.
        /// </summary>
        public static class Config
        {
            public const string MostrarPrecos = nameof(MostrarPrecos);
            public const string MostrarEstoque = nameof(MostrarEstoque);
            public const string MostrarCores = nameof(MostrarCores);
            public const string MostrarGrades = nameof(MostrarGrades);
            public const string MostrarPrecoSugerido = nameof(MostrarPrecoSugerido);
        }

        /// <summary>
        /// The selected client item's id and its coordinates are kept under three separate keys.
        /// </summary>
        public static class ConfigurationKeys
        {
            public const string ID_ITEM_CLIENTE_SELECIONADO = nameof(ID_ITEM_CLIENTE_SELECIONADO);
            public const string LATITUDE_ITEM_SELECIONADO = nameof(LATITUDE_ITEM_SELECIONADO);
            public const string LONGITUDE_ITEM_SELECIONADO = nameof(LONGITUDE_ITEM_SELECIONADO);
        }

        /// <summary>
        /// An event name followed by three property names, each value being its member name.
        /// </summary>
        public static class AppCenterAnalytics
        {
            public const string EVENT_ZONA_GPS = nameof(EVENT_ZONA_GPS);
            public const string Latitude = nameof(Latitude);
            public const string Longitude = nameof(Longitude);
            public const string Accuracy = nameof(Accuracy);
        }
    }
}
