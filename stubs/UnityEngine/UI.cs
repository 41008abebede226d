// A stand-in for Unity's UI (UnityEngine.UI: Graphic, Image, Text, Slider, Toggle), its events
// (UnityEngine.Events, UnityEngine.EventSystems' EventTrigger), UnityEngine.SceneManagement and
// TextMeshPro's TextMeshProUGUI: state only, nothing is drawn; a host delivers the clicks.
using System.Collections.Generic;
using UnityEngine.Events;

namespace UnityEngine.UI
{
    public class Graphic : MonoBehaviour
    {
        public Color color = Color.white;
        public RectTransform rectTransform => transform as RectTransform;
    }

    public class Image : Graphic
    {
        public Sprite sprite;
        public float fillAmount = 1f;
    }

    public class Text : Graphic { }

    // Setting a new value fires onValueChanged, as in Unity.
    public class Slider : MonoBehaviour
    {
        private float _value;
        public UnityEvent<float> onValueChanged = new UnityEvent<float>();

        public float value
        {
            get => _value;
            set
            {
                // No clamping here: any float is stored, unlike Unity's Slider, which clamps the
                // value to its minValue and maxValue (0 and 1 by default).
                if (_value != value)
                {
                    _value = value;
                    onValueChanged.Invoke(value);
                }
            }
        }
    }

    public class Toggle : MonoBehaviour
    {
        private bool _isOn = true;
        public UnityEvent<bool> onValueChanged = new UnityEvent<bool>();

        public bool isOn
        {
            get => _isOn;
            set
            {
                if (_isOn != value)
                {
                    _isOn = value;
                    onValueChanged.Invoke(value);
                }
            }
        }
    }
}

namespace UnityEngine.Events
{
    public delegate void UnityAction();
    public delegate void UnityAction<T0>(T0 pArg0);

    public class UnityEvent
    {
        private UnityAction _calls;
        public void AddListener(UnityAction pCall) => _calls += pCall;
        public void Invoke() => _calls?.Invoke();
    }

    public class UnityEvent<T0>
    {
        private UnityAction<T0> _calls;
        public void AddListener(UnityAction<T0> pCall) => _calls += pCall;
        public void Invoke(T0 pArg0) => _calls?.Invoke(pArg0);
    }
}

namespace UnityEngine.EventSystems
{
    public enum EventTriggerType { PointerClick }

    public class BaseEventData { }

    public class PointerEventData : BaseEventData { }

    public class EventTrigger : MonoBehaviour
    {
        public List<Entry> triggers = new List<Entry>();

        public class TriggerEvent : UnityEvent<BaseEventData> { }

        public class Entry
        {
            public EventTriggerType eventID;
            public TriggerEvent callback = new TriggerEvent();
        }

        public void OnPointerClick(PointerEventData pEventData)
        {
            foreach (Entry lEntry in triggers.ToArray())
            {
                if (lEntry.eventID == EventTriggerType.PointerClick)
                {
                    lEntry.callback.Invoke(pEventData);
                }
            }
        }
    }
}

namespace UnityEngine.SceneManagement
{
    public enum LoadSceneMode { Additive }

    public struct Scene { public string name; }

    // Loading a scene builds what the host registered under its name (Host.scenes) in the next
    // frame, as Unity does, and then raises sceneLoaded.
    public static class SceneManager
    {
        public static event System.Action<Scene, LoadSceneMode> sceneLoaded;
        public static void LoadScene(string pName, LoadSceneMode pMode) => Host.loads.Add(() =>
        {
            Host.scenes[pName]();
            sceneLoaded?.Invoke(new Scene { name = pName }, pMode);
        });
        /// <summary>
        /// Empty in this stub, so the object stays where it is, unlike Unity, which moves a root
        /// object into the given scene.
        /// </summary>
        public static void MoveGameObjectToScene(GameObject pObject, Scene pScene) { }
    }
}

namespace TMPro
{
    public class TextMeshProUGUI : UnityEngine.UI.Graphic
    {
        public string text;
    }
}
