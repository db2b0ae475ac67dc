/*
 * Object pool for Unity components. Pooled items sit on a stack, and each handed-out item is
 * tracked so Recall can return them all. Items get add and remove notifications as they move, and
 * an empty pool creates new clones of the prototype.
 */
using UnityEngine;
using System.Collections.Generic;

public class Pool<T> where T : Component, IPoolable {
  private readonly T prototype;
  private Stack<T> pooled = new Stack<T>();
  private List<T> unpooled = new List<T>();

  public Pool(T prototype, int prefill = 0) {
    this.prototype = prototype;

    for (int i = 0; i < prefill; i++) {
      T t = Object.Instantiate(prototype.gameObject).GetComponent<T>();
      t.gameObject.SetActive(false);
      Add(t);
    }
  }

  public void Add(T item) {
    // Duplicates are ignored, so Recall can re-add items that were already returned by hand.
    if (pooled.Contains(item)) return;
    pooled.Push(item);
    item.OnAddToPool();
  }

  public T Remove() {
    if (pooled.Count > 0) {
      pooled.Peek().OnRemoveFromPool();
      unpooled.Add(pooled.Peek());
      return pooled.Pop();
    } else {
      // A fresh clone gets no OnRemoveFromPool call.
      T t = Object.Instantiate(prototype.gameObject).GetComponent<T>();
      unpooled.Add(t);
      return t;
    }
  }

  public void Recall() {
    foreach (T t in unpooled)
      Add(t);

    unpooled.Clear();
  }
}
