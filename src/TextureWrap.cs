/*
 * Moves a background texture in step with the game speed and keeps the background object at a
 * fixed horizontal distance from the main camera. It is a singleton, and a duplicate destroys its
 * whole GameObject. The texture scroll rate comes from GameManager.GetSpeed at the player's x
 * position.
 */
using UnityEngine;

public class TextureWrap : MonoBehaviour
{
    public static TextureWrap instance;
    public float speed;

    Camera mainCamera;
    Material material;
    float xOffset;


    // Use this for initialization
    void Awake()
    {
        if(instance == null)
        {
            instance = this;
        }
        else
        {
            Destroy(gameObject);
        }
        mainCamera = Camera.main;
        // Records the starting gap to the camera; Update restores it each frame so the background
        // always moves with the camera.
        xOffset = transform.position.x - mainCamera.transform.position.x;
        // Uses an instance material, so ChangeColour and scrolling affect only this renderer.
        material = GetComponent<MeshRenderer>().material;
    }

    // Update is called once per frame
    void Update()
    {
        // Does nothing until a player controller exists.
        if (!GameManager.instance.playerController) return;
        float TargetXPos = GameManager.instance.playerController.transform.position.x;

        // Example: GetSpeed returning 5, speed 0.1 and deltaTime 0.02 moves the offset by -0.01
        // this frame.
        float Speed = -GameManager.instance.GetSpeed(TargetXPos) * Time.deltaTime * speed;

        Vector2 textureOffset = material.mainTextureOffset;
        textureOffset.x += Speed;
        material.mainTextureOffset = textureOffset;

        Vector3 position = transform.position;
        position.x = mainCamera.transform.position.x + xOffset;
        transform.position = position;
    }

    public void ChangeColour(Color colour)
    {
        material.SetColor("_Color", colour);
    }
}
