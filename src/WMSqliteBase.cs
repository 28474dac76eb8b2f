using Mono.Data.Sqlite;
using System;
using System.Collections.Generic;
using UnityEngine;

public class WMSqliteBase
{
    public List<string> SlowRecords = new List<string>();

    protected SqliteConnection _connection;
    protected SqliteCommand _command;
    private SqliteDataReader _reader;
    

    /// <summary>
    /// Maps a table name to every row of that table as loaded by select *. Entries stay until Init
    /// clears the cache, so later changes to the database are not seen through CacheQuery.
    /// </summary>
    private Dictionary<string, List<IReadOnlyDictionary<string, string>>> _tableCache = new Dictionary<string, List<IReadOnlyDictionary<string, string>>>();

    private float _totalExpendMM = 0;
    private float _totalCount = 0;

    protected void Init(SqliteConnection connection)
    {
        // Clearing first keeps rows cached from a previous database from being served for the new
        // one.
        _tableCache.Clear();
        connection.Open();
        _connection = connection;
        _command = connection.CreateCommand();
        QueryWithoutResult("PRAGMA SYNCHRONOUS = OFF");
        QueryWithoutResult("PRAGMA JOURNAL_MODE = OFF");
        QueryWithoutResult("PRAGMA TEMP_STORE = MEMORY");
        QueryWithoutResult("PRAGMA LOCKING_MODE = EXCLUSIVE");
    }

    /// <summary>
    /// Wraps the name in double quotes and doubles any inner quote, so my"tab becomes "my""tab" and
    /// is read as one identifier; null passes through unchanged.
    /// </summary>
    private static string QuoteTableName(string tableName)
    {
        if (tableName == null)
            return tableName;
        return "\"" + tableName.Replace("\"", "\"\"") + "\"";
    }

    public virtual List<IReadOnlyDictionary<string, string>> SqlQuery(string sql)
    {
        _command.CommandText = sql;
        List<IReadOnlyDictionary<string, string>> list = new List<IReadOnlyDictionary<string, string>>();

        try
        {
            _reader = _command.ExecuteReader();

            // Column names are read once before the loop, since they are the same for every row.
            int colNum = _reader.VisibleFieldCount;

            var colName = new string[colNum];
            for (int i = 0; i < colNum; ++i)
            {
                colName[i] = _reader.GetName(i);
            }

            while (_reader.Read())
            {
                var values = new object[colNum];
                var dic = new Dictionary<string, string>();
                // GetValues fills all columns at once, and ToString then yields text such as 123
                // for an integer.
                _reader.GetValues(values);
                for (int i = 0; i < colNum; ++i)
                {
                    string k = colName[i];
                    string v = values[i].ToString();
                    dic[k] = v;
                }
                list.Add(dic);
            }
        }
        catch (System.Exception e)
        {
            // Closing here keeps a failed statement from leaving a reader open on the shared
            // command; the error is logged with the SQL text and rethrown.
            if (_reader != null)
            {
                _reader.Close();
            }
            Debug.LogError("执行失败：" + e.Message + ", sql语句：" + sql);
            throw e;
        }
        
        _reader.Close();

        return list;
    }

    public virtual IReadOnlyDictionary<string, string> SqlQueryOne(string sql)
    {
        var list = SqlQuery(sql);
        // Returns null rather than throwing when there are no rows, and keeps only the first row
        // when there are several.
        if (list.Count <= 0)
            return null;
        return list[0];
    }

    public virtual IReadOnlyDictionary<string, string> CacheQueryOne(string tableName, string whereColumn, string value)
    {
        var list = CacheQuery(tableName, whereColumn, value);
        if (list.Count <= 0)
            return null;
        return list[0];
    }

    public virtual IReadOnlyDictionary<string, string> CacheQueryOne(string tableName, string[] whereColumns, string[] equalValues)
    {
        var list = CacheQuery(tableName, whereColumns, equalValues);
        if (list.Count <= 0)
            return null;
        return list[0];
    }

    public virtual IReadOnlyList<IReadOnlyDictionary<string, string>> CacheQuery(string tableName)
    {
        // The first call for a table runs select * and stores the list, and later calls return
        // that same stored list.
        if (!_tableCache.ContainsKey(tableName))
            _tableCache[tableName] = SqlQuery("select * from " + QuoteTableName(tableName));
        return _tableCache[tableName];
    }

    public virtual IReadOnlyList<IReadOnlyDictionary<string, string>> CacheQuery(string tableName, string whereColumn, string value)
    {
        if (!_tableCache.ContainsKey(tableName))
            _tableCache[tableName] = SqlQuery("select * from " + QuoteTableName(tableName));

        List<IReadOnlyDictionary<string, string>> list = new List<IReadOnlyDictionary<string, string>>();
        var sheet = _tableCache[tableName];
        if (sheet.Count == 0)
            return list;

        for (int i = 0; i < sheet.Count; ++i)
        {
            // When the column is missing, testValue is null, so the row can only match a null
            // value. Otherwise comparison is exact string equality, so "123" matches an int 123
            // but "0123" does not.
            if (!sheet[i].TryGetValue(whereColumn, out var testValue))
            {
                WMUtils.Assert(false, "not find column:" + whereColumn + ", tableName:" + tableName);
            }
            if (value == testValue)
                list.Add(sheet[i]);
        }
        return list;
    }

    public virtual IReadOnlyList<IReadOnlyDictionary<string, string>> CacheQuery(string tableName, string whereColumn, string[] inValues)
    {
        if (!_tableCache.ContainsKey(tableName))
            _tableCache[tableName] = SqlQuery("select * from " + QuoteTableName(tableName));

        List<IReadOnlyDictionary<string, string>> list = new List<IReadOnlyDictionary<string, string>>();
        var sheet = _tableCache[tableName];
        if (sheet.Count == 0)
            return list;

        for (int i = 0; i < sheet.Count; ++i)
        {
            if (!sheet[i].TryGetValue(whereColumn, out var testValue))
            {
                WMUtils.Assert(false, "not find column:" + whereColumn + ", tableName:" + tableName);
            }
            // A row matches if its text appears anywhere in inValues, so {"1","3"} keeps rows
            // whose column holds 1 or 3.
            if (Array.IndexOf(inValues, testValue) != -1)
                list.Add(sheet[i]);
        }
        return list;
    }

    public virtual IReadOnlyList<IReadOnlyDictionary<string, string>> CacheQuery(string tableName, string[] whereColumns, string[] equalValues)
    {
        // Columns and values are paired by index, so both arrays must have the same length.
        WMUtils.Assert(whereColumns.Length == equalValues.Length, null);

        if (!_tableCache.ContainsKey(tableName))
            _tableCache[tableName] = SqlQuery("select * from " + QuoteTableName(tableName));

        List<IReadOnlyDictionary<string, string>> list = new List<IReadOnlyDictionary<string, string>>();
        var sheet = _tableCache[tableName];
        if (sheet.Count == 0)
            return list;

        for (int i = 0; i < sheet.Count; ++i)
        {
            bool ok = true;
            // Every pair must match, and the first mismatch stops checking that row; an empty
            // whereColumns array lets every row through.
            for (int j = 0; j < whereColumns.Length; ++j)
            {
                if (!sheet[i].TryGetValue(whereColumns[j], out var testValue))
                {
                    WMUtils.Assert(false, "not find column:" + whereColumns[j] + ", tableName:" + tableName);
                }
                if (equalValues[j] != testValue)
                {
                    ok = false;
                    break;
                }
            }
            if (ok)
                list.Add(sheet[i]);
        }
        return list;

    }

    /// <summary>
    /// Loads a table into the cache ahead of use, so a later CacheQuery does not pay for the
    /// select.
    /// </summary>
    public void PreCacheTable(string tableName)
    {
        if (!_tableCache.ContainsKey(tableName))
            _tableCache[tableName] = SqlQuery("select * from " + QuoteTableName(tableName));
    }

    protected void QueryWithoutResult(string sql)
    {
        try
        {
            _command.CommandText = sql;
            _command.ExecuteNonQuery();
        }
        catch (System.Exception e)
        {
            Debug.LogError("执行失败：" + e.Message + ", sql语句：" + sql);
            throw e;
        }
        
    }

    public void Destroy()
    {
        // Reader, command and connection are released in that order, each only if present, so
        // Destroy can run before Init or more than once.
        if (_reader != null)
        {
            _reader.Close();
            _reader = null;
        }

        if (_command != null)
        {
            _command.Dispose();
            _command = null;
        }
        if (_connection != null)
        {
            _connection.Close();
            _connection.Dispose();
            _connection = null;
        }

        this.SlowRecords.Clear();
        Debug.Log("释放Sqlite完成！");
    }
}
