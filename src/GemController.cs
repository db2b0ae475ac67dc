using UnityEngine;

/// <summary>
/// Pooled gem carried by a ring; the ring's centre pass consumes it and it goes back to its pool.
/// </summary>
public class GemController : MonoBehaviour, IPoolable
{
    private Pool<GemController> pool;

    public void SetPool(Pool<GemController> pool)
    {
        this.pool = pool;
    }

    public void OnConsume()
    {
        pool.Add(this);
    }

    public void OnAddToPool()
    {
        gameObject.SetActive(false);
    }

    public void OnRemoveFromPool()
    {
        gameObject.SetActive(true);
    }
}
