// Stand-in for Unity's Transform and RectTransform: the hierarchy, and Find that creates the
// objects the unwritten scene would have held (rule 1). Positions are kept, not rendered.
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public class Transform : Component, IEnumerable
    {
        internal Transform parentTransform;
        internal readonly List<Transform> children = new List<Transform>();

        public Vector3 localPosition { get; set; }
        /// <summary>World position: the parents' positions added up (rotation and scale are not applied).</summary>
        public Vector3 position
        {
            get => parentTransform == null ? localPosition : parentTransform.position + localPosition;
            set => localPosition = parentTransform == null ? value : value - parentTransform.position;
        }
        public Vector3 localEulerAngles { get; set; }
        /// <summary>World rotation as Euler angles: the parents' angles added up.</summary>
        public Vector3 eulerAngles
        {
            get => parentTransform == null ? localEulerAngles : parentTransform.eulerAngles + localEulerAngles;
            set => localEulerAngles = parentTransform == null ? value : value - parentTransform.eulerAngles;
        }
        /// <summary>Moves along the object's own axes (rotation is held, not applied).</summary>
        public void Translate(Vector3 translation) => localPosition += translation;
        public Vector3 localScale { get; set; } = Vector3.one;
        public Quaternion localRotation { get => Quaternion.Euler(localEulerAngles.x, localEulerAngles.y, localEulerAngles.z); set => localEulerAngles = value.eulerAngles; }
        /// <summary>World rotation: the parents' angles added up.</summary>
        public Quaternion rotation
        {
            get { var e = parentTransform == null ? Vector3.zero : parentTransform.rotation.eulerAngles; return Quaternion.Euler(e.x + localEulerAngles.x, e.y + localEulerAngles.y, e.z + localEulerAngles.z); }
        }
        /// <summary>Local to world point, as Unity's: the object's and its parents' scale, rotation and position.</summary>
        public Vector3 TransformPoint(Vector3 p)
        {
            p = localRotation * new Vector3(p.x * localScale.x, p.y * localScale.y, p.z * localScale.z) + localPosition;
            return parentTransform == null ? p : parentTransform.TransformPoint(p);
        }
        /// <summary>World to local point, the inverse of TransformPoint.</summary>
        public Vector3 InverseTransformPoint(Vector3 p)
        {
            Vector3 e = localEulerAngles;
            p = Quaternion.Euler(0, 0, -e.z) * (Quaternion.Euler(-e.x, 0, 0) * (Quaternion.Euler(0, -e.y, 0) * ((parentTransform == null ? p : parentTransform.InverseTransformPoint(p)) - localPosition)));
            return new Vector3(p.x / localScale.x, p.y / localScale.y, p.z / localScale.z);
        }

        public Transform parent
        {
            get => parentTransform;
            set => SetParent(value);
        }
        public int childCount => children.Count;
        /// <summary>The child at index; on a placeholder, missing children are created as the scene would have held them (rule 1).</summary>
        public Transform GetChild(int index)
        {
            while (gameObject.placeholder && children.Count <= index)
                new GameObject("Child" + children.Count) { placeholder = true }.transform.SetParent(this, false);
            return children[index];
        }
        public IEnumerator GetEnumerator() => children.ToArray().GetEnumerator();

        public void SetParent(Transform newParent) => SetParent(newParent, true);
        public void SetParent(Transform newParent, bool worldPositionStays)
        {
            if (newParent == parentTransform) return;
            bool was = gameObject.activeInHierarchy;
            if (parentTransform != null) parentTransform.children.Remove(this);
            else Engine.roots.Remove(gameObject);
            parentTransform = newParent;
            if (newParent != null) newParent.children.Add(this);
            else Engine.roots.Add(gameObject);
            Engine.ActiveChanged(gameObject, was);
        }

        /// <summary>The descendant at PATH; missing objects on the path are created as placeholders (rule 1).</summary>
        public Transform Find(string path)
        {
            Transform at = this;
            foreach (var part in path.Split('/'))
            {
                Transform next = null;
                foreach (var c in at.children)
                    if (c.gameObject.name == part && !c.destroyed) { next = c; break; }
                if (next == null)
                {
                    var go = new GameObject(part) { placeholder = true };
                    go.transform.SetParent(at, false);
                    next = go.transform;
                }
                at = next;
            }
            return at;
        }

        public void SetAsLastSibling() => Move(parentTransform?.children.Count - 1 ?? 0);
        public void SetAsFirstSibling() => Move(0);
        public int GetSiblingIndex() => parentTransform?.children.IndexOf(this) ?? 0;
        public void SetSiblingIndex(int index) => Move(index);
        void Move(int index)
        {
            if (parentTransform == null) return;
            var list = parentTransform.children;
            list.Remove(this);
            list.Insert(Mathf.Clamp(index, 0, list.Count), this);
        }
    }

    public sealed class RectTransform : Transform
    {
        public enum Edge { Left, Right, Top, Bottom }
        public Vector2 anchorMin { get; set; }
        public Vector2 anchorMax { get; set; }
        public Vector2 sizeDelta { get; set; }
        public Vector2 anchoredPosition { get; set; }
        public Rect rect => new Rect(-sizeDelta.x / 2, -sizeDelta.y / 2, sizeDelta.x, sizeDelta.y);
        public void SetInsetAndSizeFromParentEdge(Edge edge, float inset, float size)
        {
            sizeDelta = edge == Edge.Left || edge == Edge.Right ? new Vector2(size, sizeDelta.y) : new Vector2(sizeDelta.x, size);
        }
    }
}
