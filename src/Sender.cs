using UnityEngine;

public class Sender : MonoBehaviour {
    // Player to teleport
    public GameObject player;
    // Other part of tunnel
    public GameObject receiver;
    
    // Previous dot product sign and controll value
    private float prevDot;
    // Flag about player in tunnel state
    private bool playerOverlapping;

    private void Start() {
    }

    /// <summary>
    /// Teleports once the player crosses to the back side of the portal plane, where the dot with
    /// transform.up turns negative.
    /// </summary>
    private void Update() {
        if (playerOverlapping) {
            float curDot = Vector3.Dot(transform.up, player.transform.position - transform.position);
            if (curDot < 0) {
                // Rotation needed to map this portal onto the receiver facing the opposite way: the
                // signed yaw between their normals; for identical rotations it is 0, giving a 180
                // degree turn.
                float angleDif = Vector3.SignedAngle(transform.up, receiver.transform.up, Vector3.up);
                angleDif += 180;
                player.transform.Rotate(Vector3.up, angleDif);
                Vector3 diff = player.transform.position - transform.position;
                // The offset from the portal is turned by the same yaw, so the player keeps
                // relative position at the receiver.
                diff = Quaternion.Euler(0, angleDif, 0) * diff;
                Vector3 teleportPos = receiver.transform.position + diff;
                player.transform.position = teleportPos;
                // Cleared so the player is not sent back before a new trigger entry.
                playerOverlapping = false;
            }
            prevDot = curDot;
        }
    }

    private void OnTriggerEnter(Collider other) {
        if (other.tag == "Player") {
            playerOverlapping = true;
        }
    }

    private void OnTriggerExit(Collider other) {
        if (other.tag == "Player") {
            playerOverlapping = false;
        }
    }
}
