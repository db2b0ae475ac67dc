/*
 * Keeps the main camera following a target at a fixed offset. The camera jumps there when the
 * target is set, then eases toward it each frame. It registers itself with GameManager in Awake,
 * so GameManager.instance must already exist.
 */
using UnityEngine;

public class CameraManager : MonoBehaviour
{
    public Vector3 offset;

    Camera mainCamera;
    GameObject target;
    // Use this for initialization
    void Awake()
    {
        GameManager.instance.cameraManager = this;
    }

    private void Start()
    {
        mainCamera = Camera.main;
    }

    // Update is called once per frame
    void Update()
    {
        float ts = Time.deltaTime * 30;
        if (target)
        {
            Vector3 CurrentPosition = mainCamera.transform.position;
            Vector3 TargetPosition = target.transform.position + offset;
            // The blend factor is 15 × deltaTime, about 0.25 at 60 fps. Vector3.Lerp clamps it, so
            // at 15 fps or slower the camera snaps straight to the target.
            mainCamera.transform.position = Vector3.Lerp(CurrentPosition, TargetPosition, 0.5f * ts);
        }
    }

    public void setTarget(GameObject target)
    {
        this.target = target;
        // Depends on Start having already cached Camera.main.
        mainCamera.transform.position = target.transform.position + offset;
    }
}
