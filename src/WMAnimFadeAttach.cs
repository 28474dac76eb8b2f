/*
 * Holds, per object, the fade tween that WMAnimFade last started, so the next fade can kill it.
 */
using UnityEngine;

public class WMAnimFadeAttach : MonoBehaviour
{
    public DG.Tweening.Tweener currentTweener = null;

    private void Start()
    {
    }

    private void Update()
    {
    }
}
