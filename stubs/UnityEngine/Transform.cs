// Stand-in for Unity's Transform: a hierarchy with local position, scale and rotation about z
// (the game is flat), world position through the parents, and Find by name or path.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public class Transform : Component, IEnumerable
    {
        internal readonly List<Transform> children = new List<Transform>();
        Transform _parent;
        public Vector3 localPosition;
        public Vector3 localScale = Vector3.one;
        public Vector3 localEulerAngles;

        public Transform parent
        {
            get => _parent;
            set => SetParent(value, true);
        }

        public void SetParent(Transform p) => SetParent(p, true);
        public void SetParent(Transform p, bool worldPositionStays)
        {
            if (p == _parent) return;
            Vector3 world = position, scale = lossyScale;
            bool was = gameObject.activeInHierarchy;
            _parent?.children.Remove(this);
            _parent = p;
            p?.children.Add(this);
            // Only world position and scale survive the move; the local angle stays, so under a
            // rotated parent the world angle changes, where Unity keeps the world rotation too.
            if (worldPositionStays)
            {
                position = world;
                Vector3 ps = p == null ? Vector3.one : p.lossyScale;
                localScale = new Vector3(Div(scale.x, ps.x), Div(scale.y, ps.y), Div(scale.z, ps.z));
            }
            Engine.ActiveChanged(gameObject, was);
        }

        static float Div(float a, float b) => b == 0 ? a : a / b;

        public Transform root => _parent == null ? this : _parent.root;
        public int childCount => children.Count;
        public Transform GetChild(int i) => children[i];
        public IEnumerator GetEnumerator() => children.ToList().GetEnumerator();
        public bool IsChildOf(Transform p)
        {
            for (Transform t = this; t != null; t = t._parent) if (t == p) return true;
            return false;
        }
        public void DetachChildren() { foreach (Transform c in children.ToList()) c.SetParent(null); }
        public int GetSiblingIndex() => _parent == null ? 0 : _parent.children.IndexOf(this);

        float worldAngle => (_parent == null ? 0 : _parent.worldAngle) + localEulerAngles.z;

        public Vector3 lossyScale => _parent == null ? localScale : Vector3.Scale(_parent.lossyScale, localScale);

        static Vector3 Rotate(Vector3 v, float degrees)
        {
            if (degrees == 0) return v;
            float r = degrees * Mathf.Deg2Rad, c = Mathf.Cos(r), s = Mathf.Sin(r);
            return new Vector3(v.x * c - v.y * s, v.x * s + v.y * c, v.z);
        }

        public Vector3 TransformPoint(Vector3 p) => position + Rotate(Vector3.Scale(p, lossyScale), worldAngle);
        public Vector3 InverseTransformPoint(Vector3 p)
        {
            Vector3 v = Rotate(p - position, -worldAngle), s = lossyScale;
            return new Vector3(Div(v.x, s.x), Div(v.y, s.y), Div(v.z, s.z));
        }

        public Vector3 position
        {
            get => _parent == null ? localPosition : _parent.TransformPoint(localPosition);
            set => localPosition = _parent == null ? value : _parent.InverseTransformPoint(value);
        }

        public Vector3 eulerAngles
        {
            get => new Vector3(localEulerAngles.x, localEulerAngles.y, worldAngle);
            set => localEulerAngles = new Vector3(value.x, value.y, value.z - (_parent == null ? 0 : _parent.worldAngle));
        }
        public Quaternion localRotation { get => Quaternion.Euler(localEulerAngles); set => localEulerAngles = value.eulerAngles; }
        public Quaternion rotation { get => Quaternion.Euler(eulerAngles); set => eulerAngles = value.eulerAngles; }

        /// <summary>
        /// Adds straight to the local position; Unity's default moves along the object's own
        /// rotated axes in world space.
        /// </summary>
        public void Translate(Vector3 v) { localPosition += v; }
        public void Translate(float x, float y, float z) { localPosition += new Vector3(x, y, z); }
        public void Rotate(Vector3 euler) { localEulerAngles += euler; }
        public void Rotate(float x, float y, float z) { localEulerAngles += new Vector3(x, y, z); }

        /// <summary>A child by name, or a path of names; on a placeholder a missing one is made blank.</summary>
        public Transform Find(string path)
        {
            Transform t = this;
            foreach (string part in path.Split('/'))
            {
                Transform next = t.children.FirstOrDefault(c => c.gameObject.name == part && !c.destroyed);
                if (next == null && t.gameObject.placeholder) next = Engine.MakeBlankChild(t, part).transform;
                if (next == null) return null;
                t = next;
            }
            return t;
        }
        public Transform FindChild(string path) => Find(path);
    }
}
