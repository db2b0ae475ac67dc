// Stand-in for UnityEngine.Events: UnityEvent with the listeners wired in the inspector (kept by
// target and method name, so a copied prefab calls its own components) and those added at run time.
using System;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine.Events {
  public delegate void UnityAction();
  public delegate void UnityAction<T0>(T0 arg0);

  [Serializable]
  public abstract class UnityEventBase {
    sealed class PersistentCall {
      internal Object target;
      internal string method;
      internal object[] arguments;
    }

    List<PersistentCall> persistentCalls = new List<PersistentCall>();

    /// <summary>
    /// A listener as Unity's inspector wires it: the method of the target by name, with a fixed
    /// argument, or with none to take the event's own argument.
    /// </summary>
    public void AddPersistentListener(Object target, string method, params object[] arguments) {
      persistentCalls.Add(new PersistentCall { target = target, method = method, arguments = arguments });
    }

    public abstract void RemoveAllListeners();

    protected void InvokePersistent(object[] eventArguments) {
      foreach (PersistentCall call in persistentCalls.ToArray()) {
        object[] args = call.arguments.Length > 0 ? call.arguments : eventArguments;
        MethodInfo method = call.target.GetType().GetMethod(call.method, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Array.ConvertAll(args, a => a.GetType()), null);
        try {
          method.Invoke(call.target, args);
        } catch (TargetInvocationException e) {
          Debug.LogException(e.InnerException);
        }
      }
    }

    internal UnityEventBase CopyFor(Func<Object, Object> remap) {
      var copy = (UnityEventBase)Activator.CreateInstance(GetType());
      foreach (PersistentCall call in persistentCalls)
        copy.persistentCalls.Add(new PersistentCall { target = remap(call.target), method = call.method, arguments = call.arguments });
      return copy;
    }
  }

  [Serializable]
  public class UnityEvent : UnityEventBase {
    [NonSerialized] readonly List<UnityAction> calls = new List<UnityAction>();

    public void AddListener(UnityAction call) { calls.Add(call); }
    public override void RemoveAllListeners() { calls.Clear(); }

    public void Invoke() {
      InvokePersistent(new object[0]);
      foreach (UnityAction call in calls.ToArray()) call();
    }
  }

  [Serializable]
  public class UnityEvent<T0> : UnityEventBase {
    [NonSerialized] readonly List<UnityAction<T0>> calls = new List<UnityAction<T0>>();

    public void AddListener(UnityAction<T0> call) { calls.Add(call); }
    public override void RemoveAllListeners() { calls.Clear(); }

    public void Invoke(T0 arg0) {
      InvokePersistent(new object[] { arg0 });
      foreach (UnityAction<T0> call in calls.ToArray()) call(arg0);
    }
  }
}
