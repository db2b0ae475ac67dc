/*
 * Rotates by direction times speed on each call, with no frame-time scaling.
 */
using UnityEngine;

public class SpinBehaviour : MonoBehaviour {
  public Vector3 direction;

  public void Spin(float speed) {
    transform.Rotate(direction * speed);
  }
}
