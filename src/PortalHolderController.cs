/*
 * When the manager's success event fires, this object is reparented under the tracked target and
 * placed at a fixed local offset and tilt.
 */
using UnityEngine;

public class PortalHolderController : MonoBehaviour {

	public Transform parentTrackable;
	public ImageTrackerManager starter;

	private Vector3 activatedLocation = new Vector3(0.02f, 0.02f, -0.65f);
	private Vector3 activatedRotation = new Vector3(90f, 0, 0);

	private bool isInit;

	void Start() {

		// The event's name argument is ignored.
		starter.onTrackSuccess.AddListener(name => TrackingSuccess());
	}

	public void TrackingSuccess() {

		if (isInit) {

			return;
		}
		this.transform.SetParent(parentTrackable);
		// Local values are set after SetParent, so they are relative to parentTrackable.
		this.transform.localPosition = activatedLocation;
		this.transform.localRotation = Quaternion.Euler(activatedRotation);
	}
}
