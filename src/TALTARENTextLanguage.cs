/*
 * Static string table for UI text. Init replaces the table, converting every value to a string.
 * GetLang looks up a key, and the component form sets its Text once on Start from its trimmed
 * LanguageKey.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class TALTARENTextLanguage : MonoBehaviour {
    static Dictionary<string, string> _dicLanguage = new Dictionary<string, string>();

    public static void Init(Dictionary<string,object> dicLanguage)
    {
        _dicLanguage.Clear();
        foreach (var kval in dicLanguage)
        {
            _dicLanguage[kval.Key] = kval.Value.ToString();
        }
    }

    public string LanguageKey = "";
    // Use this for initialization
    void Start () {
        this.LanguageKey = this.LanguageKey.Trim();
        // The text is looked up only once here, so Init must have filled the table before this
        // object starts.
        if (this.LanguageKey != "")
        {
            this.GetComponent<Text>().text = GetLang(this.LanguageKey);
        }
    }

    public static string GetLang(string langKey)
    {
        // An empty key gives an empty string; an unknown key gives "ERROR_LANG_" plus the key, so
        // a missing entry shows up on screen.
        if (langKey == "")
        {
            return "";
        }
        if (!_dicLanguage.ContainsKey(langKey))
        {
            return "ERROR_LANG_" + langKey;
        }
        return _dicLanguage[langKey];
    }
	// Update is called once per frame
	void Update () {
		
	}
}
