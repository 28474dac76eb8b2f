/*
 * Keeps one persistent GameObject alive across scene loads while playing, and when it is destroyed
 * it releases the WMSqlite singleton's connection.
 */
using UnityEngine;

public class WMSqliteAutoDestroy : MonoBehaviour
{
    private static WMSqliteAutoDestroy _inst;

    public static void CheckAppQuit()
    {
        if (
            Application.isPlaying == false)
            return;

        if (_inst == null)
        {
            GameObject go = new GameObject("WMSqliteAutoDestroy");
            DontDestroyOnLoad(go);
            _inst = go.AddComponent<WMSqliteAutoDestroy>();
        }
    }

    private void OnDestroy()
    {
        WMSqlite.inst.Destroy();
    }
}
