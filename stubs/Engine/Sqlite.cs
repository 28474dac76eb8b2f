// Stand-in for Mono.Data.Sqlite (Unity's SQLite provider): the members the project calls, handing
// every statement on to the NuGet package Microsoft.Data.Sqlite.
using System;
using Ms = Microsoft.Data.Sqlite;

namespace Mono.Data.Sqlite
{
    /// <summary>
    /// Unlike Mono's SqliteConnection, which derives from DbConnection, this class implements only
    /// IDisposable, so it cannot be passed where a DbConnection or IDbConnection is expected.
    /// </summary>
    public class SqliteConnection : IDisposable
    {
        internal readonly Ms.SqliteConnection inner;
        // Mono's provider keeps no pool: closing a connection really closes the database.
        public SqliteConnection(string connectionString)
        {
            inner = new Ms.SqliteConnection(new Ms.SqliteConnectionStringBuilder(connectionString) { Pooling = false }.ToString());
        }
        public void Open() { inner.Open(); }
        public void Close() { inner.Close(); }
        public void Dispose() { inner.Dispose(); }
        public SqliteCommand CreateCommand() { return new SqliteCommand(inner.CreateCommand()); }
    }

    public class SqliteCommand : IDisposable
    {
        readonly Ms.SqliteCommand inner;
        internal SqliteCommand(Ms.SqliteCommand inner) { this.inner = inner; }
        public string CommandText { get { return inner.CommandText; } set { inner.CommandText = value; } }
        public int ExecuteNonQuery() { return inner.ExecuteNonQuery(); }
        public SqliteDataReader ExecuteReader() { return new SqliteDataReader(inner.ExecuteReader()); }
        public void Dispose() { inner.Dispose(); }
    }

    public class SqliteDataReader : IDisposable
    {
        readonly Ms.SqliteDataReader inner;
        internal SqliteDataReader(Ms.SqliteDataReader inner) { this.inner = inner; }
        public int VisibleFieldCount { get { return inner.VisibleFieldCount; } }
        public bool Read() { return inner.Read(); }
        public string GetName(int i) { return inner.GetName(i); }
        public object GetValue(int i) { return inner.GetValue(i); }
        public int GetValues(object[] values) { return inner.GetValues(values); }
        public void Close() { inner.Close(); }
        public void Dispose() { inner.Dispose(); }
    }
}
