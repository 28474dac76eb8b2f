/*
 * Parses INI text into a map from section name to a key/value map. Each line is trimmed and
 * anything after # is dropped. A [name] line starts a section, and a key=value line, split at its
 * first = sign, fills the current section.
 */
using System.Collections.Generic;

/// <summary>
/// 读取INI格式的配置文件的工具:INI文件前面带一个[]的字符串作为section名称，名称后面带=的是配置内容
/// </summary>
public class WMUtilIni
{
    public static Dictionary<string, Dictionary<string, string>> ReadWholeIni(string content)
    {
        Dictionary<string, Dictionary<string, string>> dic = new Dictionary<string, Dictionary<string, string>>();

        string section = string.Empty;
        // Splits on \n only; a trailing \r is removed by the Trim below.
        string[] lines = content.Split("\n".ToCharArray(), System.StringSplitOptions.RemoveEmptyEntries);
        for (int i = 0; i < lines.Length; i++)
        {
            //去除注释内容
            var line = lines[i].Trim();
            var j = line.IndexOf('#');
            if (j != -1)
            {
                line = line.Substring(0, j).Trim();
            }

            //解析有效内容
            if (!string.IsNullOrEmpty(line))
            {
                if (line.StartsWith("[") && line.EndsWith("]"))
                {
                    section = line.Substring(1, line.Length - 2);
                    // A repeated section header replaces the earlier section's entries rather than
                    // merging with them.
                    dic[section] = new Dictionary<string, string>();
                }
                else
                {
                    var index = line.IndexOf("=");
                    if (index >= 0)
                    {
                        var key = line.Substring(0, index);
                        var value = line.Substring(index + 1);
                        // Key lines before the first header go to the section named "".
                        if (!dic.ContainsKey(section))
                        {
                            dic[section] = new Dictionary<string, string>();
                        }
                        dic[section][key.Trim()] = value.Trim();
                    }
                }
            }
        }
        return dic;
    }
}
