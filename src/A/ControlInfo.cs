/*
 * Stores and reads named settings as rows of CONTROLINFO: DESCRICAO holds the key, and a separate
 * column holds each of four value types (string, integer, decimal and date-time). Every getter and
 * setter takes the class-wide monitor and then a connection Lock scope before touching the table.
 * Within this process, reads and writes made through this class therefore run one at a time.
 * Getters return a type default when no row has the key. Setters find the row or build a new one,
 * set a single column and write it back with insert-or-replace.
 */
using System;
using aka;
using commerce.DB;
using commerce.Util;

namespace A
{
    internal static class ControlInfo
    {
        /// <summary>
        /// Static and shared by every member, so a single monitor serializes all getters and
        /// setters of this class across threads.
        /// </summary>
        private static readonly object locker = new object();

        public static string GetString(string key)
        {
            lock (locker)
            {
                var conn = Database.GetConnection(false);
                using (conn.Lock(bje.Jd()))
                {
                    // A missing row and a null V_STRING both give an empty string, so callers
                    // cannot tell an absent key from one stored as empty.
                    return conn.Find<CONTROLINFO>(i => i.DESCRICAO == key)?.V_STRING ?? string.Empty;
                }
            }
        }

        public static long GetInt(string key)
        {
            lock (locker)
            {
                var conn = Database.GetConnection(false);
                using (conn.Lock(bje.JE()))
                {
                    // A missing key gives 0, the same result as a stored 0.
                    return conn.Find<CONTROLINFO>(i => i.DESCRICAO == key)?.V_INTEGER ?? 0;
                }
            }
        }

        public static decimal GetDecimal(string key)
        {
            lock (locker)
            {
                var conn = Database.GetConnection(false);
                using (conn.Lock(bje.Je()))
                {
                    // A missing key gives decimal.Zero, the same result as a stored zero.
                    return conn.Find<CONTROLINFO>(i => i.DESCRICAO == key)?.V_decimal ?? decimal.Zero;
                }
            }
        }

        public static DateTime GetDatetime(string key)
        {
            lock (locker)
            {
                var conn = Database.GetConnection(false);
                using (conn.Lock(bje.JF()))
                {
                    // DateTime.MinValue stands for a missing key or a null V_DATETIME.
                    return conn.Find<CONTROLINFO>(i => i.DESCRICAO == key)?.V_DATETIME ?? DateTime.MinValue;
                }
            }
        }

        public static void SetControlInfo(string key, string value)
        {
            lock (locker)
            {
                var conn = Database.GetConnection(false);
                using (conn.Lock(bje.Jf()))
                {
                    // Only the string column is assigned below, so an existing row keeps whatever
                    // integer, decimal or date it already held under the same key.
                    var obj = conn.Find<CONTROLINFO>(i => i.DESCRICAO == key);
                    if (obj == null)
                    {
                        obj = new CONTROLINFO
                        {
                            DESCRICAO = key
                        };
                    }

                    obj.V_STRING = value;
                    // One insert-or-replace call covers both the newly built row and the row that
                    // was found.
                    conn.InternalInsertOrReplace(obj);
                }
            }
        }

        public static void SetControlInfo(string key, decimal value)
        {
            lock (locker)
            {
                var conn = Database.GetConnection(false);
                using (conn.Lock(bje.Jf()))
                {
                    var obj = conn.Find<CONTROLINFO>(i => i.DESCRICAO == key);
                    if (obj == null)
                    {
                        obj = new CONTROLINFO
                        {
                            DESCRICAO = key
                        };
                    }

                    obj.V_decimal = value;
                    conn.InternalInsertOrReplace(obj);
                }
            }
        }

        public static void SetControlInfo(string key, DateTime value)
        {
            lock (locker)
            {
                var conn = Database.GetConnection(false);
                using (conn.Lock(bje.Jf()))
                {
                    var obj = conn.Find<CONTROLINFO>(i => i.DESCRICAO == key) ?? new CONTROLINFO {DESCRICAO = key};
                    // Unspecified values are stored untouched, Local values stay as they are, and
                    // UTC values are converted to the machine's local time; for example, 15:00 UTC
                    // on a machine at UTC-3 is stored as 12:00.
                    obj.V_DATETIME = value.Kind == DateTimeKind.Unspecified ? value : value.ToLocalTime();
                    conn.InternalInsertOrReplace(obj);
                }
            }
        }

        public static void SetControlInfo(string key, long value)
        {
            lock (locker)
            {
                var conn = Database.GetConnection(false);
                using (conn.Lock(bje.Jf()))
                {
                    var obj = conn.Find<CONTROLINFO>(i => i.DESCRICAO == key);
                    if (obj == null)
                    {
                        obj = new CONTROLINFO
                        {
                            DESCRICAO = key
                        };
                    }

                    // As with the other overloads, only V_INTEGER changes; the other columns of a
                    // found row are left as read.
                    obj.V_INTEGER = value;
                    conn.InternalInsertOrReplace(obj);
                }
            }
        }

        /// <summary>
        /// Names the four value kinds that the typed columns and the getter and setter overloads
        /// cover.
        /// </summary>
        public enum A
        {
            String,
            Decimal,
            Datetime,
            Integer
        }
    }
}
