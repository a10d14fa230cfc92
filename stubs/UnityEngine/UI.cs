// Stand-in for Unity's UI system (UnityEngine.UI, UnityEngine.EventSystems, RectTransform): the
// called members only. A Toggle keeps its on state and a Text its string (nothing is drawn); the
// EventSystem that is enabled is EventSystem.current. RectTransform keeps the size and anchored
// position a script gives it, as a part beside the object's Transform.
namespace UnityEngine
{
    public class RectTransform : Component
    {
        public Vector2 sizeDelta;
        public Vector2 anchoredPosition;
    }
}

namespace UnityEngine.UI
{
    public class Toggle : MonoBehaviour
    {
        [SerializeField] bool m_IsOn;

        public bool isOn
        {
            get { return m_IsOn; }
            set { m_IsOn = value; }
        }
    }

    public class Text : MonoBehaviour
    {
        [SerializeField] string m_Text = "";

        public virtual string text
        {
            get { return m_Text; }
            set { m_Text = value ?? ""; }
        }
    }
}

namespace UnityEngine.EventSystems
{
    public class PointerEventData
    {
    }

    public interface IPointerDownHandler
    {
        void OnPointerDown(PointerEventData eventData);
    }

    public class EventSystem : MonoBehaviour
    {
        public static EventSystem current { get; set; }

        void OnEnable()
        {
            current = this;
        }

        void OnDisable()
        {
            if (current == this) current = null;
        }
    }
}
