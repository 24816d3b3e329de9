// Stand-in for UnityEngine.Transform and RectTransform: the hierarchy with local and world position,
// rotation and scale. Own code.
using System.Collections.Generic;

namespace UnityEngine
{
    public enum Space { World, Self }

    /// <summary>
    /// This stub has no IEnumerable over the children, unlike Unity's Transform, so a foreach over
    /// a transform will not compile here; use childCount and GetChild instead.
    /// </summary>
    public class Transform : Component
    {
        Vector3 local_position;
        Quaternion local_rotation = Quaternion.identity;
        Vector3 local_scale = Vector3.one;
        Transform parent_;
        internal List<Transform> children = new List<Transform>();

        public Vector3 localPosition { get => local_position; set => local_position = value; }
        public Quaternion localRotation { get => local_rotation; set => local_rotation = value; }
        public Vector3 localScale { get => local_scale; set => local_scale = value; }
        public Vector3 localEulerAngles { get => local_rotation.eulerAngles; set => local_rotation = Quaternion.Euler(value); }

        public Vector3 position
        {
            get => parent_ == null ? local_position : parent_.TransformPoint(local_position);
            set => local_position = parent_ == null ? value : parent_.InverseTransformPoint(value);
        }
        public Quaternion rotation
        {
            get => parent_ == null ? local_rotation : parent_.rotation * local_rotation;
            set => local_rotation = parent_ == null ? value : Quaternion.Inverse(parent_.rotation) * value;
        }
        public Vector3 eulerAngles { get => rotation.eulerAngles; set => rotation = Quaternion.Euler(value); }
        public Vector3 lossyScale => parent_ == null ? local_scale : Vector3.Scale(parent_.lossyScale, local_scale);

        public Vector3 forward => rotation * Vector3.forward;
        public Vector3 right => rotation * Vector3.right;
        public Vector3 up => rotation * Vector3.up;

        public Vector3 TransformPoint(Vector3 point) => position + rotation * Vector3.Scale(lossyScale, point);
        public Vector3 InverseTransformPoint(Vector3 point)
        {
            Vector3 local = Quaternion.Inverse(rotation) * (point - position);
            Vector3 scale = lossyScale;
            return new Vector3(local.x / scale.x, local.y / scale.y, local.z / scale.z);
        }

        public Transform parent { get => parent_; set => SetParent(value, true); }
        public Transform root => parent_ == null ? this : parent_.root;
        public int childCount => children.Count;
        public Transform GetChild(int index) => children[index];

        public void SetParent(Transform parent) => SetParent(parent, true);
        public void SetParent(Transform parent, bool worldPositionStays)
        {
            Vector3 world_position = position;
            Quaternion world_rotation = rotation;
            Vector3 world_scale = lossyScale;
            parent_?.children.Remove(this);
            parent_ = parent;
            parent_?.children.Add(this);
            if (!worldPositionStays) return;
            position = world_position;
            rotation = world_rotation;
            Vector3 parent_scale = parent_ == null ? Vector3.one : parent_.lossyScale;
            local_scale = new Vector3(world_scale.x / parent_scale.x, world_scale.y / parent_scale.y, world_scale.z / parent_scale.z);
        }

        public void Rotate(float xAngle, float yAngle, float zAngle) => Rotate(new Vector3(xAngle, yAngle, zAngle), Space.Self);
        public void Rotate(Vector3 eulers, Space relativeTo = Space.Self)
        {
            if (relativeTo == Space.Self) local_rotation = local_rotation * Quaternion.Euler(eulers);
            else rotation = Quaternion.Euler(eulers) * rotation;
        }
    }

    /// <summary>
    /// The body is empty: there are no anchors, pivot, sizeDelta or rect, which Unity's
    /// RectTransform has, so only the inherited Transform members work.
    /// </summary>
    public class RectTransform : Transform
    {
    }
}
