/*
 * Gives this particle system its own copy of its material and passes the object's world position
 * to that copy every frame, in edit mode too. The copy keeps the update from changing other
 * systems that share the original material.
 */
using UnityEngine;

[ExecuteInEditMode]
public class SlimeHelper : MonoBehaviour {

    ParticleSystem pSystem;
    ParticleSystem.MainModule pSystemMain;
    Material slimeMaterial;

    Vector3 lastPosition;

    private void Awake()
    {
        pSystem = GetComponent<ParticleSystem>();
        pSystemMain = pSystem.main;
        Material mat = pSystem.GetComponent<ParticleSystemRenderer>().sharedMaterial;
        // Cloning and reassigning the shared material means the per-frame SetVector reaches only
        // this system.
        slimeMaterial = new Material(mat);
        pSystem.GetComponent<ParticleSystemRenderer>().sharedMaterial = slimeMaterial;
        lastPosition = transform.position;
    }

    // Update is called once per frame
    void Update () {
        // The shader receives the world position as _ParticleEmissionVector; the w component is 0.
        slimeMaterial.SetVector("_ParticleEmissionVector", transform.position);
    }
}
