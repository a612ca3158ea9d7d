/*
 * Relays ImageTracker's detection and failure notifications to the UnityEvents assigned in the
 * inspector.
 */
using UnityEngine;
using UnityEngine.Events;

public class TargetDetectedBroadcaster : MonoBehaviour {

	public UnityEvent detectedCallback;
	public UnityEvent failedCallback;

	public void TargetDetected() {
		
		detectedCallback.Invoke();
	}

	public void TargetFailed() {

		failedCallback.Invoke();
	}
}
