/*
 * Builds a throwaway in-memory SQLite table with two rows when the component starts, reads it back
 * twice through Query, and shows each serialized result list in resultText, one per line.
 */
using Mono.Data.Sqlite;
using System.Collections.Generic;
using System.Data;
using UnityEngine;
using UnityEngine.UI;

public class SqliteDemo : MonoBehaviour
{
    public Text resultText;

    private SqliteConnection _connection;
    private SqliteCommand _command;
    private SqliteDataReader _reader;

    // Start is called before the first frame update
    void Start()
    {
        // The :memory: source gives a database that lives only as long as this connection, so the
        // table is gone once OnDestroy closes it.
        _connection = new SqliteConnection("Data Source=:memory:");
        _connection.Open();
        _command = _connection.CreateCommand();

        // The unique constraint on a makes a repeated insert of the same a value fail, and Start
        // runs these inserts once per component.
        _command.CommandText = "create table test(a int unique, b string);";
        _command.ExecuteNonQuery();

        _command.CommandText = "insert into test(a,b) values(123,'abc');";
        _command.ExecuteNonQuery();

        _command.CommandText = "insert into test(a,b) values(456,'def');";
        _command.ExecuteNonQuery();

        var list = Query("select a from test;");
        resultText.text = WMJson.Serialize(list);

        list = Query("select * from test;");
        resultText.text += "\n" + WMJson.Serialize(list);
    }
    List<Dictionary<string,string>> Query(string sql)
    {
        _command.CommandText = sql;
        _reader = _command.ExecuteReader();
        List<Dictionary<string,string>> list = new List<Dictionary<string, string>>();
        while (_reader.Read())
        {
            Dictionary<string,string> dic = new Dictionary<string, string>();
            // Each row becomes a column-name-to-text map, and string concatenation turns every
            // value into text, so the int 123 is stored as "123".
            for (int i = 0; i < _reader.VisibleFieldCount; ++i)
            {
                string k = _reader.GetName(i);
                string v = "" + _reader.GetValue(i);
                dic[k] = v;
            }
            list.Add(dic);
        }
        _reader.Close();
        return list;
    }

    private void OnDestroy()
    {
        // Command and connection are created together in Start, so a non-null command is taken to
        // mean the connection exists too.
        if (_command != null)
        {
            _command.Dispose();
            _command = null;
            _connection.Close();
            _connection = null;
        }
    }

    // Update is called once per frame
    void Update()
    {
        
    }
}
