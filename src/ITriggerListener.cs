using UnityEngine;

/// <summary>
/// Receives the trigger hits that an OnTrigger component reports for its object.
/// </summary>
public interface ITriggerListener
{
    void OnTrigger(GameObject obj, Collider col);
}
