/*
 * Pooled ring that scores once. The centre collider spins the outer ring, consumes any attached
 * gem and gives centerPoints. The other colliders hide the outer ring and give outerPoints. A ring
 * returns itself to the pool once it falls 4 units behind the player.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class RingController : MonoBehaviour, IPoolable
{
    public GemController gem { get; set; }

    public int outerPoints;
    public int centerPoints;

    public Collider topCollider, middleCollider, bottomCollider;

    public GameObject outerRingGameObject;

    public bool collided { get; private set; }

    /// <summary>
    /// Static, so SetPool on any ring sets the pool for all of them.
    /// </summary>
    private static Pool<RingController> pool;

    public void SetPool(Pool<RingController> pool)
    {
        RingController.pool = pool;
    }

    public void OnAddToPool()
    {
        StopAllCoroutines();
        gameObject.SetActive(false);
        gem = null;
        outerRingGameObject.SetActive(true);
        outerRingGameObject.transform.localEulerAngles = Vector3.zero;
    }

    public void OnRemoveFromPool()
    {
        SetAllColliders(true);
        StopAllCoroutines();
        outerRingGameObject.transform.localEulerAngles = Vector3.zero;
        this.transform.eulerAngles = Vector3.up * 90;
        gameObject.SetActive(true);
        collided = false;
    }

    private void Update()
    {
        if (GameManager.instance.playerController == null)
            return;

        // With the player at x 10.3, the threshold is Ceil(10.3) - 4 = 7.
        float playerPos = Mathf.Ceil(GameManager.instance.playerController.transform.position.x);

        if (transform.position.x < playerPos - 4)
        {
            pool.Add(this);
        }
    }

    public int OnCollision(Collider col)
    {
        // Later hits, and hits after Passed, score 0.
        if (collided)
            return 0;

        collided = true;

        if (col.Equals(middleCollider))
        {
            StartCoroutine(SpinRing());
            if (gem != null)
                gem.OnConsume();
            // The colliders are switched back on by OnRemoveFromPool.
            SetAllColliders(false);
            return centerPoints;
        }
        else
        {
            outerRingGameObject.SetActive(false);
            SetAllColliders(false);
            return outerPoints;
        }
    }

    public void SetAllColliders(bool value)
    {
        topCollider.enabled = value;
        middleCollider.enabled = value;
        bottomCollider.enabled = value;
    }

    public void Passed()
    {
        collided = true;
    }

    /// <summary>
    /// Turns the outer ring 10 degrees about once a frame until StopAllCoroutines in a pool
    /// callback ends it.
    /// </summary>
    System.Collections.IEnumerator SpinRing()
    {
        while (true)
        {
            outerRingGameObject.transform.localEulerAngles += Vector3.up * 10;
            yield return new WaitForSeconds(.00002f);
        }
    }
}
