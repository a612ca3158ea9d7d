using UnityEngine;

public class TextureCameraController : MonoBehaviour {

	public Vector3 cameraWorldOffset;
	public Transform arCamera;

	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
	
		// The offset is in world space and does not turn with the camera.
		transform.position = cameraWorldOffset + arCamera.position;
		transform.rotation  = arCamera.rotation;
	}
}
