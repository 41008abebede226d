// A stand-in for Unity's Transform and RectTransform: a child's world position is its parent's plus
// its local one; rotation and scale are kept per object and do not compose through parents.
using System.Collections.Generic;

namespace UnityEngine
{
    public class Transform : Component
    {
        [SerializeField] private Vector3 _localPosition;
        [SerializeField] private Quaternion _rotation = Quaternion.identity;
        [SerializeField] private Vector3 _localScale = Vector3.one;
        private Transform _parent;
        internal readonly List<Transform> children = new List<Transform>();

        public Vector3 localPosition { get => _localPosition; set => _localPosition = value; }
        public Vector3 position
        {
            get => _parent == null ? _localPosition : _parent.position + _localPosition;
            set => _localPosition = _parent == null ? value : value - _parent.position;
        }
        public Quaternion rotation { get => _rotation; set => _rotation = value; }
        public Vector3 localScale { get => _localScale; set => _localScale = value; }
        public Vector3 forward => _rotation * Vector3.forward;
        public int childCount => children.Count;
        public Transform GetChild(int pIndex) => children[pIndex];

        // Setting the parent keeps the world position; an object that becomes active awakes.
        public Transform parent
        {
            get => _parent;
            set
            {
                Vector3 lPosition = position;
                bool lWasActive = gameObject.activeInHierarchy;
                SetParentQuiet(value);
                position = lPosition;
                if (!lWasActive && gameObject.activeInHierarchy)
                {
                    Host.Awaken(gameObject);
                }
            }
        }

        internal void SetParentQuiet(Transform pParent)
        {
            _parent?.children.Remove(this);
            _parent = pParent;
            pParent?.children.Add(this);
        }

        public void Rotate(Vector3 pAxis, float pAngle) => _rotation = _rotation * Quaternion.AngleAxis(pAngle, pAxis);
        public void Rotate(Vector3 pEulers) => _rotation = _rotation * Quaternion.Euler(pEulers.x, pEulers.y, pEulers.z);
    }

    public class RectTransform : Transform
    {
        public Vector2 anchoredPosition;
        public Vector2 sizeDelta;
    }
}
