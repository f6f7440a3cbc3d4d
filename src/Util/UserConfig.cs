using System;
using System.Collections.Generic;
using System.Globalization;
using commerce.DB;
using commerce.Infrastructure;
using commerce.Infrastructure.SQLite;

namespace commerce.Util
{
    public class UserConfig
    {
        private static object conch = new object();
        private static UserConfig _instance;
        private Dictionary<string, string> options = new Dictionary<string, string>();
        private UserConfig()
        {
            // Reads the database from inside the singleton's lock, so the first Instance access
            // needs the main database to be open.
            Reload();
        }

        public static UserConfig Instance
        {
            get
            {
                lock (conch)
                {
                    if (_instance == null)
                    {
                        _instance = new UserConfig();
                    }
                }
                return _instance;
            }
        }

        // Setting names read by the order screens; each is stored under its own name.
        public const string emailStatusEnviarPedido = nameof(emailStatusEnviarPedido);
        public const string tenant = nameof(tenant);
        public const string user = nameof(user);

        /// <summary>
        /// Faz a recarga das configs.
        /// </summary>
        public void Reload()
        {
            options.Clear();
            SQLiteConnectionWithLock conn = Database.GetConnection(false);
            IList<USERCONFIG> allopt;
            using (conn.Lock())
            {
                allopt = conn.Table<USERCONFIG>().ToList();
            }
            foreach (var item in allopt)
            {
                // Duplicate keys keep the first row read.
                if (!options.ContainsKey(item.DESCRICAO))
                {
                    options.Add(item.DESCRICAO, item.VALOR);
                }
            }
            // A table with no rows is replaced with the defaults, which calls Reload again. This
            // ends because FactoryDefaults writes rows first.
            if (options.Count == 0)
            {
                FactoryDefaults();
            }
        }

        /// <summary>
        /// Verifica se a opção existe
        /// </summary>
        /// <param name="opt"></param>
        /// <returns></returns>
        public bool ExistConfig(string opt)
        {
            return options.ContainsKey(opt);
        }
        /// <summary>
        /// Retona uma string para o parametro requisitado
        /// </summary>
        /// <param name="opt"></param>
        public string getString(string opt)
        {
            if (!options.ContainsKey(opt))
            {
                return Label_Util.LBL_EMPTY;
            }
            return options[opt];
        }
        internal Guid getGuid(string c)
        {
            Guid ret = Guid.Empty;
            if (options.ContainsKey(c))
            {
                // An unparsable value yields Guid.Empty, because TryParse sets its out value on
                // failure.
                Guid.TryParse(options[c], out ret);
            }
            return ret;
        }

        /// <summary>
        /// Retona um long para o parametro requisitado
        /// </summary>
        /// <param name="opt"></param>
        public long getLong(string opt)
        {
            long ret = 0;
            if (options.ContainsKey(opt))
            {
                long.TryParse(options[opt], out ret);
            }
            return ret;
        }

        /// <summary>
        /// Retona um inteiro para o parametro requisitado
        /// </summary>
        /// <param name="opt"></param>
        public int getInt(string opt, int defaultValue = 0)
        {
            int ret = defaultValue;
            if (options.ContainsKey(opt))
            {
                // When parsing fails, TryParse sets ret to 0, so defaultValue is used only when
                // the key is absent, not when the value is malformed.
                int.TryParse(options[opt], out ret);
            }
            return ret;
        }

        /// <summary>
        /// Retona um decimal para o parametro requisitado
        /// </summary>
        /// <param name="opt"></param>
        public decimal getDecimal(string opt)
        {
            decimal ret = 0;
            if (options.ContainsKey(opt))
            {
                // Invariant culture, so values are read with '.' as the decimal point whatever the
                // device locale.
                decimal.TryParse(options[opt], NumberStyles.Number, CultureInfo.InvariantCulture, out ret);
            }
            return ret;
        }

        /// <summary>
        /// Retona um double para o parametro requisitado
        /// </summary>
        /// <param name="opt"></param>
        public double getDouble(string opt)
        {
            double ret = 0;
            if (options.ContainsKey(opt))
            {
                double.TryParse(options[opt], NumberStyles.Number, CultureInfo.InvariantCulture, out ret);
            }
            return ret;
        }

        /// <summary>
        /// Retona a opção como Booleano
        /// </summary>
        /// <param name="opt"></param>
        public bool getBoolean(string opt, bool defaultValue = false)
        {
            if (!options.ContainsKey(opt))
            {
                return defaultValue;
            }
            else
            {
                // Exact, case-sensitive match with LBL_TRUE; any other stored text reads as false.
                return options[opt] == Label_Util.LBL_TRUE;
            }

        }

        /// <summary>
        /// Converte uma string em 01010101 em um array de boolean.
        /// </summary>
        /// <param name="opt"></param>
        /// <returns></returns>
        public ConfigBooleanArray getBooleanArray(string opt)
        {
            return new ConfigBooleanArray(getString(opt));
        }

        /// <summary>
        /// Salva novo parametro
        /// </summary>
        /// <param name="opt"></param>
        public void setParam(string opt, bool value)
        {
            setParam(opt, (value ? Label_Util.LBL_TRUE : Label_Util.LBL_FALSE));
        }

        /// <summary>
        /// Salva novo parametro
        /// </summary>
        /// <param name="opt"></param>
        public void setParam(string opt, string value)
        {
            SQLiteConnectionWithLock conn = Database.GetConnection(false);
            using (conn.Lock())
            {
                // The lookup, the database write and the in-memory update all happen under one
                // connection lock, so the cache and the table stay in step.
                var res = conn.Find<USERCONFIG>(x => x.DESCRICAO == opt);
                if (res != null)
                {
                    // Skips the database write when the value has not changed.
                    if (res.VALOR != value)
                    {
                        res.VALOR = value;
                        conn.InternalInsertOrReplace(res);
                    }
                }
                else
                {
                    res = new USERCONFIG() { DESCRICAO = opt, VALOR = value };
                    conn.InternalInsertOrReplace(res);
                }
                if (options.ContainsKey(opt))
                {
                    options[opt] = value;
                }
                else
                {
                    options.Add(opt, value);
                }
            }
        }

        /// <summary>
        /// Formata
        /// </summary>
        public void FactoryDefaults()
        {
            var startoptions = new USERCONFIG[]{
                    new USERCONFIG(){DESCRICAO = Configurations.EXIBE_PRODUTOS_SEM_ESTOQUE,VALOR=Label_Util.LBL_FALSE},
                    new USERCONFIG(){DESCRICAO = Configurations.VALIDAR_ESTOQUE_PEDIDO,VALOR=Label_Util.LBL_TRUE},
                    new USERCONFIG(){DESCRICAO = Configurations.VALIDAR_ESTOQUE_PKT_CHEIO,VALOR=Label_Util.LBL_TRUE},
                    new USERCONFIG(){DESCRICAO = Configurations.EXIBIR_IMAGENS_PRODUTOS,VALOR=Label_Util.LBL_TRUE},
                    new USERCONFIG(){DESCRICAO = Configurations.PERMITE_LIBERAR_PKT_FECHADO,VALOR=Label_Util.LBL_TRUE},
                    new USERCONFIG(){DESCRICAO = Configurations.BLOQUEAR_ALTERACAO_PRECO,VALOR=Label_Util.LBL_TRUE}
                    };
            SQLiteConnectionWithLock conn = Database.GetConnection(false);
            using (conn.Lock())
            {
                // Wipes every user setting, not only the default keys, before the defaults are
                // inserted.
                conn.DeleteAll<USERCONFIG>();
                conn.InsertAll(startoptions);
            }
            // Rebuilds the in-memory map so it matches the rows just written.
            Reload();
        }

    }

    /// <summary>
    /// Resolve uma lista de valores booleanos que ficaram salvos em uma unica string. para cada caractere corresponderá a um item desta lista.
    /// </summary>
    public class UserConfigBooleanArray
    {
        private string values;
        public UserConfigBooleanArray(string values)
        {
            this.values = values;
        }
        public bool this[int index]
        {
            get
            {
                // Indexes beyond the string, and null or empty strings, read as false. A negative
                // index still throws.
                if (String.IsNullOrEmpty(values) || index >= values.Length) return false;
                // Only the character '1' is true; any other character is false.
                return values[index] == '1';
            }
        }
    }
}
