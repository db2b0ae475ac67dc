// Stand-in for Unity's Transform and RectTransform: local position, rotation and scale composed
// through the parents, the children in sibling order, and the UI rect values.
using System;
using System.Collections.Generic;

namespace UnityEngine {
  /// <summary>
  /// Keeps each transform's local position, rotation and scale and builds the world values by
  /// walking up the parents. SetParent moves a transform between its parent's child list and the
  /// scene roots, and Find matches children by name, skipping destroyed objects.
  /// </summary>
  public class Transform : Component {
    [NonSerialized] internal Transform parentTransform;
    [NonSerialized] internal readonly List<Transform> children = new List<Transform>();
    internal Vector3 localPos;
    internal Quaternion localRot = Quaternion.identity;
    internal Vector3 localScl = Vector3.one;

    public Transform parent { get { return parentTransform; } }
    public int childCount { get { return children.Count; } }

    public Vector3 localPosition { get { return localPos; } set { localPos = value; } }
    public Quaternion localRotation { get { return localRot; } set { localRot = value; } }
    public Vector3 localScale { get { return localScl; } set { localScl = value; } }
    public Vector3 localEulerAngles { get { return localRot.eulerAngles; } set { localRot = Quaternion.Euler(value.x, value.y, value.z); } }

    public Vector3 lossyScale {
      get { return parentTransform is null ? localScl : Vector3.Scale(parentTransform.lossyScale, localScl); }
    }

    public Quaternion rotation {
      get { return parentTransform is null ? localRot : parentTransform.rotation * localRot; }
      set { localRot = parentTransform is null ? value : Quaternion.Inverse(parentTransform.rotation) * value; }
    }

    public Vector3 eulerAngles { get { return rotation.eulerAngles; } set { rotation = Quaternion.Euler(value.x, value.y, value.z); } }

    public Vector3 position {
      get { return parentTransform is null ? localPos : parentTransform.TransformPoint(localPos); }
      set { localPos = parentTransform is null ? value : parentTransform.InverseTransformPoint(value); }
    }

    internal Vector3 TransformPoint(Vector3 local) {
      return position + rotation * Vector3.Scale(lossyScale, local);
    }

    internal Vector3 InverseTransformPoint(Vector3 world) {
      Vector3 s = lossyScale;
      Vector3 p = Quaternion.Inverse(rotation) * (world - position);
      return new Vector3(s.x == 0 ? 0 : p.x / s.x, s.y == 0 ? 0 : p.y / s.y, s.z == 0 ? 0 : p.z / s.z);
    }

    public void SetParent(Transform newParent, bool worldPositionStays) {
      Vector3 pos = position;
      Quaternion rot = rotation;
      bool wasActive = gameObject.activeInHierarchy;
      if (parentTransform is null) Scene.roots.Remove(gameObject); else parentTransform.children.Remove(this);
      parentTransform = newParent;
      if (newParent is null) Scene.roots.Add(gameObject); else newParent.children.Add(this);
      if (worldPositionStays) { position = pos; rotation = rot; }
      Scene.ActivityChanged(gameObject, wasActive);
    }

    /// <summary>Direct children by name; a path such as "Panel/Confirm" goes down one level a part.</summary>
    public Transform Find(string path) {
      Transform current = this;
      foreach (string part in path.Split('/')) {
        current = current.children.Find(c => c.name == part && !c.gameObject.destroyed);
        if (current is null) return null;
      }
      return current;
    }

    public Transform GetChild(int index) { return children[index]; }

    List<Transform> Siblings { get { return parentTransform is null ? null : parentTransform.children; } }

    /// <summary>
    /// A transform with no parent is left where it is in this stub, whereas Unity also reorders
    /// root objects within their scene.
    /// </summary>
    public void SetSiblingIndex(int index) {
      List<Transform> siblings = Siblings;
      if (siblings is null) return;
      siblings.Remove(this);
      siblings.Insert(Math.Max(0, Math.Min(index, siblings.Count)), this);
    }

    public void SetAsFirstSibling() { SetSiblingIndex(0); }
    public void SetAsLastSibling() { SetSiblingIndex(int.MaxValue); }

    public void Rotate(Vector3 eulers) {
      localRot = localRot * Quaternion.Euler(eulers.x, eulers.y, eulers.z);
    }
  }

  public class RectTransform : Transform {
    public Vector2 sizeDelta { get; set; } = new Vector2(100, 100);
    public Vector2 anchoredPosition { get; set; }
  }
}
