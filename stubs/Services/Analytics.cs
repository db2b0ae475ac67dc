// Stand-in for the Firebase analytics and Facebook SDKs: the dependency check answers Available,
// each logged event is printed with its parameters, and the Facebook app starts and activates.
using System;
using System.Globalization;
using System.Linq;
using System.Threading.Tasks;

namespace Firebase {
  public enum DependencyStatus { Available }

  public class FirebaseApp {
    static FirebaseApp defaultInstance = new FirebaseApp();

    public static FirebaseApp DefaultInstance { get { return defaultInstance; } }

    /// <summary>
    /// Returns Available at once without checking anything, whereas Firebase checks and can fix
    /// dependencies and may report other statuses.
    /// </summary>
    public static Task<DependencyStatus> CheckAndFixDependenciesAsync() {
      Console.WriteLine("[analytics] check dependencies: Available");
      return Task.FromResult(DependencyStatus.Available);
    }
  }
}

namespace Firebase.Analytics {
  public static class FirebaseAnalytics {
    public static string ParameterScore { get { return "score"; } }

    public static void LogEvent(string name) { LogEvent(name, new Parameter[0]); }
    public static void LogEvent(string name, string parameterName, long parameterValue) { LogEvent(name, new Parameter(parameterName, parameterValue)); }
    public static void LogEvent(string name, string parameterName, int parameterValue) { LogEvent(name, new Parameter(parameterName, parameterValue)); }
    public static void LogEvent(string name, string parameterName, string parameterValue) { LogEvent(name, new Parameter(parameterName, parameterValue)); }
    public static void LogEvent(string name, string parameterName, double parameterValue) { LogEvent(name, new Parameter(parameterName, parameterValue)); }

    public static void LogEvent(string name, params Parameter[] parameters) {
      // The event is only printed here; it is never sent to Firebase Analytics.
      Console.WriteLine("[analytics] " + name + string.Concat(parameters.Select(p => " " + p)));
    }
  }

  public class Parameter {
    readonly string text;

    public Parameter(string parameterName, string parameterValue) { text = parameterName + "=\"" + parameterValue + "\""; }
    public Parameter(string parameterName, long parameterValue) { text = parameterName + "=" + parameterValue.ToString(CultureInfo.InvariantCulture); }
    public Parameter(string parameterName, double parameterValue) { text = parameterName + "=" + parameterValue.ToString("0.###", CultureInfo.InvariantCulture); }

    public override string ToString() { return text; }
  }
}

namespace Facebook.Unity {
  public delegate void InitDelegate();
  public delegate void HideUnityDelegate(bool isUnityShown);

  public sealed class FB {
    static bool initialized;

    public static bool IsInitialized { get { return initialized; } }

    public static void Init(InitDelegate onInitComplete, HideUnityDelegate onHideUnity) {
      Console.WriteLine("[facebook] init");
      // Calls onInitComplete synchronously and never calls onHideUnity, whereas the Facebook SDK
      // initializes asynchronously.
      initialized = true;
      onInitComplete();
    }

    public static void ActivateApp() { Console.WriteLine("[facebook] activate app"); }
  }
}
