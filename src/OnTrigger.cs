/*
 * Forwards each trigger entry on this object to every registered listener, first recording the
 * collider's name as diedOn unless it contains "Ring".
 */
using System.Collections.Generic;
using UnityEngine;

public class OnTrigger : MonoBehaviour
{
    private List<ITriggerListener> listeners = new List<ITriggerListener>();

    public void AddListener(ITriggerListener listener)
    {
        listeners.Add(listener);
    }

    private void OnTriggerEnter(Collider col)
    {
        if (!col.name.Contains("Ring"))
        {
            GameManager.instance.uiManager.diedOn = col.name;
        }
        // Listeners run in registration order; one added twice is notified twice.
        foreach (ITriggerListener item in listeners)
        {
            item.OnTrigger(base.gameObject, col);
        }
    }
}
