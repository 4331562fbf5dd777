// Stand-in for the engine's canvas and UI: canvas parts, graphics, buttons, events and pointer handlers.
using System.Collections.Generic;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine
{
    /// <summary>
    /// RectTransformUtility.ScreenPointToLocalPointInRectangle always returns true and ignores cam
    /// here, unlike Unity, which returns false when the screen point cannot be projected onto the
    /// rectangle's plane.
    /// </summary>
    public class Canvas : Behaviour
    {
    }

    public sealed class CanvasRenderer : Component
    {
        [SerializeField] private float m_Alpha = 1f;

        public float GetAlpha()
        {
            return m_Alpha;
        }

        public void SetAlpha(float alpha)
        {
            m_Alpha = alpha;
        }
    }

    public sealed class CanvasGroup : Behaviour
    {
        [SerializeField] private float m_Alpha = 1f;

        public float alpha
        {
            get { return m_Alpha; }
            set { m_Alpha = value; }
        }
    }

    public class Texture : Object
    {
    }

    public sealed class Texture2D : Texture
    {
        internal readonly byte[] bytes;

        internal Texture2D(byte[] bytes)
        {
            this.bytes = bytes;
        }
    }

    /// <summary>Screen units are canvas units; the canvas centre is the screen centre; no rotation or scale.</summary>
    public static class RectTransformUtility
    {
        public static bool ScreenPointToLocalPointInRectangle(RectTransform rect, Vector2 screenPoint, Camera cam, out Vector2 localPoint)
        {
            localPoint = screenPoint - Host.ToScreen(rect.position);
            return true;
        }

        public static bool RectangleContainsScreenPoint(RectTransform rect, Vector2 screenPoint, Camera cam)
        {
            ScreenPointToLocalPointInRectangle(rect, screenPoint, cam, out var local);
            return System.Math.Abs(local.x) <= rect.sizeDelta.x / 2 && System.Math.Abs(local.y) <= rect.sizeDelta.y / 2;
        }
    }
}

namespace UnityEngine.Events
{
    public delegate void UnityAction();

    public class UnityEvent
    {
        private readonly List<UnityAction> listeners = new List<UnityAction>();

        public void AddListener(UnityAction call)
        {
            listeners.Add(call);
        }

        public void RemoveListener(UnityAction call)
        {
            listeners.Remove(call);
        }

        public void Invoke()
        {
            foreach (var call in listeners.ToArray())
            {
                call();
            }
        }
    }
}

namespace UnityEngine.EventSystems
{
    public class PointerEventData
    {
        public Vector2 position;
    }

    public interface IPointerDownHandler
    {
        void OnPointerDown(PointerEventData eventData);
    }

    public interface IPointerClickHandler
    {
        void OnPointerClick(PointerEventData eventData);
    }
}

namespace UnityEngine.SceneManagement
{
    /// <summary>
    /// SceneManager has no members in this stub, unlike Unity's, which loads, unloads and queries
    /// scenes.
    /// </summary>
    public static class SceneManager
    {
    }
}

namespace UnityEngine.UI
{
    public sealed class CanvasScaler : Behaviour
    {
        [SerializeField] private Vector2 m_ReferenceResolution = new Vector2(800, 600);

        public Vector2 referenceResolution
        {
            get { return m_ReferenceResolution; }
            set { m_ReferenceResolution = value; }
        }
    }

    [RequireComponent(typeof(CanvasRenderer))]
    public class Graphic : Behaviour
    {
        [SerializeField] private Color m_Color = Color.white;
        [SerializeField] private bool m_RaycastTarget = true;

        public Color color
        {
            get { return m_Color; }
            set { m_Color = value; }
        }

        public bool raycastTarget
        {
            get { return m_RaycastTarget; }
            set { m_RaycastTarget = value; }
        }

        public RectTransform rectTransform
        {
            get { return (RectTransform)transform; }
        }

        internal bool Visible
        {
            get { return color.a * GetComponent<CanvasRenderer>().GetAlpha() > 0.001f 
                && !(this is Image image && image.fillAmount <= 0) && !(this is Text text && string.IsNullOrEmpty(text.text)); }
        }
    }

    public class Image : Graphic
    {
        [SerializeField] private float m_FillAmount = 1f;

        public float fillAmount
        {
            get { return m_FillAmount; }
            set { m_FillAmount = Mathf.Clamp(value, 0, 1); }
        }
    }

    public class Text : Graphic
    {
        [SerializeField] private string m_Text = "";

        public string text
        {
            get { return m_Text; }
            set { m_Text = value; }
        }
    }

    public class RawImage : Graphic
    {
        [SerializeField] private Texture m_Texture;

        public Texture texture
        {
            get { return m_Texture; }
            set { m_Texture = value; }
        }
    }

    public class Button : Behaviour, IPointerClickHandler
    {
        [SerializeField] private UnityEvent m_OnClick = new UnityEvent();
        [SerializeField] private bool m_Interactable = true;

        public UnityEvent onClick
        {
            get { return m_OnClick; }
        }

        public bool interactable
        {
            get { return m_Interactable; }
            set { m_Interactable = value; }
        }

        /// <summary>
        /// Only interactable is checked here, unlike Unity's Button, which also requires the left
        /// mouse button and an active component whose interactability includes any parent
        /// CanvasGroup.
        /// </summary>
        public void OnPointerClick(PointerEventData eventData)
        {
            if (interactable)
            {
                onClick.Invoke();
            }
        }
    }
}
