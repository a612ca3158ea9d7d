/*
 * On each track success or failure reported through the maxstAR base class, the tracker finds
 * every TargetDetectedBroadcaster and ImageTrackable under its transform and notifies them,
 * broadcasters first. On success it also moves itself to the reported pose.
 */
using UnityEngine;
using System.Collections.Generic;

public class ImageTracker : maxstAR.AbstractImageTrackableBehaviour
{
	private List<TargetDetectedBroadcaster> broadcasters = new List<TargetDetectedBroadcaster>();
	private List<ImageTrackable> receivers = new List<ImageTrackable>();

	public override void OnTrackSuccess(string id, string name, Matrix4x4 poseMatrix)
	{
		// The lists are rebuilt on every callback, so children added or removed since the last one
		// are included; passing true also picks up inactive children.
		broadcasters = new List<TargetDetectedBroadcaster>(transform.GetComponentsInChildren<TargetDetectedBroadcaster>(true));
		receivers = new List<ImageTrackable>(transform.GetComponentsInChildren<ImageTrackable>(true));
		foreach(TargetDetectedBroadcaster broadcaster in broadcasters) {

			broadcaster.TargetDetected();
		}
		foreach(ImageTrackable trackable in receivers) {

			trackable.OnTrackSuccess();
		}

		// The pose is applied after the children are notified, in world space.
		transform.position = maxstAR.MatrixUtils.PositionFromMatrix(poseMatrix);
		transform.rotation = maxstAR.MatrixUtils.QuaternionFromMatrix(poseMatrix);
	}

	/// <summary>
	/// The transform is not touched here, so the object keeps its last tracked pose.
	/// </summary>
	public override void OnTrackFail()
	{
		broadcasters = new List<TargetDetectedBroadcaster>(transform.GetComponentsInChildren<TargetDetectedBroadcaster>(true));
		receivers = new List<ImageTrackable>(transform.GetComponentsInChildren<ImageTrackable>(true));
		foreach(TargetDetectedBroadcaster broadcaster in broadcasters) {
			
			broadcaster.TargetFailed();
		}
		foreach(ImageTrackable trackable in receivers) {
			
			trackable.OnTrackFail();
		}
	}
}
