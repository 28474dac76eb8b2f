// Stand-in for the Unity engine's UI, events, event system and scene manager: the component fields
// that scripts read and write, Button clicks, ScrollRect dragging its content, RectTransformUtility,
// and SceneManager answering for scenes that are not in the build as Unity does.
using System;
using System.Collections.Generic;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine
{
    public class Camera : Behaviour { }

    public class Canvas : Behaviour
    {
        [SerializeField] int m_SortingOrder;
        public int sortingOrder { get { return m_SortingOrder; } set { m_SortingOrder = value; } }
    }

    public class CanvasGroup : Behaviour
    {
        [SerializeField] float m_Alpha = 1;
        public float alpha { get { return m_Alpha; } set { m_Alpha = Mathf.Clamp(value, 0, 1); } }
    }

    public class Renderer : Component
    {
        [SerializeField] bool m_Enabled = true;
        public bool enabled { get { return m_Enabled; } set { m_Enabled = value; } }
    }

    public class SpriteRenderer : Renderer
    {
        [SerializeField] Sprite m_Sprite;
        public Sprite sprite { get { return m_Sprite; } set { m_Sprite = value; } }
    }

    public interface ICanvasRaycastFilter
    {
        bool IsRaycastLocationValid(Vector2 sp, Camera eventCamera);
    }

    public static class RectTransformUtility
    {
        /// <summary>Where the ray from a screen point (straight into the screen, as for an overlay canvas)
        /// meets the rectangle's plane; false when it runs parallel to it.</summary>
        public static bool ScreenPointToWorldPointInRectangle(RectTransform rect, Vector2 screenPoint, Camera cam, out Vector3 worldPoint)
        {
            worldPoint = Vector3.zero;
            // cam is ignored here: the ray always starts at the screen point and runs along +z,
            // which Unity does only for a null camera; with a camera Unity casts that camera's ray
            // through the point.
            var normal = rect.rotation * Vector3.forward;
            var origin = new Vector3(screenPoint.x, screenPoint.y, 0);
            float denom = normal.z;
            if (Math.Abs(denom) < 1e-6f) return false;
            float dist = Vector3.Dot(rect.position - origin, normal) / denom;
            worldPoint = origin + Vector3.forward * dist;
            return true;
        }

        /// <summary>The bounds of the transform's rectangle and its children's, in its own space.</summary>
        public static Bounds CalculateRelativeRectTransformBounds(Transform trans)
        {
            bool any = false;
            var b = new Bounds(Vector3.zero, Vector3.zero);
            foreach (var r in trans.gameObject.GetComponentsInChildren<RectTransform>())
                foreach (var corner in r.LocalCorners())
                {
                    var p = trans.InverseTransformPoint(r.TransformPoint(corner));
                    if (!any) { b = new Bounds(p, Vector3.zero); any = true; }
                    else b.Encapsulate(p);
                }
            return b;
        }
    }
}

namespace UnityEngine.Events
{
    public delegate void UnityAction();
    public delegate void UnityAction<T0>(T0 arg0);
    public delegate void UnityAction<T0, T1>(T0 arg0, T1 arg1);

    public abstract class UnityEventBase
    {
        // Persistent calls are what a scene or prefab binds; Instantiate points them at the copy.
        internal readonly List<(Object target, string method)> persistent = new List<(Object, string)>();
        internal void AddPersistentListener(Object target, string method) { persistent.Add((target, method)); }

        internal UnityEventBase CloneMapped(Func<Object, Object> map)
        {
            var copy = (UnityEventBase)Activator.CreateInstance(GetType());
            foreach (var (target, method) in persistent) copy.persistent.Add((map(target), method));
            return copy;
        }

        protected void InvokePersistent()
        {
            // Each persistent method is called with no arguments, so only parameterless targets
            // work here, unlike Unity, whose persistent calls can also pass a fixed bool, int,
            // float, string or object.
            foreach (var (target, method) in persistent.ToArray())
                if (target) target.GetType().GetMethod(method).Invoke(target, null);
        }
    }

    public class UnityEvent : UnityEventBase
    {
        readonly List<UnityAction> listeners = new List<UnityAction>();
        public void AddListener(UnityAction call) { listeners.Add(call); }
        public void Invoke()
        {
            InvokePersistent();
            foreach (var l in listeners.ToArray()) l();
        }
    }
}

namespace UnityEngine.EventSystems
{
    public class UIBehaviour : MonoBehaviour
    {
        protected virtual void Awake() { }
    }

    public class EventSystem : UIBehaviour
    {
        public static EventSystem current { get; set; }
        GameObject selected;
        public GameObject currentSelectedGameObject { get { return selected; } }
        protected override void Awake() { if (current == null) current = this; }
        public void SetSelectedGameObject(GameObject selected) { this.selected = selected; }
        public void SetSelectedGameObject(GameObject selected, BaseEventData pointer) { this.selected = selected; }
    }

    public class BaseEventData
    {
        public BaseEventData(EventSystem eventSystem) { }
    }

    public class PointerEventData : BaseEventData
    {
        public PointerEventData(EventSystem eventSystem) : base(eventSystem) { }
        public Vector2 position { get; set; }
        public Vector2 delta { get; set; }
        public Camera pressEventCamera { get; set; }
        public GameObject pointerDrag { get; set; }
    }

    public interface IEventSystemHandler { }
    public interface IBeginDragHandler : IEventSystemHandler { void OnBeginDrag(PointerEventData eventData); }
    public interface IDragHandler : IEventSystemHandler { void OnDrag(PointerEventData eventData); }
    public interface IEndDragHandler : IEventSystemHandler { void OnEndDrag(PointerEventData eventData); }
    public interface IDropHandler : IEventSystemHandler { void OnDrop(PointerEventData eventData); }
}

namespace UnityEngine.UI
{
    public class VertexHelper
    {
        readonly List<Vector3> vertices = new List<Vector3>();
        public int currentVertCount { get { return vertices.Count; } }
        public void AddVert(Vector3 position) { vertices.Add(position); }
        public void Clear() { vertices.Clear(); }
    }

    public class Graphic : UIBehaviour
    {
        [SerializeField] Color m_Color = Color.white;
        [SerializeField] bool m_RaycastTarget = true;
        public virtual Color color { get { return m_Color; } set { m_Color = value; } }
        public bool raycastTarget { get { return m_RaycastTarget; } set { m_RaycastTarget = value; } }
        protected bool useLegacyMeshGeneration { get; set; } = true;

        /// <summary>Builds the mesh as Unity's canvas does before drawing.</summary>
        public VertexHelper Rebuild()
        {
            var vh = new VertexHelper();
            OnPopulateMesh(vh);
            UpdateMaterial();
            return vh;
        }

        protected virtual void OnPopulateMesh(VertexHelper vh)
        {
            vh.Clear();
            // Only the four corner positions go in here, with no colour, UVs or triangles, while
            // Unity's default mesh is a coloured quad of two triangles.
            if (transform is RectTransform r) foreach (var c in r.LocalCorners()) vh.AddVert(c);
        }

        protected virtual void UpdateMaterial() { }
    }

    public class MaskableGraphic : Graphic { }

    public class Image : MaskableGraphic
    {
        [SerializeField] Sprite m_Sprite;
        public Sprite sprite { get { return m_Sprite; } set { m_Sprite = value; } }
    }

    public class RawImage : MaskableGraphic
    {
        [SerializeField] Texture m_Texture;
        public Texture texture { get { return m_Texture; } set { m_Texture = value; } }
    }

    public class Text : MaskableGraphic
    {
        [SerializeField] string m_Text = "";
        public virtual string text { get { return m_Text; } set { m_Text = value; } }
    }

    public class Selectable : UIBehaviour
    {
        [SerializeField] bool m_Interactable = true;
        public bool interactable { get { return m_Interactable; } set { m_Interactable = value; } }
    }

    public class Button : Selectable
    {
        public class ButtonClickedEvent : UnityEvent { }
        [SerializeField] ButtonClickedEvent m_OnClick = new ButtonClickedEvent();
        public ButtonClickedEvent onClick { get { return m_OnClick; } set { m_OnClick = value; } }
    }

    public class InputField : Selectable
    {
        [SerializeField] string m_Text = "";
        public string text { get { return m_Text; } set { m_Text = value ?? ""; } }
    }

    public class Toggle : Selectable
    {
        [SerializeField] bool m_IsOn = true;
        /// <summary>
        /// Setting isOn raises nothing here, unlike Unity, whose setter also notifies the toggle
        /// group and invokes onValueChanged.
        /// </summary>
        public bool isOn { get { return m_IsOn; } set { m_IsOn = value; } }
    }

    public class Scrollbar : Selectable
    {
        [SerializeField] float m_Value;
        public float value { get { return m_Value; } set { m_Value = Mathf.Clamp(value, 0, 1); } }
    }

    public class Dropdown : Selectable
    {
        public class OptionData
        {
            public string text;
            public OptionData(string text) { this.text = text; }
        }
        [SerializeField] List<OptionData> m_Options = new List<OptionData>();
        [SerializeField] int m_Value;
        public List<OptionData> options { get { return m_Options; } set { m_Options = value; } }
        /// <summary>
        /// The value is stored as given here, unlike Unity, which clamps it to the option indices,
        /// refreshes the caption and invokes onValueChanged.
        /// </summary>
        public int value { get { return m_Value; } set { m_Value = value; } }
        public void ClearOptions() { m_Options.Clear(); m_Value = 0; }
        public void AddOptions(List<string> options) { foreach (var o in options) m_Options.Add(new OptionData(o)); }
    }

    public class ScrollRect : UIBehaviour, IBeginDragHandler, IDragHandler, IEndDragHandler
    {
        [SerializeField] RectTransform m_Content;
        public RectTransform content { get { return m_Content; } set { m_Content = value; } }
        public bool horizontal = true;
        public bool vertical = true;
        bool dragging;

        public virtual void OnBeginDrag(PointerEventData eventData) { dragging = true; }

        /// <summary>Moves the content with the pointer along the axes this rect scrolls.</summary>
        public virtual void OnDrag(PointerEventData eventData)
        {
            if (!dragging || m_Content == null) return;
            var d = eventData.delta;
            // The content moves by the raw pointer delta with no clamping, elasticity or inertia,
            // unlike Unity's ScrollRect, which follows the pointer in the view's space and applies
            // its movement type.
            m_Content.anchoredPosition += new Vector2(horizontal ? d.x : 0, vertical ? d.y : 0);
        }

        public virtual void OnEndDrag(PointerEventData eventData) { dragging = false; }
    }

    /// <summary>
    /// Only the settings are held here and children are never arranged, whereas Unity's group
    /// positions and sizes them in the layout pass.
    /// </summary>
    public class GridLayoutGroup : UIBehaviour
    {
        [SerializeField] Vector2 m_CellSize = new Vector2(100, 100);
        [SerializeField] Vector2 m_Spacing = Vector2.zero;
        [SerializeField] int m_ConstraintCount = 2;
        public Vector2 cellSize { get { return m_CellSize; } set { m_CellSize = value; } }
        public Vector2 spacing { get { return m_Spacing; } set { m_Spacing = value; } }
        public int constraintCount { get { return m_ConstraintCount; } set { m_ConstraintCount = value; } }
    }
}

namespace UnityEngine.SceneManagement
{
    public enum LoadSceneMode { Single, Additive }

    public struct Scene
    {
        public string name { get; internal set; }
        public bool IsValid() { return false; }
        public GameObject[] GetRootGameObjects() { throw new ArgumentException("The scene is invalid."); }
    }

    /// <summary>No scene is in this build: loading one logs Unity's error.</summary>
    public static class SceneManager
    {
        public static void LoadScene(string sceneName, LoadSceneMode mode)
        {
            Debug.LogError("Scene '" + sceneName + "' couldn't be loaded because it has not been added to the build settings or the AssetBundle has not been loaded.");
        }

        public static Scene GetSceneByName(string name) { return new Scene(); }

        public static AsyncOperation UnloadSceneAsync(string sceneName)
        {
            throw new ArgumentException("Scene to unload is invalid");
        }
    }
}
