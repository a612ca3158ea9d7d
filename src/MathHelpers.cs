/*
 * Gives the component-wise absolute value of a Vector3, so (-1, 2, -3) becomes (1, 2, 3).
 */
using UnityEngine;

public class MathHelpers {
    public static Vector3 Abs(Vector3 vector) {
        return new Vector3(Mathf.Abs(vector.x), Mathf.Abs(vector.y), Mathf.Abs(vector.z));
    }
}
