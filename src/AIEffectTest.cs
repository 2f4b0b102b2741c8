/*
 * Every half second, beginning half a second after Start, spawns an active copy of
 * ProjectilePrefab under this object and fires it at Target.
 */
using UnityEngine;

public class AIEffectTest : MonoBehaviour {
    public GameObject Target;
    public GameObject ProjectilePrefab;
    
    // Start is called before the first frame update
    void Start () {
        InvokeRepeating ("FireProjectile", 0.5f, 0.5f);
    }

    void FireProjectile () {
        GameObject projectile = (GameObject) Instantiate (ProjectilePrefab);
        projectile.SetActive (true);
        projectile.transform.parent = transform;
        // Parenting first makes this offset relative to this object, so projectiles appear 68
        // units above it.
        projectile.transform.localPosition = new Vector3 (0, 68, 0);
        projectile.GetComponent<ProjectileTest> ().Fire (Target);
    }
}
