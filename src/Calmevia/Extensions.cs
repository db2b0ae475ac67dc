/*
 * String-array and action helpers: IsNullOrEmpty treats a null array as empty, and SafeInvoke does
 * nothing when the action is null.
 */
using System;

namespace Calmevia {
  public static class Extensions {
    public static bool IsNullOrEmpty(this string[] array) {
      return array == null || array.Length == 0;
    }

    public static void SafeInvoke<T>(this Action<T> action, T arg) {
      if (action != null) {
        action(arg);
      }
    }
  }
}
