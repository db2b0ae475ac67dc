// Stand-in for the loaded Unity scene: its root objects, waking objects as they become active,
// deferred destruction, and the copy that Instantiate makes of a hierarchy.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine.Events;

namespace UnityEngine {
  internal static class Scene {
    internal static List<GameObject> roots = new List<GameObject>();
    internal static bool live;
    internal static List<Object> pendingDestroy = new List<Object>();

    internal static IEnumerable<GameObject> Walk(GameObject root) {
      yield return root;
      foreach (Transform child in root.transform.children.ToArray())
        foreach (GameObject go in Walk(child.gameObject)) yield return go;
    }

    internal static List<GameObject> AllLive() {
      return roots.ToArray().Where(r => !r.isAsset && !r.destroyed).SelectMany(Walk).ToList();
    }

    /// <summary>
    /// After a change of active flag or parent: a hierarchy that went inactive stops its
    /// coroutines, one that became active in the live scene wakes.
    /// </summary>
    internal static void ActivityChanged(GameObject go, bool wasActive) {
      if (wasActive && !go.activeInHierarchy) {
        foreach (MonoBehaviour b in Walk(go).SelectMany(each => each.components.OfType<MonoBehaviour>()).ToList()) b.StopAllCoroutines();
      } else if (!wasActive && go.activeInHierarchy && go.live) {
        AwakeHierarchy(go);
      }
    }

    /// <summary>Wakes every component of the active objects in the hierarchy, parents first.</summary>
    internal static void AwakeHierarchy(GameObject root) {
      foreach (GameObject go in Walk(root).ToList())
        foreach (MonoBehaviour b in go.components.OfType<MonoBehaviour>().ToList())
          if (go.activeInHierarchy && !b.destroyed) b.DoAwake();
    }

    internal static void DestroyPending() {
      while (pendingDestroy.Count > 0) {
        Object[] batch = pendingDestroy.ToArray();
        pendingDestroy.Clear();
        foreach (Object obj in batch) DestroyNow(obj);
      }
    }

    internal static void DestroyNow(Object obj) {
      if (obj.destroyed) return;
      if (obj is GameObject go) {
        foreach (GameObject each in Walk(go).ToList()) {
          foreach (Component c in each.components.ToList()) DestroyComponent(c);
          each.destroyed = true;
        }
        Transform parent = go.transform.parentTransform;
        if (parent is null) roots.Remove(go); else parent.children.Remove(go.transform);
      } else if (obj is Component c) {
        DestroyComponent(c);
        c.gameObject.components.Remove(c);
      } else {
        obj.destroyed = true;
      }
    }

    static void DestroyComponent(Component c) {
      if (c is MonoBehaviour b) {
        b.StopAllCoroutines();
        if (b.awoken && live) Messages.Send(b, "OnDestroy");
      }
      c.destroyed = true;
    }

    /// <summary>
    /// Copies a GameObject's hierarchy, or the hierarchy around a component: a fresh instance of
    /// each component with its serialized fields copied, and references into the copied hierarchy
    /// pointing at the copies. The copy wakes at once when it is active.
    /// </summary>
    internal static Object Clone(Object original, Transform parent, bool placed, Tuple<Vector3, Quaternion> pose) {
      GameObject source = original as GameObject ?? (original as Component)?.gameObject;
      if (source is null) {
        Object copy = (Object)typeof(object).GetMethod("MemberwiseClone", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(original, null);
        copy.destroyed = false;
        return copy;
      }
      var map = new Dictionary<Object, Object>();
      GameObject root = CopyObjects(source, map);
      foreach (var pair in map.ToList())
        if (pair.Key is Component from) CopyFields(from, (Component)pair.Value, map);
      root.name = source.name + "(Clone)";
      roots.Add(root);
      if (parent != null) root.transform.SetParent(parent, false);
      if (pose != null) {
        root.transform.position = pose.Item1;
        root.transform.rotation = pose.Item2;
      }
      if (root.live && root.activeInHierarchy) AwakeHierarchy(root);
      return map[original];
    }

    static GameObject CopyObjects(GameObject source, Dictionary<Object, Object> map) {
      var copy = new GameObject(true) { name = source.name, tag = source.tag, activeSelf = source.activeSelf };
      map[source] = copy;
      foreach (Component c in source.components)
        if (!c.destroyed) map[c] = copy.Attach((Component)Activator.CreateInstance(c.GetType(), true));
      foreach (Transform child in source.transform.children) {
        GameObject childCopy = CopyObjects(child.gameObject, map);
        childCopy.transform.parentTransform = copy.transform;
        copy.transform.children.Add(childCopy.transform);
      }
      return copy;
    }

    static void CopyFields(Component from, Component to, Dictionary<Object, Object> map) {
      for (Type t = from.GetType(); t != typeof(Component); t = t.BaseType) {
        bool engineType = t.Assembly == typeof(Scene).Assembly;
        foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)) {
          if ((f.Attributes & (FieldAttributes.NotSerialized | FieldAttributes.InitOnly)) != 0) continue;
          if (!engineType && !(f.IsPublic && Serializable(f.FieldType))) continue;
          f.SetValue(to, Remap(f.GetValue(from), map));
        }
      }
    }

    /// <summary>The field types that Unity serializes: no delegates, dictionaries or other generics but List.</summary>
    static bool Serializable(Type t) {
      if (t.IsArray) return Serializable(t.GetElementType());
      if (t.IsGenericType) return t.GetGenericTypeDefinition() == typeof(List<>) && Serializable(t.GetGenericArguments()[0]);
      if (typeof(Delegate).IsAssignableFrom(t) || t.IsInterface || t == typeof(DateTime)) return false;
      return t.IsPrimitive || t.IsEnum || t == typeof(string) || typeof(Object).IsAssignableFrom(t)
        || t.Namespace == "UnityEngine" || (t.Attributes & TypeAttributes.Serializable) != 0;
    }

    internal static object Remap(object value, Dictionary<Object, Object> map) {
      if (value is Object o) return map.TryGetValue(o, out Object copy) ? copy : o;
      if (value is UnityEventBase e) return e.CopyFor(target => (Object)Remap(target, map));
      if (value is Array array && !array.GetType().GetElementType().IsValueType) {
        Array result = Array.CreateInstance(array.GetType().GetElementType(), array.Length);
        for (int i = 0; i < array.Length; i++) result.SetValue(Remap(array.GetValue(i), map), i);
        return result;
      }
      return value;
    }
  }
}
