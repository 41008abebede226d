// A stand-in for Unity's Object, GameObject, Component and MonoBehaviour: the object hierarchy and
// the lifecycle (Awake, Start, OnDestroy), with no renderer behind it.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public class Object
    {
        internal bool destroyed;
        private string _name;

        // A component's name is its GameObject's.
        public string name
        {
            get => this is Component lComponent ? lComponent.gameObject.name : _name;
            // Setting a component's name has no effect here, as the getter reads its GameObject's;
            // in Unity it renames the GameObject.
            set => _name = value;
        }

        public int GetInstanceID() => System.Runtime.CompilerServices.RuntimeHelpers.GetHashCode(this);

        // As in Unity, a destroyed object reads as false and compares equal to null.
        public static implicit operator bool(Object pObject) => !ReferenceEquals(pObject, null) && !pObject.destroyed;
        public static bool operator ==(Object pA, Object pB) => ReferenceEquals(pA, null) || ReferenceEquals(pB, null) ? !pA && !pB : ReferenceEquals(pA, pB);
        public static bool operator !=(Object pA, Object pB) => !(pA == pB);
        public override bool Equals(object pOther) => ReferenceEquals(this, pOther);
        public override int GetHashCode() => base.GetHashCode();

        /// <summary>
        /// Does nothing in this stub, so Host.Clear destroys such objects too; Unity keeps them
        /// across scene loads.
        /// </summary>
        public static void DontDestroyOnLoad(Object pObject) { }

        public static void Destroy(Object pObject)
        {
            // Destruction is immediate here, where Unity waits for the end of the frame; only a
            // GameObject can be passed, since the cast below fails on a component, which Unity
            // would remove alone.
            if (!pObject)
            {
                return;
            }
            GameObject lRoot = (GameObject)pObject;
            lRoot.transform.SetParentQuiet(null);
            List<GameObject> lObjects = lRoot.Hierarchy(true).ToList();
            List<MonoBehaviour> lBehaviours = lObjects.SelectMany(o => o.components).OfType<MonoBehaviour>().Where(b => b.awoken).ToList();
            foreach (GameObject lObject in lObjects)
            {
                lObject.destroyed = true;
                lObject.components.ForEach(c => c.destroyed = true);
                GameObject.all.Remove(lObject);
            }
            Host.behaviours.RemoveAll(b => b.destroyed);
            Host.coroutines.RemoveAll(c => c.owner.destroyed);
            lBehaviours.ForEach(b => Host.Send(b, "OnDestroy"));
        }

        // Copies the object's GameObject and its children, with new components whose public and
        // [SerializeField] fields are copied (references inside the copy pointing into the copy);
        // a dictionary, which Unity does not serialize, starts fresh.
        public static T Instantiate<T>(T pOriginal) where T : Object
        {
            GameObject lSource = pOriginal as GameObject ?? ((Component)(Object)pOriginal).gameObject;
            Dictionary<object, object> lMap = new Dictionary<object, object>();
            GameObject lCopy = Clone(lSource, null, lMap);
            foreach (KeyValuePair<object, object> lPair in lMap.ToList())
            {
                if (lPair.Key is Component lComponent)
                {
                    CopyFields(lComponent, (Component)lPair.Value, lMap);
                }
            }
            if (lCopy.activeSelf)
            {
                Host.Awaken(lCopy);
            }
            return (T)lMap[pOriginal];
        }

        private static GameObject Clone(GameObject pSource, Transform pParent, Dictionary<object, object> pMap)
        {
            // Every copy keeps its source's name; Unity's Instantiate appends (Clone) to the
            // copied root's.
            GameObject lCopy = new GameObject(pSource.name, pSource.transform is RectTransform ? new[] { typeof(RectTransform) } : Type.EmptyTypes);
            lCopy.layer = pSource.layer;
            lCopy.activeSelfValue = pSource.activeSelf;
            lCopy.transform.SetParentQuiet(pParent);
            pMap[pSource] = lCopy;
            pMap[pSource.transform] = lCopy.transform;
            foreach (Component lComponent in pSource.components.Skip(1))
            {
                pMap[lComponent] = lCopy.Attach((Component)Activator.CreateInstance(lComponent.GetType(), true));
            }
            foreach (Transform lChild in pSource.transform.children)
            {
                Clone(lChild.gameObject, lCopy.transform, pMap);
            }
            return lCopy;
        }

        private static void CopyFields(Component pSource, Component pCopy, Dictionary<object, object> pMap)
        {
            for (Type lType = pSource.GetType(); lType != typeof(Component); lType = lType.BaseType)
            {
                foreach (FieldInfo lField in lType.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (!lField.IsInitOnly && (lField.IsPublic || lField.IsDefined(typeof(SerializeField))) && !typeof(System.Collections.IDictionary).IsAssignableFrom(lField.FieldType))
                    {
                        object lValue = lField.GetValue(pSource);
                        // Lists, arrays and plain serializable objects are shared with the
                        // original by reference, where Unity's serialized copy gives the clone its
                        // own.
                        lField.SetValue(pCopy, lValue != null && pMap.TryGetValue(lValue, out object lMapped) ? lMapped : lValue);
                    }
                }
            }
        }
    }

    public class GameObject : Object
    {
        internal static readonly List<GameObject> all = new List<GameObject>();
        internal readonly List<Component> components = new List<Component>();
        internal bool activeSelfValue = true;
        public int layer;

        public GameObject(string pName, params Type[] pComponents)
        {
            name = pName;
            // Of the component types passed, only RectTransform is used; Unity adds all of them.
            transform = (Transform)Attach(pComponents.Contains(typeof(RectTransform)) ? new RectTransform() : new Transform());
            all.Add(this);
        }

        public Transform transform { get; }
        public GameObject gameObject => this;
        public bool activeSelf => activeSelfValue;
        public bool activeInHierarchy => activeSelfValue && (transform.parent == null || transform.parent.gameObject.activeInHierarchy);

        public void SetActive(bool pValue)
        {
            bool lWasActive = activeInHierarchy;
            activeSelfValue = pValue;
            if (!lWasActive && activeInHierarchy)
            {
                Host.Awaken(this);
            }
            else if (lWasActive && !activeInHierarchy)
            {
                // Deactivating a GameObject ends its coroutines, as in Unity.
                Host.coroutines.RemoveAll(c => !c.owner.gameObject.activeInHierarchy);
            }
        }

        internal Component Attach(Component pComponent)
        {
            pComponent.gameObject = this;
            components.Add(pComponent);
            return pComponent;
        }

        public T AddComponent<T>() where T : Component, new()
        {
            T lComponent = (T)Attach(new T());
            if (activeInHierarchy && lComponent is MonoBehaviour lBehaviour)
            {
                Host.Awake(lBehaviour);
            }
            return lComponent;
        }

        public T GetComponent<T>() => components.OfType<T>().FirstOrDefault();

        // This object and its descendants, depth first, the parent before its children.
        internal IEnumerable<GameObject> Hierarchy(bool pIncludeInactive)
        {
            if (!pIncludeInactive && !activeInHierarchy)
            {
                yield break;
            }
            yield return this;
            foreach (Transform lChild in transform.children.ToList())
            {
                foreach (GameObject lObject in lChild.gameObject.Hierarchy(pIncludeInactive))
                {
                    yield return lObject;
                }
            }
        }

        public T[] GetComponentsInChildren<T>(bool pIncludeInactive = false) => Hierarchy(pIncludeInactive).SelectMany(o => o.components.OfType<T>()).ToArray();
    }

    public class Component : Object
    {
        public GameObject gameObject { get; internal set; }
        public Transform transform => gameObject.transform;

        public T GetComponent<T>() => gameObject.GetComponent<T>();
        /// <summary>
        /// Searches inactive children too, while Unity's GetComponentInChildren with no argument
        /// skips inactive objects.
        /// </summary>
        public T GetComponentInChildren<T>() => gameObject.GetComponentsInChildren<T>(true).FirstOrDefault();
        public T[] GetComponentsInChildren<T>(bool pIncludeInactive = false) => gameObject.GetComponentsInChildren<T>(pIncludeInactive);
    }

    public class MonoBehaviour : Component
    {
        internal bool awoken;
        internal bool started;

        public Coroutine StartCoroutine(IEnumerator pRoutine)
        {
            // Starts even on an inactive object, where Unity refuses and logs an error.
            Coroutine lCoroutine = new Coroutine(this, pRoutine);
            if (lCoroutine.Next())
            {
                Host.coroutines.Add(lCoroutine);
            }
            return lCoroutine;
        }

        public void StopCoroutine(Coroutine pCoroutine) => Host.coroutines.Remove(pCoroutine);
    }
}
