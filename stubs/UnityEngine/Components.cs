// Stand-in for the Unity engine (UnityEngine.dll), for running the project without Unity:
// Transform, RectTransform, Camera, Canvas, CanvasGroup and the plain assets (Sprite, Texture, Material, Shader).
using System.Collections.Generic;
using System.IO;

namespace UnityEngine
{
    public class Transform : Component
    {
        internal Transform _parent;
        internal readonly List<Transform> children = new List<Transform>();
        Vector3 _localPosition, _localScale = Vector3.one;
        Quaternion _localRotation = Quaternion.identity;
        internal Transform() { }

        public Transform parent { get => _parent; set => SetParent(value); }
        public void SetParent(Transform parent) => SetParent(parent, true);
        public void SetParent(Transform parent, bool worldPositionStays)
        {
            if (ReferenceEquals(parent, _parent)) return;
            Vector3 pos = position, scale = lossyScale;
            Quaternion rot = rotation;
            Scene.ChangeHierarchy(gameObject, () =>
            {
                _parent?.children.Remove(this);
                _parent = parent;
                parent?.children.Add(this);
                if (!worldPositionStays) return;
                position = pos;
                rotation = rot;
                var ps = parent is null ? Vector3.one : parent.lossyScale;
                localScale = new Vector3(Div(scale.x, ps.x), Div(scale.y, ps.y), Div(scale.z, ps.z));
            });
        }

        public virtual Vector3 localPosition { get => _localPosition; set => _localPosition = value; }
        public Quaternion localRotation { get => _localRotation; set => _localRotation = value; }
        public Vector3 localScale { get => _localScale; set => _localScale = value; }
        public Vector3 localEulerAngles { get => _localRotation.eulerAngles; set => _localRotation = Quaternion.Euler(value.x, value.y, value.z); }
        public Quaternion rotation
        {
            get => _parent is null ? _localRotation : _parent.rotation * _localRotation;
            set => _localRotation = _parent is null ? value : Quaternion.Inverse(_parent.rotation) * value;
        }
        public Vector3 lossyScale => _parent is null ? _localScale : Vector3.Scale(_parent.lossyScale, _localScale);
        public Vector3 position
        {
            get => _parent is null ? localPosition : _parent.TransformPoint(localPosition);
            set => localPosition = _parent is null ? value : _parent.InverseTransformPoint(value);
        }
        internal Vector3 TransformPoint(Vector3 p) => position + rotation * Vector3.Scale(lossyScale, p);
        internal Vector3 InverseTransformPoint(Vector3 p)
        {
            Vector3 s = lossyScale, v = Quaternion.Inverse(rotation) * (p - position);
            return new Vector3(Div(v.x, s.x), Div(v.y, s.y), Div(v.z, s.z));
        }
        static float Div(float a, float b) => b == 0f ? 0f : a / b;

        public int childCount => children.Count;
        public Transform GetChild(int index) => children[index];
        public void SetAsFirstSibling() => MoveInSiblings(0);
        public void SetAsLastSibling() => MoveInSiblings(-1);
        void MoveInSiblings(int index)
        {
            if (_parent is null) return;
            _parent.children.Remove(this);
            _parent.children.Insert(index < 0 ? _parent.children.Count : index, this);
        }
        public void Rotate(float xAngle, float yAngle, float zAngle) => _localRotation = _localRotation * Quaternion.Euler(xAngle, yAngle, zAngle);

        internal virtual void CopyFrom(Transform t)
        {
            _localPosition = t._localPosition;
            _localRotation = t._localRotation;
            _localScale = t._localScale;
        }
    }

    // Plain 2D rect math as Unity does it; nothing is laid out or drawn. anchoredPosition is the
    // stored value, localPosition follows from it and the parent's rect.
    public sealed class RectTransform : Transform
    {
        Vector2 _anchorMin = new Vector2(0.5f, 0.5f), _anchorMax = new Vector2(0.5f, 0.5f), _pivot = new Vector2(0.5f, 0.5f);
        Vector2 _sizeDelta = new Vector2(100f, 100f), _anchoredPosition;
        float _z;
        internal RectTransform() { }

        Vector2 AnchorReference()
        {
            if (!(_parent is RectTransform p)) return Vector2.zero;
            Rect pr = p.rect;
            return pr.min + Vector2.Scale(pr.size, Vector2.Lerp(_anchorMin, _anchorMax, _pivot));
        }
        public override Vector3 localPosition
        {
            get { var a = AnchorReference() + _anchoredPosition; return new Vector3(a.x, a.y, _z); }
            set { _anchoredPosition = new Vector2(value.x, value.y) - AnchorReference(); _z = value.z; }
        }
        public Rect rect
        {
            get
            {
                Vector2 parentSize = _parent is RectTransform p ? p.rect.size : Vector2.zero;
                Vector2 size = Vector2.Scale(parentSize, _anchorMax - _anchorMin) + _sizeDelta;
                return new Rect(-_pivot.x * size.x, -_pivot.y * size.y, size.x, size.y);
            }
        }
        public Vector2 anchoredPosition { get => _anchoredPosition; set => _anchoredPosition = value; }
        public Vector3 anchoredPosition3D
        {
            get => new Vector3(_anchoredPosition.x, _anchoredPosition.y, _z);
            set { _anchoredPosition = new Vector2(value.x, value.y); _z = value.z; }
        }
        public Vector2 anchorMin { get => _anchorMin; set => _anchorMin = value; }
        public Vector2 anchorMax { get => _anchorMax; set => _anchorMax = value; }
        public Vector2 pivot { get => _pivot; set => _pivot = value; }
        public Vector2 sizeDelta { get => _sizeDelta; set => _sizeDelta = value; }
        public Vector2 offsetMin
        {
            get => _anchoredPosition - Vector2.Scale(_sizeDelta, _pivot);
            set
            {
                Vector2 offset = value - offsetMin;
                _sizeDelta -= offset;
                _anchoredPosition += Vector2.Scale(offset, Vector2.one - _pivot);
            }
        }
        public Vector2 offsetMax
        {
            get => _anchoredPosition + Vector2.Scale(_sizeDelta, Vector2.one - _pivot);
            set
            {
                Vector2 offset = value - offsetMax;
                _sizeDelta += offset;
                _anchoredPosition += Vector2.Scale(offset, _pivot);
            }
        }

        internal override void CopyFrom(Transform t)
        {
            base.CopyFrom(t);
            if (!(t is RectTransform r)) return;
            _anchorMin = r._anchorMin; _anchorMax = r._anchorMax; _pivot = r._pivot;
            _sizeDelta = r._sizeDelta; _anchoredPosition = r._anchoredPosition; _z = r._z;
        }
    }

    public class Camera : Behaviour
    {
        /// <summary>
        /// This stub returns whichever Camera FindObjectOfType finds, with no check of tag or
        /// enabled state, unlike Unity, which returns the first enabled camera tagged MainCamera.
        /// </summary>
        public static Camera main => (Camera)Object.FindObjectOfType(typeof(Camera));
    }

    public enum RenderMode { ScreenSpaceOverlay = 0 }

    public sealed class Canvas : Behaviour
    {
        [field: SerializeField] public bool overrideSorting { get; set; }
        [field: SerializeField] public int sortingOrder { get; set; }
        [field: SerializeField] public RenderMode renderMode { get; set; }
        public Canvas rootCanvas
        {
            get
            {
                Canvas root = this;
                for (var t = transform._parent; !(t is null); t = t._parent)
                    if (t.GetComponent<Canvas>() is Canvas c) root = c;
                return root;
            }
        }
    }

    public sealed class CanvasGroup : Behaviour
    {
        [field: SerializeField] public float alpha { get; set; } = 1f;
        [field: SerializeField] public bool interactable { get; set; } = true;
    }

    // Assets: the art is missing, so these are blank.
    public class Texture : Object
    {
        internal static readonly Texture White = new Texture { name = "UnityWhite" };
        internal Texture() { }
        /// <summary>
        /// Every texture in this stub reports 100 by 100 pixels, and so every Sprite.rect is (0, 0,
        /// 100, 100), unlike Unity, which gives the asset's real size.
        /// </summary>
        public virtual int width => 100;
        public virtual int height => 100;
    }

    public sealed class Sprite : Object
    {
        internal Sprite() { }
        internal Sprite(string name) { this.name = name; texture.name = name; }
        public Texture texture { get; } = new Texture();
        public Rect rect => new Rect(0f, 0f, texture.width, texture.height);
    }

    public sealed class Shader : Object
    {
        internal Shader() { }
    }

    public class Material : Object
    {
        Dictionary<string, float> floats = new Dictionary<string, float>();
        internal Material() { }
        public Color color { get; set; } = Color.white;
        public Shader shader { get; set; } = new Shader { name = "UI/Default" }; // a material always has one
        public void SetFloat(string name, float value) => floats[name] = value;
        internal override Object CloneAsset()
        {
            var m = (Material)base.CloneAsset();
            m.floats = new Dictionary<string, float>(floats);
            return m;
        }
    }

    /// <summary>
    /// Unlike Unity, which returns null when no asset is at the path, Load here returns a new
    /// Sprite for any path, and null for any other type even where Unity would find an asset.
    /// </summary>
    public static class Resources
    {
        // Only sprites are asked for; the art is missing, so a blank Sprite carrying the asked name.
        public static T Load<T>(string path) where T : Object
            => typeof(T) == typeof(Sprite) ? (T)(Object)new Sprite(Path.GetFileName(path)) : null;
    }
}
