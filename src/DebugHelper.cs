/*
 * Logs a message in a colour, with the rich-text colour tag Unity's console reads.
 */
using UnityEngine;

public class DebugHelper
{
    public static void LogColor(string msg, Color color)
    {
        string hex = string.Format("{0:X2}{1:X2}{2:X2}", Mathf.RoundToInt(color.r * 255), Mathf.RoundToInt(color.g * 255), Mathf.RoundToInt(color.b * 255));
        Debug.Log("<color=#" + hex + ">" + msg + "</color>");
    }
}
