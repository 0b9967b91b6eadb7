/*
 * Flings the object's Rigidbody once each time `test` is true. The push is a random blend of
 * Force1 and Force2, scaled by a random factor between ScaleMin and ScaleMax; gizmos draw the two
 * extreme pushes.
 */
using UnityEngine;

public class RollDice : MonoBehaviour {
    public Vector3 Force1;
    public Vector3 Force2;
    public float ScaleMin = 1;
    public float ScaleMax = 1;

    public bool test = true;

    void Start() {
    }
    public void OnDrawGizmos() {
        Gizmos.color = Color.blue;
        Gizmos.DrawLine(transform.position, transform.position + Force1 * ScaleMin);
        Gizmos.DrawLine(transform.position, transform.position + Force2 * ScaleMax);
    }

    void Update() {
        // `test` is cleared first, so the push fires on a single frame. Setting it back to true in
        // the inspector fires one more.
        if(test) {
            test = false;
            Vector3 torque = Vector3.Lerp(Force1, Force2, Random.Range(0, 1.0f)) * Random.Range(ScaleMin, ScaleMax);
            Debug.Log(name + ':' + torque);
            Rigidbody body = this.GetComponent<Rigidbody>();
            // The push is applied half a unit to the left of the centre, so it also spins the
            // body, and VelocityChange ignores mass.
            body.AddForceAtPosition(torque, transform.position + Vector3.left * .5f, ForceMode.VelocityChange);
        }
    }
}
