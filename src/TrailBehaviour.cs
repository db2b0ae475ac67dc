/*
 * Base trail with empty death, pause and play hooks; subclasses override the ones they need.
 */
using UnityEngine;

public class TrailBehaviour : MonoBehaviour
{
    public virtual void OnDeath()
    {

    }

    public virtual void OnPause()
    {

    }

    public virtual void OnPlay()
    {

    }
}
