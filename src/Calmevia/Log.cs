/*
 * Wraps Unity's debug log so each warning and error carries a fixed prefix.
 */
using UnityEngine;

namespace Calmevia {
  public static class Log {
    public static void CalmeviaWarning(string warning) {
      Debug.LogWarning($"Calmevia.Ads: {warning}");
    }

    public static void CalmeviaError(string error) {
      Debug.LogError($"Calmevia.Ads: {error}");
    }
  }
}
