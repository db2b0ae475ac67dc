// Stand-in for Unity's object model (UnityEngine.Object, GameObject, Component, Behaviour,
// ScriptableObject): names, the scene's hierarchy, activation, components, destruction at the end
// of the frame, Unity's null comparison of destroyed objects and Instantiate's copy of a hierarchy.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine {
  public class Object {
    string objectName = string.Empty;
    internal bool destroyed;

    public virtual string name { get { return objectName; } set { objectName = value; } }
    public HideFlags hideFlags { get; set; }

    public static bool operator ==(Object a, Object b) {
      if (a is null && b is null) return true;
      if (b is null) return a.destroyed;
      if (a is null) return b.destroyed;
      return ReferenceEquals(a, b);
    }

    public static bool operator !=(Object a, Object b) { return !(a == b); }
    public static implicit operator bool(Object o) { return o != null; }
    /// <summary>
    /// Equals compares references only, so a destroyed object here is not Equals(null), unlike
    /// Unity, where Equals treats a destroyed object as equal to null just as == does.
    /// </summary>
    public override bool Equals(object other) { return ReferenceEquals(this, other); }
    public override int GetHashCode() { return base.GetHashCode(); }

    /// <summary>Takes effect at the end of the frame.</summary>
    public static void Destroy(Object obj) {
      if (obj is null) return;
      if (!Scene.live) { Scene.DestroyNow(obj); return; }
      if (!Scene.pendingDestroy.Contains(obj)) Scene.pendingDestroy.Add(obj);
    }

    public static T Instantiate<T>(T original) where T : Object {
      return (T)Scene.Clone(original, null, false, null);
    }

    public static T Instantiate<T>(T original, Transform parent) where T : Object {
      return (T)Scene.Clone(original, parent, false, null);
    }

    public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation, Transform parent) where T : Object {
      return (T)Scene.Clone(original, parent, true, Tuple.Create(position, rotation));
    }
  }

  public class ScriptableObject : Object { }

  public sealed class GameObject : Object {
    [NonSerialized] internal readonly List<Component> components = new List<Component>();
    internal bool activeSelf = true;
    internal bool isAsset;
    public string tag = "Untagged";

    public GameObject(string name, params Type[] components) {
      this.name = name;
      Attach(Array.IndexOf(components, typeof(RectTransform)) >= 0 ? new RectTransform() : new Transform());
      Scene.roots.Add(this);
      foreach (Type type in components)
        if (type != typeof(RectTransform) && type != typeof(Transform)) AddComponent(type);
    }

    internal GameObject(bool bare) { }

    internal Component Attach(Component c) {
      c.owner = this;
      components.Add(c);
      return c;
    }

    public Transform transform { get { return (Transform)components[0]; } }
    public GameObject gameObject { get { return this; } }

    public bool activeInHierarchy {
      get { return activeSelf && !destroyed && (transform.parent is null || transform.parent.gameObject.activeInHierarchy); }
    }

    internal bool live { get { return Scene.live && !isAsset && !destroyed; } }

    public void SetActive(bool value) {
      if (activeSelf == value) return;
      bool was = activeInHierarchy;
      activeSelf = value;
      Scene.ActivityChanged(this, was);
    }

    public T AddComponent<T>() where T : Component { return (T)AddComponent(typeof(T)); }

    internal Component AddComponent(Type type) {
      Component c = Attach((Component)Activator.CreateInstance(type, true));
      if (live && activeInHierarchy && c is MonoBehaviour b) b.DoAwake();
      return c;
    }

    public T GetComponent<T>() {
      foreach (Component c in components)
        if (c is T t && !c.destroyed) return t;
      return default(T);
    }

    public T GetComponentInChildren<T>() {
      return GetComponentsInChildren<T>().FirstOrDefault();
    }

    public T[] GetComponentsInChildren<T>() {
      var found = new List<T>();
      foreach (GameObject go in Scene.Walk(this))
        if (go.activeInHierarchy || (go.isAsset && go.activeSelf))
          foreach (Component c in go.components)
            if (c is T t && !c.destroyed) found.Add(t);
      return found.ToArray();
    }

    /// <summary>
    /// This stub matches only a whole name, while Unity's Find also accepts hierarchy paths
    /// separated by '/'.
    /// </summary>
    public static GameObject Find(string name) {
      return Scene.AllLive().FirstOrDefault(go => go.name == name && go.activeInHierarchy);
    }

    /// <summary>
    /// An undefined tag gives null in this stub, unlike Unity, which throws a UnityException for a
    /// tag not defined in the Tag Manager.
    /// </summary>
    public static GameObject FindGameObjectWithTag(string tag) {
      return Scene.AllLive().FirstOrDefault(go => go.tag == tag && go.activeInHierarchy);
    }
  }

  public class Component : Object {
    [NonSerialized] internal GameObject owner;

    public override string name { get { return owner.name; } set { owner.name = value; } }
    public GameObject gameObject { get { return owner; } }
    public Transform transform { get { return owner.transform; } }
    public string tag { get { return owner.tag; } }

    public T GetComponent<T>() { return owner.GetComponent<T>(); }
    public T GetComponentInChildren<T>() { return owner.GetComponentInChildren<T>(); }
    public T[] GetComponentsInChildren<T>() { return owner.GetComponentsInChildren<T>(); }
  }

  public class Behaviour : Component {
    public bool enabled { get; set; } = true;
  }
}
