/*
 * Keeps one persistent draggable floating icon that opens the user window when clicked. Show
 * creates it once, marks it DontDestroyOnLoad and reuses it after that, while Hide only
 * deactivates it. Init places it at the dragged position saved in PlayerPrefs. Without one it uses
 * the origin stored by SetDefaultPosistion, and without that the prefab position, clamped to the
 * screen. The image alpha fades to 0.35 when idle and is set back to 1 during drags and while the
 * user window is open.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class TALTARENLoginFloatIcon : MonoBehaviour, IDragHandler, IEndDragHandler
{
    static TALTARENLoginFloatIcon _inst;
    public static TALTARENLoginFloatIcon inst
    {
        get
        {
            return _inst;
        }
    }

    public GameObject goContent;

    // export api
    public static void Show()
    {
        if (_inst == null)
        {
            var go = Instantiate(Resources.Load("TALTARENLoginPrefabs/TALTARENLoginFloatIcon") as GameObject);
            DontDestroyOnLoad(go);
            _inst = go.GetComponent<TALTARENLoginFloatIcon>();
        }
        _inst.gameObject.SetActive(true);
        _inst.Init();
    }

    public static void Hide()
    {
        if (_inst != null)
        {
            _inst.gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// Static, so the fade of the single icon is tracked across all calls.
    /// </summary>
    static Tweener colorTween;
    public static void SetAlpha(bool needAlpha, bool isImediately, float duration = 2f)
    {
        if (_inst != null)
        {
            var img = _inst.goContent.GetComponent<UnityEngine.UI.Image>();
            var c = img.color;

            var target = new Color(c.r, c.g, c.b, needAlpha ? 0.35f : 1);
            if (isImediately)
            {
                // Killing the running fade stops it from overwriting the color set next.
                if (colorTween != null && !colorTween.IsComplete())
                {
                    colorTween.Kill();
                }
                img.color = target;
            }
            else
            {
                colorTween = img.DOColor(target, duration);
            }
        }
    }

    public void Init()
    {
        var setPosition = PlayerPrefs.GetString("TALTAREN_FLOAT_ICON_POS");
        Vector3 targetPos;
        if (!string.IsNullOrEmpty(setPosition))
        {
            targetPos = WMUtils.StringToVector3(setPosition);
        }
        else
        {
            var defaultTarget = PlayerPrefs.GetString("TALTAREN_FLOAT_ICON_ORIGIN_POS");
            if (!string.IsNullOrEmpty(defaultTarget))
            {
                targetPos = WMUtils.StringToVector3(defaultTarget);
            }
            else
            {
                targetPos = goContent.transform.position;
            }
        }
        goContent.transform.position = ClampPos(targetPos);

        // This flag stops a repeated Show from starting a second punch rotation while one is still
        // running.
        if (!_isInRotateAnim)
        {
            _isInRotateAnim = true;

            goContent.transform.DOPunchRotation(new Vector3(0, 180, 0), 1.0f).OnComplete(() =>
            {
                goContent.transform.DORotate(Vector3.zero, 0.3f).OnComplete(() =>
                {
                    _isInRotateAnim = false;
                });
            });
            // Snaps to fully opaque, then fades to 0.35 over 5 seconds.
            SetAlpha(false, true);
            SetAlpha(true, false, 5);
        }
    }

    bool _isInRotateAnim = false;

    /// <summary>
    /// The new origin is applied at once, but Init still prefers a saved drag position over it.
    /// </summary>
    public static void SetDefaultPosistion(Vector3 originPos)
    {
        PlayerPrefs.SetString("TALTAREN_FLOAT_ICON_ORIGIN_POS", WMUtils.Vector3ToString(originPos));
        if (_inst != null)
        {
            _inst.goContent.transform.position = ClampPos(originPos);
        }
    }

    void IDragHandler.OnDrag(PointerEventData data)
    {
        // Follows the pointer in screen coordinates, unclamped, and stays opaque while dragged.
        var pos = (Vector3)data.position;
        goContent.transform.position = pos;
        SetAlpha(false, true);
    }

    void IEndDragHandler.OnEndDrag(PointerEventData data)
    {
        var target = ClampPos(goContent.transform.position);
        goContent.transform.DOMove(target, 0.5f, false);

        // save pos
        PlayerPrefs.SetString("TALTAREN_FLOAT_ICON_POS", WMUtils.Vector3ToString(target));
        SetAlpha(true, false);
    }

    static Vector3 ClampPos(Vector3 pos)
    {
        var vec = pos;
        // With size 0 the bounds are the whole screen: on a 1080-wide screen, x = -40 becomes 0
        // and x = 1200 becomes 1080, and z is kept.
        float size = 0f;
        vec = new Vector3(
            Mathf.Clamp(vec.x, size, Screen.width - size),
            Mathf.Clamp(vec.y, size, Screen.height - size), 
            vec.z);
        return vec;
    }


    public void OnClickThis()
    {
        TALTARENLoginFloatWindow.Show();
    }

    void Update()
    {
        
    }
}
