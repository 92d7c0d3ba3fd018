// Stand-in for the Unity engine (library): Transform and RectTransform. Positions, scale and sizes are plain values.
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public class Transform : Component, IEnumerable
    {
        internal Transform parentValue;
        internal readonly List<Transform> children = new List<Transform>();
        [SerializeField] Vector3 localPositionValue;
        [SerializeField] Vector3 localScaleValue = new Vector3(1, 1, 1);

        public Vector3 localPosition { get { return localPositionValue; } set { localPositionValue = value; } }
        public Vector3 localScale { get { return localScaleValue; } set { localScaleValue = value; } }
        public Vector3 position
        {
            // World position is only the sum of local positions up the parent chain, so a parent's
            // scale and rotation are ignored here, unlike Unity, which applies the parent's whole
            // transform.
            get { return parentValue == null ? localPositionValue : parentValue.position + localPositionValue; }
            set { localPositionValue = parentValue == null ? value : value - parentValue.position; }
        }

        public Transform parent { get { return parentValue; } set { SetParent(value); } }

        public int childCount { get { return children.Count; } }

        public Transform GetChild(int index)
        {
            // On a placeholder object, an index past the end calls Placeholders.Child until that
            // index exists, where Unity throws for an out-of-range child index.
            while (gameObject.placeholder && children.Count <= index)
                Placeholders.Child(gameObject, "Child" + children.Count, null);
            return children[index];
        }

        /// <summary>A direct child by name (inactive ones included), or a path of names.</summary>
        public Transform Find(string n)
        {
            Transform t = this;
            foreach (var part in n.Split('/'))
            {
                t = t.children.FirstOrDefault(c => c.name == part);
                if (t == null) return null;
            }
            return t;
        }

        public void SetParent(Transform p) { SetParent(p, true); }

        public void SetParent(Transform p, bool worldPositionStays)
        {
            if (p == parentValue) return;
            bool was = gameObject.activeInHierarchy;
            Vector3 world = position;
            if (parentValue != null) parentValue.children.Remove(this);
            else if (gameObject.scene != null) gameObject.scene.roots.Remove(gameObject);
            parentValue = p;
            if (p != null)
            {
                p.children.Add(this);
                gameObject.scene = null;
            }
            else
            {
                gameObject.scene = Engine.ActiveScene;
                Engine.ActiveScene.roots.Add(gameObject);
            }
            if (worldPositionStays) position = world;
            Engine.HierarchyChanged(gameObject, was);
        }

        List<Transform> Siblings { get { return parentValue != null ? parentValue.children : null; } }

        public void SetAsFirstSibling()
        {
            var s = Siblings;
            if (s == null) return;
            s.Remove(this);
            s.Insert(0, this);
        }

        public IEnumerator GetEnumerator() { return children.ToList().GetEnumerator(); }

        internal T GetComponentInParentImpl<T>()
        {
            for (Transform t = this; t != null; t = t.parentValue)
            {
                var c = t.gameObject.components.OfType<T>().FirstOrDefault();
                if (c != null) return c;
            }
            return default(T);
        }

        public new T GetComponentInParent<T>() { return GetComponentInParentImpl<T>(); }

        public new T[] GetComponentsInChildren<T>(bool includeInactive)
        {
            var list = new List<T>();
            Collect(this, list, includeInactive);
            return list.ToArray();
        }

        static void Collect<T>(Transform t, List<T> list, bool includeInactive)
        {
            if (!includeInactive && !t.gameObject.activeSelf) return;
            list.AddRange(t.gameObject.components.OfType<T>());
            foreach (var c in t.children) Collect(c, list, includeInactive);
        }

    }

    public class RectTransform : Transform
    {
        [SerializeField] Vector2 sizeDeltaValue = new Vector2(100, 100);
        [SerializeField] Vector2 offsetMinValue, offsetMaxValue;

        /// <summary>
        /// sizeDelta, offsetMin and offsetMax are independent values in this stub, while in Unity
        /// setting the offsets changes sizeDelta and the reverse.
        /// </summary>
        public Vector2 sizeDelta { get { return sizeDeltaValue; } set { sizeDeltaValue = value; } }
        public Vector2 offsetMin { get { return offsetMinValue; } set { offsetMinValue = value; } }
        public Vector2 offsetMax { get { return offsetMaxValue; } set { offsetMaxValue = value; } }
    }
}
