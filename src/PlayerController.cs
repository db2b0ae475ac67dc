/*
 * Flies the player: each frame GameManager's speed curve sets horizontal velocity, gravity lowers
 * vertical velocity, and taps from InputManager push it up. Tilt follows vertical velocity.
 * Trigger events from OnTrigger kill the player on obstacles or score rings. Death disables
 * updates and runs Explode, which calls GameOver and later destroys the object.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

[RequireComponent(typeof(OnTrigger))]
[RequireComponent(typeof(Rigidbody))]
public class PlayerController : MonoBehaviour, ITriggerListener
{
    [Header("Controller Settings")]

    public PlayerState playerState;
    public float xVel { get; private set; }
    public float yVel { get; private set; }

    private SkinBehaviour skin;
    private SphereCollider col;
    public float startTime;
    public float lastTouchTime;

    public float minAngle = -15, maxAngle = 15;
    public float minVerticalVelocity = -.15f, maxVerticalVelocity = .15f;

    private float upForce = .0125f;

    void Awake()
    {
        GameManager.instance.playerController = this;
        col = GetComponent<SphereCollider>();
        GetComponent<OnTrigger>().AddListener(this);
        xVel = 0;
        yVel = 0;
        startTime = Time.time;
    }

    void Start()
    {
        InputManager.onClick += OnClick;
    }

    void OnDestroy()
    {
        InputManager.onClick -= OnClick;
    }

    // Update is called once per frame
    void Update()
    {
        // Scales per-frame amounts to a 30 fps baseline: at 60 fps multi is 0.5, so each frame
        // moves half as far.
        float multi = Time.deltaTime * 30;
        xVel = GameManager.instance.GetSpeed((Time.time - startTime) / 5);
        yVel -= GameManager.instance.gravity * multi * (1 + GameManager.instance.stageManager.GetSteepness());

        // During the first 0.36 s of play, vertical velocity is halved every frame, which damps
        // the start.
        if (GameManager.instance.stageManager.GetPlayTimeSeconds() < .36f)
            yVel *= .5f;

        transform.position += new Vector3(xVel, yVel, 0) * multi;

        // yVel from -0.15 to 0.15 maps to 0..1, clamped; yVel 0 gives 0.5, so with the default
        // limits the angle is 0.
        float angleLerp = Mathf.InverseLerp(minVerticalVelocity, maxVerticalVelocity, yVel);

        float rotAngle = Mathf.Lerp(minAngle, maxAngle, angleLerp);

        Quaternion oldRot = transform.rotation;
        Quaternion newRot = Quaternion.Euler(0, 0, rotAngle);

        transform.rotation = Quaternion.Lerp(oldRot, newRot, .1f * multi);

        // From half a second after the last tap, the descending sound is requested every frame.
        if (lastTouchTime < Time.time)
            AudioManager.instance.PlayCopterDown();

        // skin is set only by LoadCustomizations, which must run before the first Update.
        skin.OnUpdate();
    }

    public void LoadCustomizations(GameObject skin, GameObject trail)
    {
        this.skin = Instantiate(skin, transform).GetComponent<SkinBehaviour>();
        Transform instTrail = this.skin.SpawnTrail(trail);
        // Shrinks a torch trail when it is spawned on an airplane skin.
        if (skin.name.Contains("airplane") && instTrail.name.Contains("Torch")) instTrail.localScale *= .1475f;
        this.skin.transform.localPosition = Vector3.zero;
        lastTouchTime = Time.time + .5f;
    }

    public void CleanUpWreck()
    {
        Destroy(gameObject);
    }

    void OnClick()
    {
        // Taps are ignored while time is stopped.
        if (Time.timeScale == 0)
            return;

        yVel += upForce * Time.deltaTime * 60 * (1 + GameManager.instance.stageManager.GetSteepness());
        yVel = Mathf.Clamp(yVel, -1, .5f);

        if (playerState != PlayerState.Dead)
            AudioManager.instance.PlayCopterUp();

        lastTouchTime = Time.time + .5f;
    }

    void ITriggerListener.OnTrigger(GameObject obj, Collider col)
    {
        if (col.tag == "Obstacle")
        {
            if (playerState == PlayerState.Playing)
            {
                GameManager.instance.playerDeathPos = col.transform.parent.position;
                playerState = PlayerState.Dead;
                StartCoroutine(Explode());
            }
        }
        else if (col.tag == "Ring" && ReferenceEquals(obj, this.gameObject))
        {
            RingController ring = col.gameObject.GetComponent<RingController>();
            int points = ring.OnCollision(col);
            GameManager.instance.AddToScore(points);            
        }
    }

    /// <summary>
    /// Disabling the component stops Update and so all movement; GameOver follows 0.95 s after the
    /// crash, and the object is destroyed 3 s after it.
    /// </summary>
    IEnumerator Explode()
    {
        enabled = false;
        AudioManager.instance.StopCopterBeat();
        AudioManager.instance.PlaySoundFX(Random.Range(0, 4) < 2 ? AudioManager.instance.death : AudioManager.instance.death2);
        GetComponent<SphereCollider>().enabled = false;
        GetComponent<Rigidbody>().isKinematic = true;
        skin.OnDeath(this);


        yield return new WaitForSeconds(.95f);
        GameManager.instance.GameOver();

        yield return new WaitForSeconds(2.05f);
        Destroy(gameObject);
        yield return null;
    }

    public enum PlayerState
    {
        Playing,
        Dead
    }
}
