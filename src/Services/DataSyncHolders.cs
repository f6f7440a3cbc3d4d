using commerce.Terminal;
using commerce.Util;

namespace commerce.Services
{
    /// <summary>
    /// Names the data sync uses: setting keys are stored under their own names, the sign-in's under
    /// Login's; the package folder and file are the ones SyncClient writes the download to.
    /// </summary>
    static class Constante
    {
        public const string CONFIG_ALERTA_SERVIDOR = nameof(CONFIG_ALERTA_SERVIDOR);
        public const string CONFIG_ID_SYNC = nameof(CONFIG_ID_SYNC);
        // The company, user and password Login stores (SyncClient signs in again with the same ones).
        public static string CONFIG_COMPANY_CNPJ => aka.bje.Ef();
        public static string CONFIG_COMPANY_USERNAME => aka.bje.ED();
        public static string CONFIG_COMPANY_PASSWORD => aka.bje.Ed();
        public const string CONFIG_LOG_PADRAO = "LogCommerce";
        public const string LOG_DATASYNC = "DataSync";
        public const string EVENTO_FALHA_RELATORIOS = "FalhaRelatorios";
        public const string ANALYTICS_CNPJ = "CNPJ";
        public const string ANALYTICS_TEMPO = "Tempo";
        public const string JSON_SYNC_TABLE = "table";
        public const string JSON_SYNC_DATA = "data";
        public static string ARQUIVOS_DIRETORIO_DADOS => aka.bje.pw();
        public static string ARQUIVO_BD_TEMP => aka.bje.Qo();
    }

    /// <summary>
    /// Step names and results the sync reports. A failure result starts with FALHA_OPERACAO once
    /// lower-cased, which marks the progress event as a cancelling one.
    /// </summary>
    static class Dicionario
    {
        public const string VAZIO = "";
        public const string FALHA_OPERACAO = "falha na operação";
        public const string FALHA_OPERACAO_SERVIDOR = "Falha na operação com o servidor";
        // The two ends the sync page waits for, under the names it compares them with.
        public static string CANCELANDO_OPERACAO => aka.bje.aCM();
        public const string SINCRONIZANDO = "Sincronizando";
        public static string SINCRONIZADO => aka.bje.pz();
        public const string DADOS_ENVIADOS = "Dados enviados";
        public const string DATA_SERVIDOR = "Data do servidor: {0}";
        public const string STATUS_ESTOQUE_OPERACAO = "Estoque: {0}";
        public const string STATUS_RELATORIOS_OPERACAO = "Relatórios: {0}";
        public const string ESTOQUE = "Estoque";
        public const string PRODUTOS = "Produtos";
        public const string BAIXANDO = "Baixando";
        public const string IMPORTANDO = "Importando";
        public const string CONFIRMANDO = "Confirmando";
        public const string RELATORIOS = "Relatórios";
        public const string PUSH_RECEIVED = "Recebendo";
        public const string PAGAMENTOS = "Pagamentos";
        public const string PERFIL = "Perfil";
        public const string PROCESSANDO_DADOS = "Processando dados";
        public const string PROCESSANDO_MOVIMENTACOES = "Processando movimentações";
    }

    /// <summary>
    /// Values of the sync flag and of the server alert counter: 1 while a sync runs, 0 otherwise.
    /// </summary>
    static class Static
    {
        public const string SYNC_ATIVO = "1";
        public const string H0RICO_ZERORICO = "0";
    }

    /// <summary>
    /// The settings read from the database, dropped and read again after an import or at startup.
    /// </summary>
    static class DataCache
    {
        internal static void Reload()
        {
            AppConfig.Instance.Reload();
            UserConfig.Instance.Reload();
            TerminalParams.Reload();
        }
    }

    static class Load
    {
        internal static System.Threading.Tasks.Task Run() => System.Threading.Tasks.Task.Run(DataCache.Reload);
    }
}
