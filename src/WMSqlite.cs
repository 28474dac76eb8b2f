/*
 * Lazily created singleton that opens an SQLite database file at a given path through the base
 * class setup, throwing if the file is absent.
 */
using Mono.Data.Sqlite;
using System.IO;
using UnityEngine;

public class WMSqlite : WMSqliteBase
{
    private static WMSqlite _inst;

    public static WMSqlite inst
    {
        get
        {
            if (_inst == null)
                _inst = new WMSqlite();
            return _inst;
        }
    }

    public string Init(string sqliteLocalPath)
    {
        Debug.Log("开始加载sqlite：" + sqliteLocalPath);
        if (!File.Exists(sqliteLocalPath))
        {
            throw new System.Exception("没有找到sqlite路径：" + sqliteLocalPath);
        }
        // Any earlier connection is released before the new file is opened, and the auto-destroy
        // object is made sure to exist.
        Destroy();
        WMSqliteAutoDestroy.CheckAppQuit();

        SqliteConnection connection = new SqliteConnection("Data Source=" + sqliteLocalPath);
        Init(connection);


        Debug.Log("sqlite加载完毕");
        return sqliteLocalPath;
    }
}
