/*
 * Checks the SQLite layer's change tracking and sync helpers on a temporary database. It covers
 * how Insert, Update and Delete set or honour the __ATTRIB__ row state, how GenId combines its
 * counter with the largest stored key, how a server table arrives through importaTabela, what
 * GetModifiedObjects lists for upload, and that settings survive a reload. The Database collection
 * keeps the classes that share the global Database state from running side by side. Later steps
 * inside a test often expect values produced by earlier ones, so the order of calls in each test
 * matters.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using commerce.DB;
using commerce.Util;
using Nextdata.Extensions;
using Newtonsoft.Json;
using SQLite;
using Xunit;

namespace commerce.Tests
{
    /// <summary>
    /// One database file for the class: a table per entity class of src/DB (the part of
    /// Database.Startup that needs no hidden string), then Init and Startup(SkipTest).
    /// </summary>
    public class DatabaseFixture : IDisposable
    {
        /// <summary>
        /// A new file name per fixture keeps test classes and reruns from sharing rows; Dispose
        /// deletes the file.
        /// </summary>
        public readonly string Path = System.IO.Path.Combine(System.IO.Path.GetTempPath(), "commerce-" + Guid.NewGuid() + ".db");

        public DatabaseFixture()
        {
            // The tables are created on a plain connection that is closed before Database.Init
            // opens the file.
            using (var c = new SQLiteConnection(Path))
            {
                // Every exported concrete class in commerce.DB gets a table, whether or not a test
                // uses it.
                foreach (var t in typeof(Database).Assembly.ExportedTypes.Where(t => t.Namespace == "commerce.DB" && t.IsClass && !t.IsAbstract))
                    c.CreateTable(t);
            }
            Database.Init(Path);
            // Startup is async; Wait blocks the constructor so that no test starts before it
            // completes.
            Database.Startup(true).Wait();
        }

        public void Dispose() => File.Delete(Path);
    }

    [Collection("Database")]
    public class DatabaseTests : IClassFixture<DatabaseFixture>
    {
        /// <summary>
        /// Reads rows back through Database's connection to check what was actually stored.
        /// </summary>
        static SQLiteConnection Raw => Database.GetConnection();

        [Fact]
        public void Delete_marks_a_stored_row_removed_and_purges_a_new_one()
        {
            var conn = Database.GetConnection();
            // The kept row is marked Normal, while fresh keeps the default state that the Update
            // test shows to be New.
            var kept = new ACOMP { ACOMP_ID = 900.ToGuid(), OBS = "kept", __ATTRIB__ = SQLiteObject.enuAttrib.Normal };
            var fresh = new ACOMP { ACOMP_ID = 901.ToGuid(), OBS = "new" };
            conn.Insert(kept);
            conn.Insert(fresh);

            // Deleting the Normal row keeps it, marked Removed; the New row is purged, which
            // leaves a single row.
            conn.Delete(kept);
            conn.Delete(fresh);

            var rows = Raw.Table<ACOMP>().Where(a => a.ACOMP_ID == kept.ACOMP_ID || a.ACOMP_ID == fresh.ACOMP_ID).ToList();
            Assert.Equal(SQLiteObject.enuAttrib.Removed, Assert.Single(rows).__ATTRIB__);
        }

        [Fact]
        public void Update_marks_a_stored_row_modified_and_leaves_a_new_one_new()
        {
            var conn = Database.GetConnection();
            var stored = new BANNER { BANNER_ID = 910.ToGuid(), __ATTRIB__ = SQLiteObject.enuAttrib.Normal };
            var fresh = new BANNER { BANNER_ID = 911.ToGuid() };
            conn.Insert(stored);
            conn.Insert(fresh);

            conn.Update(stored);
            conn.Update(fresh);

            Assert.Equal(SQLiteObject.enuAttrib.Modified, Raw.Get<BANNER>(stored.BANNER_ID).__ATTRIB__);
            Assert.Equal(SQLiteObject.enuAttrib.New, Raw.Get<BANNER>(fresh.BANNER_ID).__ATTRIB__);
        }

        [Fact]
        public void GenId_follows_both_the_counter_and_the_largest_stored_key()
        {
            var conn = Database.GetConnection();
            // The counter for PRODUTO_RELACIONADO starts empty in this file, so the first two ids
            // are 1 and 2.
            Assert.Equal(1.ToGuid(), Database.GenId(nameof(PRODUTO_RELACIONADO)));
            Assert.Equal(2.ToGuid(), Database.GenId(nameof(PRODUTO_RELACIONADO)));

            // A stored key 9 above the counter makes the next id 10, and GeneratePrimaryKey then
            // takes 11.
            conn.Insert(new PRODUTO_RELACIONADO { PRODUTO_RELACIONADO_ID = 9.ToGuid() });
            Assert.Equal(10.ToGuid(), Database.GenId(nameof(PRODUTO_RELACIONADO)));

            var row = new PRODUTO_RELACIONADO();
            row.GeneratePrimaryKey();
            Assert.Equal(11.ToGuid(), row.PRODUTO_RELACIONADO_ID);

            // Key 12, stored after 11 was handed out, gives 13: the next id is one past the larger
            // of the last id given and the largest stored key.
            conn.Insert(new PRODUTO_RELACIONADO { PRODUTO_RELACIONADO_ID = 12.ToGuid() });
            Assert.Equal(13.ToGuid(), Database.GenId(nameof(PRODUTO_RELACIONADO)));

            // While a table import holds the connection's lock and its transaction, an id asked
            // for on another thread waits, so its commit does not end the import midway.
            var importado = new CATCLIENTE { CATCLI_ID = Guid.NewGuid(), DESCRICAO = "Lote" };
            System.Threading.Tasks.Task<Guid> id;
            // conn.Lock holds the connection's lock for the using block, and the import is
            // imitated by a transaction with one insert.
            using (conn.Lock())
            {
                conn.BeginTransaction();
                conn.Insert(importado);
                id = System.Threading.Tasks.Task.Run(() => Database.GenId(nameof(PRODUTO_RELACIONADO)));
                // GenId on another thread must still be blocked after 500 ms, since it waits for
                // the same lock.
                Assert.False(id.Wait(500));
                conn.Rollback();
            }
            // Once the lock is released the waiting call finishes with 14, and the rolled-back
            // insert left no CATCLIENTE row.
            Assert.Equal(14.ToGuid(), id.Result);
            Assert.Null(Raw.Find<CATCLIENTE>(importado.CATCLI_ID));
        }

        [Fact]
        public void A_table_from_the_server_is_imported_as_unchanged_rows()
        {
            var id = Guid.NewGuid();
            // The first array is the header row, and the third row's key is not a Guid.
            var json = "[[\"CATCLI_ID\",\"DESCRICAO\"],[\"" + id + "\",\"Varejo\"],[\"not a guid\",\"Atacado\"]]";
            using (var reader = new JsonTextReader(new StringReader(json)))
            {
                // Read moves the reader onto the start of the outer array before importaTabela
                // takes over.
                reader.Read();
                Database.importaTabela(nameof(CATCLIENTE), reader);
            }

            var row = Raw.Get<CATCLIENTE>(id);
            Assert.Equal("Varejo", row.DESCRICAO);
            Assert.Equal(SQLiteObject.enuAttrib.Normal, row.__ATTRIB__);
            // The row with the unreadable key is stored under Guid.Empty instead of being dropped.
            Assert.Equal("Atacado", Raw.Get<CATCLIENTE>(Guid.Empty).DESCRICAO);

            // While another writer holds the file the final write fails: the table is rolled back
            // and the failure reaches the sync, which then keeps its package.
            var refused = Guid.NewGuid();
            using (var other = new SQLiteConnection(Raw.DatabasePath))
            {
                // BEGIN IMMEDIATE on a second connection takes the file's write lock until the
                // ROLLBACK below.
                other.Execute("BEGIN IMMEDIATE");
                using (var reader = new JsonTextReader(new StringReader("[[\"CATCLI_ID\",\"DESCRICAO\"],[\"" + refused + "\",\"Varejo\"]]")))
                {
                    reader.Read();
                    Assert.Throws<SQLiteException>(() => Database.importaTabela(nameof(CATCLIENTE), reader));
                }
                other.Execute("ROLLBACK");
            }
            // The failed import leaves no open transaction on the shared connection and no row for
            // the refused key.
            Assert.False(Raw.IsInTransaction);
            Assert.Null(Raw.Find<CATCLIENTE>(refused));
        }

        [Fact]
        public void Only_rows_changed_on_the_device_are_listed_for_upload()
        {
            var conn = Database.GetConnection();
            conn.Insert(new CONFIGURACAO { CONFIGURACAO_ID = 920.ToGuid(), id_vendedor = 7 });
            // Row 920 keeps the default state and 921 is Normal, so only 920 should be uploaded.
            conn.Insert(new CONFIGURACAO { CONFIGURACAO_ID = 921.ToGuid(), id_vendedor = 8, __ATTRIB__ = SQLiteObject.enuAttrib.Normal });

            var upload = Database.GetModifiedObjects();

            var rows = (List<object>)upload[nameof(CONFIGURACAO)];
            // The table's list holds a header row and then one value row, which shows 921 was
            // skipped.
            Assert.Equal(2, rows.Count);
            var headers = (List<string>)rows[0];
            var values = (List<object>)rows[1];
            // Headers read name:type, and id_vendedor is a long, so the value is 7L, not 7.
            Assert.Equal(7L, values[headers.IndexOf("id_vendedor:System.Int64")]);
            // No CLIENTE row was changed in this database, so that table is absent rather than
            // listed empty.
            Assert.DoesNotContain(nameof(CLIENTE), upload.Keys);
        }

        [Fact]
        public void Settings_are_read_back_after_a_reload()
        {
            AppConfig.Instance.setParam("NUMERO_MAQUINA", "12");
            // A new AppConfig reads the value back, so setParam stored it rather than only holding
            // it in the instance.
            Assert.Equal("12", new AppConfig().getString("NUMERO_MAQUINA"));

            UserConfig.Instance.setParam("EXIBIR_IMAGENS_PRODUTOS", false);
            UserConfig.Instance.setParam("FILTRO", "1010");
            UserConfig.Instance.Reload();
            // The stored false wins over the default true passed here.
            Assert.False(UserConfig.Instance.getBoolean("EXIBIR_IMAGENS_PRODUTOS", true));
            // VALIDAR_ESTOQUE_PEDIDO is not set by this test and is expected to read true.
            Assert.True(UserConfig.Instance.getBoolean("VALIDAR_ESTOQUE_PEDIDO"));
            // The string 1010 reads as one flag per character, 1 true and 0 false; index 9, past
            // the four characters, is false.
            var flags = UserConfig.Instance.getBooleanArray("FILTRO");
            Assert.True(flags[0]);
            Assert.False(flags[1]);
            Assert.False(flags[9]);
        }
    }
}
