/*
 * Moves a preview object along x at the game's starting speed and wraps it back once it passes x =
 * 300, pausing the preview trail during the jump.
 */
using UnityEngine;

public class PreviewLoop : MonoBehaviour {
  private TrailBehaviour trail;
  private float speedX;

  void Start() {
    speedX = GameManager.instance.speedCurve.Evaluate(0f);
  }

  void Update() {
    // Scales per-frame speed to 30 fps; at 60 fps, deltaTime of about 0.0167 gives a factor of
    // 0.5.
    float deltaAdjust = Time.deltaTime * 30f;

    if (trail == null && GameManager.instance.previewTrail != null)
      trail = GameManager.instance.previewTrail.GetComponent<TrailBehaviour>();

    if (transform.position.x > 300f) {
      trail.OnPause();
      // Vector3.back * 300 is (0, 0, -300), so x and y reset to 0.
      transform.position = Vector3.back * 300f;
      trail.OnPlay();
    }

    transform.position += new Vector3(speedX, 0f, 0f) * deltaAdjust;
  }
}
