// Stand-in for Unity's physics as the game uses it: box and sphere colliders that report
// OnTriggerEnter when they start to overlap (world position and scale, rotation ignored), and
// rigidbodies that fall and fly when they are not kinematic.
using System;

namespace UnityEngine {
  public class PhysicMaterial : Object { }

  public class Rigidbody : Component {
    public bool useGravity { get; set; } = true;
    public bool isKinematic { get; set; }
    public Vector3 velocity { get; set; }
  }

  public abstract class Collider : Component {
    public bool enabled { get; set; } = true;
    /// <summary>
    /// Unity's getter returns an instantiated copy of the shared material, but this stub returns
    /// the stored material itself.
    /// </summary>
    public PhysicMaterial material { get; set; }
    /// <summary>
    /// Unity has no center on Collider itself, only on box, sphere and capsule colliders.
    /// </summary>
    public Vector3 center;

    internal Rigidbody attachedRigidbody {
      get {
        for (Transform t = transform; t != null; t = t.parent)
          if (t.gameObject.GetComponent<Rigidbody>() is Rigidbody r) return r;
        return null;
      }
    }

    /// <summary>World-space box that holds the collider: its centre and half size.</summary>
    internal abstract void Bounds(out Vector3 middle, out Vector3 half);

    internal bool Overlaps(Collider other) {
      Bounds(out Vector3 a, out Vector3 ah);
      other.Bounds(out Vector3 b, out Vector3 bh);
      if (this is SphereCollider s && other is SphereCollider) return Distance(a, b) < ah.x + bh.x;
      if (this is SphereCollider) return SphereBox(a, ah.x, b, bh);
      if (other is SphereCollider) return SphereBox(b, bh.x, a, ah);
      return Math.Abs(a.x - b.x) < ah.x + bh.x && Math.Abs(a.y - b.y) < ah.y + bh.y && Math.Abs(a.z - b.z) < ah.z + bh.z;
    }

    static float Distance(Vector3 a, Vector3 b) {
      Vector3 d = a - b;
      return (float)Math.Sqrt(d.x * d.x + d.y * d.y + d.z * d.z);
    }

    static bool SphereBox(Vector3 centre, float radius, Vector3 box, Vector3 half) {
      var nearest = new Vector3(
        Mathf.Clamp(centre.x, box.x - half.x, box.x + half.x),
        Mathf.Clamp(centre.y, box.y - half.y, box.y + half.y),
        Mathf.Clamp(centre.z, box.z - half.z, box.z + half.z));
      return Distance(centre, nearest) < radius;
    }
  }

  public class BoxCollider : Collider {
    public Vector3 size = Vector3.one;

    internal override void Bounds(out Vector3 middle, out Vector3 half) {
      Vector3 scale = transform.lossyScale;
      middle = transform.position + Vector3.Scale(scale, center);
      half = new Vector3(Math.Abs(scale.x * size.x), Math.Abs(scale.y * size.y), Math.Abs(scale.z * size.z)) / 2;
    }
  }

  public class SphereCollider : Collider {
    public float radius = 0.5f;

    internal override void Bounds(out Vector3 middle, out Vector3 half) {
      Vector3 scale = transform.lossyScale;
      middle = transform.position + Vector3.Scale(scale, center);
      float r = radius * Math.Max(Math.Abs(scale.x), Math.Max(Math.Abs(scale.y), Math.Abs(scale.z)));
      half = new Vector3(r, r, r);
    }
  }
}
