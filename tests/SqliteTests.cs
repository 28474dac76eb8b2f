/*
 * Checks the SQLite wrapper singleton end to end against a small database file built in the test's
 * temp folder. It covers direct SQL queries, the per-table cache and its lookups, and teardown
 * through Destroy or application quit. It also runs the demo component once and checks the text it
 * shows.
 */
using System;
using System.IO;
using Mono.Data.Sqlite;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class SqliteTests : EngineTest
{
    /// <summary>
    /// Writes an item table with three rows (ids 1 to 3, kinds a, b, a) to game.db in Temp and
    /// returns the path. The connection is closed before returning, so the wrapper opens the file
    /// alone.
    /// </summary>
    string MakeDb()
    {
        var path = Path.Combine(Temp, "game.db");
        var c = new SqliteConnection("Data Source=" + path);
        c.Open();
        var cmd = c.CreateCommand();
        cmd.CommandText = "create table item(id int, kind text, name text); insert into item values(1,'a','sword'),(2,'b','shield'),(3,'a','bow');";
        cmd.ExecuteNonQuery();
        cmd.Dispose();
        c.Close();
        return path;
    }

    [Fact]
    public void QueriesAndCachedTables()
    {
        var db = WMSqlite.inst;
        // Opening a path with no file must raise an Exception of that exact type, not a subclass.
        Assert.Throws<Exception>(() => db.Init(Path.Combine(Temp, "none.db")));
        db.Init(MakeDb());
        Assert.Equal(3, db.SqlQuery("select * from item").Count);
        // SqlQueryOne returns one row keyed by column name, so the name column of id 2 is read
        // directly.
        Assert.Equal("shield", db.SqlQueryOne("select name from item where id = 2")["name"]);
        Assert.Null(db.SqlQueryOne("select * from item where id = 9"));
        Assert.ThrowsAny<Exception>(() => db.SqlQuery("select * from nothing"));
        // The table is loaded into the cache here, before any CacheQuery call reads from it.
        db.PreCacheTable("item");
        Assert.Equal(3, db.CacheQuery("item").Count);
        // Rows 1 and 3 have kind a, so the single-value filter keeps 2 of the 3 rows.
        Assert.Equal(2, db.CacheQuery("item", "kind", "a").Count);
        // An array of values matches any of them, so ids 1 and 2 give two rows.
        Assert.Equal(2, db.CacheQuery("item", "id", new[] { "1", "2" }).Count);
        // The column and value arrays pair up by index and must all match. Only row 3 has kind a
        // and id 3, so its name is bow.
        Assert.Equal("bow", db.CacheQueryOne("item", new[] { "kind", "id" }, new[] { "a", "3" })["name"]);
        Assert.Null(db.CacheQueryOne("item", "kind", "z"));
        Assert.Equal("ASSERT ERROR: not find column:colour, tableName:item", Assert.Throws<Exception>(() => db.CacheQuery("item", "colour", "red")).Message);
        // One column with no values throws, as the two arrays differ in length.
        Assert.Throws<Exception>(() => db.CacheQuery("item", new[] { "kind" }, new string[0]));
        db.Destroy();
        // After Destroy the connection is gone, so even a trivial query fails with a
        // NullReferenceException.
        Assert.Throws<NullReferenceException>(() => db.SqlQuery("select 1"));
    }

    [Fact]
    public void QuittingReleasesTheDatabase()
    {
        var path = MakeDb();
        WMSqlite.inst.Init(path);
        WMSqlite.inst.SqlQuery("select * from item");
        Application.Quit();
        // Quitting the application releases the connection, and the wrapper logs this message when
        // it is done.
        Assert.True(Logged("释放Sqlite完成"));
        Assert.Throws<NullReferenceException>(() => WMSqlite.inst.SqlQuery("select 1"));
        // A second connection can still insert a row, which shows the file is no longer held open
        // by the wrapper.
        var other = new SqliteConnection("Data Source=" + path);
        other.Open();
        var cmd = other.CreateCommand();
        cmd.CommandText = "insert into item values(4,'c','axe')";
        Assert.Equal(1, cmd.ExecuteNonQuery());
        other.Close();
    }

    [Fact]
    public void DemoShowsBothQueries()
    {
        var go = new GameObject("demo");
        var demo = go.AddComponent<SqliteDemo>();
        demo.resultText = go.AddComponent<Text>();
        Frames(1);
        // The demo writes two JSON arrays separated by a newline: one query selecting only column
        // a and one selecting columns a and b.
        Assert.Equal("[{\"a\":\"123\"},{\"a\":\"456\"}]\n[{\"a\":\"123\",\"b\":\"abc\"},{\"a\":\"456\",\"b\":\"def\"}]", demo.resultText.text);
        UnityEngine.Object.Destroy(go);
    }
}
