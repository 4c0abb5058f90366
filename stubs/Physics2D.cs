// Stand-in for the engine's plain 2D physics (UnityEngine): box colliders, layer masks, circle and ray
// queries, bodies that fall under gravity and land on top of solid colliders, and collision messages.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine {

public struct LayerMask {
    public int value;

    public static implicit operator int(LayerMask mask) => mask.value;
    public static implicit operator LayerMask(int value) => new LayerMask { value = value };
}

public class Collider2D : Behaviour {
    public bool isTrigger;
}

public class BoxCollider2D : Collider2D {
    public Vector2 size = Vector2.one;
    internal Vector2 min => (Vector2)transform.position - size / 2;
    internal Vector2 max => (Vector2)transform.position + size / 2;
}

public class Rigidbody2D : Component {
    public Vector2 velocity;
    public float gravityScale = 1;
    public bool simulated = true;

    // A force acts over one physics step of 0.02 seconds.
    public void AddForce(Vector2 force) {
        // For a body of mass 1 at a 0.02 second physics step, Unity's default force mode gives the
        // same change; this stub has no mass.
        velocity += force * 0.02f;
    }
}

public class Collision2D {
    public GameObject gameObject;
    public Transform transform => gameObject.transform;
}

public struct RaycastHit2D {
    public Collider2D collider;

    public static implicit operator bool(RaycastHit2D hit) => hit.collider != null;
}

public static class Physics2D {
    public static Vector2 gravity = new Vector2(0, -9.81f);
    const float contact = 0.001f;
    static HashSet<(Collider2D, Collider2D)> touching = new HashSet<(Collider2D, Collider2D)>();

    static IEnumerable<BoxCollider2D> Colliders(int layerMask) {
        return GameObject.ActiveComponents<BoxCollider2D>().Where(c => c.enabled && (layerMask & 1 << c.gameObject.layer) != 0).ToList();
    }

    public static Collider2D OverlapCircle(Vector2 point, float radius, int layerMask) {
        return Colliders(layerMask).FirstOrDefault(c => {
            float dx = point.x - Math.Clamp(point.x, c.min.x, c.max.x);
            float dy = point.y - Math.Clamp(point.y, c.min.y, c.max.y);
            return dx * dx + dy * dy <= radius * radius;
        });
    }

    // Hits a collider that the ray crosses within distance, one that holds the origin included.
    public static RaycastHit2D Raycast(Vector2 origin, Vector2 direction, float distance, int layerMask) {
        foreach (BoxCollider2D c in Colliders(layerMask)) {
            float near = 0, far = distance;
            if (Slab(origin.x, direction.x, c.min.x, c.max.x, ref near, ref far) && Slab(origin.y, direction.y, c.min.y, c.max.y, ref near, ref far)) {
                return new RaycastHit2D { collider = c };
            }
        }
        return default;
    }

    static bool Slab(float origin, float direction, float min, float max, ref float near, ref float far) {
        if (direction == 0) {
            return origin >= min && origin <= max;
        }
        float a = (min - origin) / direction, b = (max - origin) / direction;
        near = Math.Max(near, Math.Min(a, b));
        far = Math.Min(far, Math.Max(a, b));
        return near <= far;
    }

    static bool Touch(BoxCollider2D a, BoxCollider2D b) {
        return a.min.x <= b.max.x + contact && a.max.x >= b.min.x - contact && a.min.y <= b.max.y + contact && a.max.y >= b.min.y - contact;
    }

    // Moves each simulated body and lands it on a solid collider it falls onto; a body's solid
    // collider that starts touching another sends OnCollisionEnter2D to both objects.
    internal static void Simulate(float deltaTime) {
        // Only a fall onto a collider's top is resolved here, and triggers get no messages. Unity
        // blocks bodies from every side and also sends trigger, stay and exit messages.
        touching.RemoveWhere(pair => !pair.Item1 || !pair.Item2);
        foreach (Rigidbody2D body in GameObject.ActiveComponents<Rigidbody2D>().Where(b => b.simulated)) {
            body.velocity += gravity * body.gravityScale * deltaTime;
            BoxCollider2D box = body.GetComponent<BoxCollider2D>();
            float bottomBefore = box ? box.min.y : 0;
            body.transform.position += (Vector3)(body.velocity * deltaTime);
            if (!box || box.isTrigger || !box.enabled) {
                continue;
            }
            foreach (BoxCollider2D other in Colliders(~0).Where(c => !c.isTrigger && c.gameObject != body.gameObject)) {
                bool touches = Touch(box, other);
                if (touches && body.velocity.y <= 0 && bottomBefore >= other.max.y - 0.01f) {
                    body.transform.position += new Vector3(0, other.max.y - box.min.y);
                    body.velocity = new Vector2(body.velocity.x, 0);
                }
                if (!touches) {
                    touching.Remove((box, other));
                } else if (touching.Add((box, other))) {
                    Send(body.gameObject, new Collision2D { gameObject = other.gameObject });
                    Send(other.gameObject, new Collision2D { gameObject = body.gameObject });
                }
            }
        }
    }

    static void Send(GameObject target, Collision2D collision) {
        foreach (MonoBehaviour b in target.components.OfType<MonoBehaviour>().ToList()) {
            Host.Send(b, "OnCollisionEnter2D", collision);
        }
    }
}
}
