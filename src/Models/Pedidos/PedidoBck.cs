using System;
using System.Collections.Generic;
using System.Linq;
using commerce.DB;
using commerce.Util;

namespace commerce.Models.Pedidos
{
    /// <summary>
    /// Backup of the open order in PEDIDO_BCK, PEDIDO_PRODUTO_BCK and PEDIDO_PARCELA_BCK, written as
    /// the order changes, so that an order left unfinished can be resumed (A.S.Retoma).
    /// </summary>
    internal static class PedidoBck
    {
        private static void Grava(Action<Infrastructure.SQLite.SQLiteConnectionWithLock> acao)
        {
            var conn = Database.GetConnection();
            using (conn.Lock())
                acao(conn);
        }

        private static List<T> Le<T>(string sql) where T : new()
        {
            var conn = Database.GetConnection();
            using (conn.Lock())
                return conn.Query<T>(sql);
        }

        internal static bool HasBackup() => Le<PEDIDO_BCK>("SELECT * FROM PEDIDO_BCK").Count > 0;

        internal static PEDIDO_BCK Cabecalho() => Le<PEDIDO_BCK>("SELECT * FROM PEDIDO_BCK").FirstOrDefault();

        internal static List<PEDIDO_PRODUTO_BCK> Itens() => Le<PEDIDO_PRODUTO_BCK>("SELECT * FROM PEDIDO_PRODUTO_BCK");

        internal static List<PEDIDO_PARCELA_BCK> Parcelas() => Le<PEDIDO_PARCELA_BCK>("SELECT * FROM PEDIDO_PARCELA_BCK ORDER BY DATA");

        /// <summary>
        /// Replaces the header: the backup holds one order at a time.
        /// </summary>
        internal static void GravaCabecalho(PEDIDO_BCK cabecalho) => Grava(c =>
        {
            c.Execute("DELETE FROM PEDIDO_BCK");
            c.Insert(cabecalho);
        });

        internal static void InsertItem(PEDIDO_PRODUTO_BCK item) => Grava(c => c.Insert(item));

        internal static void UpdateItem(PEDIDO_PRODUTO_BCK item) => Grava(c => c.Update(item));

        internal static void DeleteItem(Guid id) => Grava(c => c.Execute("DELETE FROM PEDIDO_PRODUTO_BCK WHERE PEDIDO_PRODUTO_ID = ?", id));

        internal static void ClearItens() => Grava(c => c.Execute("DELETE FROM PEDIDO_PRODUTO_BCK"));

        internal static void InsertParcela(PEDIDO_PARCELA_BCK parcela) => Grava(c => c.Insert(parcela));

        internal static void DeleteParcela(DateTime data) => Grava(c => c.Execute("DELETE FROM PEDIDO_PARCELA_BCK WHERE DATA = ?", data));

        internal static void ClearParcelas() => Grava(c => c.Execute("DELETE FROM PEDIDO_PARCELA_BCK"));

        /// <summary>
        /// Drops the whole backup, once the order is saved or abandoned.
        /// </summary>
        internal static void Limpa() => Grava(c =>
        {
            c.Execute("DELETE FROM PEDIDO_BCK");
            c.Execute("DELETE FROM PEDIDO_PRODUTO_BCK");
            c.Execute("DELETE FROM PEDIDO_PARCELA_BCK");
        });
    }
}
