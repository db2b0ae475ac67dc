/*
 * Colors a helicopter skin when it wakes and turns its death into a particle burst. Awake writes
 * the configured colors and textures into the body's shared materials by slot, and into an
 * optional "Rotor" child. OnDeath spawns an explosion shaped to the body mesh, then hides the
 * craft and removes its trail.
 */
using UnityEngine;

public class HelicopterSkin : SkinBehaviour
{
    public Color bodyColor, windowColor, landingColor, bladeColor, rotorColor, deathColor;
    public Texture2D bodyTexture, bladeTexture, rotorTexture;

    private const int MAT_BODY = 0, MAT_WINDOW = 1, MAT_LANDING = 2, MAT_WINDSHIELD = 3, MAT_BLADES = 4;

    protected override void Awake()
    {
        base.Awake();

        int count = 0;
        // Slots are matched by position: 0 body, 1 and 3 window, 2 landing gear, 4 blades; any
        // later slot is left as it is. Editing shared materials changes the material assets, so
        // every renderer using them shows these colors.
        foreach (Material mat in body.GetComponent<MeshRenderer>().sharedMaterials)
        {
            switch (count++)
            {
                case MAT_BODY: mat.color = bodyColor; mat.mainTexture = bodyTexture; break;
                case MAT_WINDOW: case MAT_WINDSHIELD: mat.color = windowColor; break;
                case MAT_LANDING: mat.color = landingColor; break;
                case MAT_BLADES: mat.color = bladeColor; mat.mainTexture = bladeTexture; break;
            }
        }

        Transform rotor = transform.Find("Rotor");
        if (rotor != null)
        {
            MeshRenderer rotorRenderer = rotor.GetComponent<MeshRenderer>();
            if (rotorRenderer != null)
            {
                rotorRenderer.sharedMaterial.color = rotorColor;
                rotorRenderer.sharedMaterial.mainTexture = rotorTexture;
            }
        }
    }

    public override void OnDeath(PlayerController controller)
    {
        base.OnDeath(controller);

        // Particle modules are handles onto the system, so setting fields on these local copies
        // changes the spawned effect.
        deathParticles = Instantiate(Resources.Load<GameObject>("Prefabs/FX/Explode 2")).GetComponent<ParticlePlayer>();
        var shape = deathParticles.GetParticles().shape;
        MeshRenderer bodyMesh = body.GetComponent<MeshRenderer>();
        // Using the body's renderer as the shape makes particles start across the helicopter's
        // surface.
        shape.meshRenderer = bodyMesh;
        var main = deathParticles.GetParticles().main;
        main.startColor = deathColor;

        bodyMesh.material.color = bodyColor;

        var velo = deathParticles.GetParticles().velocityOverLifetime;
        // Particles take on the craft's motion, e.g. an xVel of 0.5 gives them an x velocity of
        // 10.
        velo.x = controller.xVel * 20;
        velo.y = controller.yVel * 20;
        deathParticles.Play();
        bodyMesh.enabled = false;

        // Renderers carrying a SpinBehaviour stay visible; all others under this object are
        // hidden.
        foreach (MeshRenderer renderer in gameObject.GetComponentsInChildren<MeshRenderer>())
            if (renderer.gameObject.GetComponent<SpinBehaviour>() == null)
                renderer.enabled = false;

        Destroy (trail);
    }
}
