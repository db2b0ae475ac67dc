/*
 * Starts the Facebook and Firebase SDKs and forwards analytics events to Firebase. Init launches
 * both, and Firebase becomes usable only after its async dependency check succeeds. Every LogEvent
 * overload silently drops events until then. OnPause re-runs the Facebook setup on resume so that
 * an app activation is reported again.
 */
using UnityEngine;

namespace Calmevia {
  public class Analytics {
    private static bool facebookInit = false;
    private static bool firebaseInit = false;
    private static Firebase.FirebaseApp firebaseApp;

    private static bool initalized {
      get { return facebookInit && firebaseInit; }
    }

    public static void Init() {
      FacebookSDKInit();
      FirebaseSDKInit();
    }

    public static void OnPause(bool pauseStatus) {
      // Runs only on resume, when pauseStatus is false; if the SDK is already set up, this just
      // reports an activation.
      if (!pauseStatus) {
        FacebookSDKInit();
      }
    }

    public static void LogEvent(string name) {
      // Events logged before the dependency check completes, or after it fails, are dropped, not
      // queued.
      if (firebaseInit) {
        Firebase.Analytics.FirebaseAnalytics.LogEvent(name);
      }
    }

    public static void LogEvent(string name, string parameterName, long parameterValue) {
      if (firebaseInit) {
        Firebase.Analytics.FirebaseAnalytics.LogEvent(name, parameterName, parameterValue);
      }
    }

    public static void LogEvent(string name, string parameterName, int parameterValue) {
      if (firebaseInit) {
        Firebase.Analytics.FirebaseAnalytics.LogEvent(name, parameterName, parameterValue);
      }
    }

    public static void LogEvent(string name, string parameterName, string parameterValue) {
      if (firebaseInit) {
        Firebase.Analytics.FirebaseAnalytics.LogEvent(name, parameterName, parameterValue);
      }
    }

    public static void LogEvent(string name, string parameterName, double parameterValue) {
      if (firebaseInit) {
        Firebase.Analytics.FirebaseAnalytics.LogEvent(name, parameterName, parameterValue);
      }
    }

    public static void LogEvent(string name, params Firebase.Analytics.Parameter[] parameters) {
      if (firebaseInit) {
        Firebase.Analytics.FirebaseAnalytics.LogEvent(name, parameters);
      }
    }

    private static void FacebookSDKInit() {
      if (Facebook.Unity.FB.IsInitialized) {
        Facebook.Unity.FB.ActivateApp();
      }
      else {
        // Initialize the Facebook SDK
        Facebook.Unity.FB.Init(() => {
          // facebookInit is set only inside the init callback, so it stays false until the SDK
          // answers.
          facebookInit = true;
          // Signal an app activation App Event
          Facebook.Unity.FB.ActivateApp();
        }, null);
      }
    }

    private static void FirebaseSDKInit() {
      // Init is the only caller here, so a status other than Available leaves firebaseInit false
      // unless Init runs again.
      Firebase.FirebaseApp.CheckAndFixDependenciesAsync().ContinueWith(task => {
        var dependencyStatus = task.Result;

        if (dependencyStatus == Firebase.DependencyStatus.Available) {
          firebaseInit = true;
          firebaseApp = Firebase.FirebaseApp.DefaultInstance;
        } else {
          Log.CalmeviaError("Firebase failed to initalize");
        }
      });
    }
  }
}
