/*
 * Drives the app through host commands ("see", "tap", "pause", "resume", "move", "wait") and frame
 * steps, then checks tracking events, object poses and the portal teleport. Each test follows the
 * same order: it registers listeners or fetches components first, issues commands, advances with
 * Frames or wait, then asserts, so events raised during a step reach the listeners before the
 * assertions read them.
 */
using System.Collections.Generic;
using maxstAR;
using UnityEngine;
using Xunit;

public class TrackingTests : AppTest
{
    [Fact]
    public void SeenNoteReachesItsTrackerBroadcasterAndOrchestrator()
    {
        int detected = 0;
        Find<TargetDetectedBroadcaster>("Portrait1").detectedCallback.AddListener(() => detected++);
        Orchestrator orchestrator = Find<Orchestrator>("Orchestrator");

        // Seeing one note at (1,2,3) should, within a single frame, raise exactly one detection,
        // move USD1 there, list it as current and turn the indicator green.
        Host.Run("see USD1@1,2,3");
        Frames(1);
        Assert.Equal(1, detected);
        AssertNear(new Vector3(1, 2, 3), GameObject.Find("USD1").transform.position);
        Assert.Equal(new[] { "USD1" }, orchestrator.GetCurrentNames());
        Assert.Equal(Color.green, orchestrator.trackingIndicator.color);

        // A "see" with no names empties the view, so the next frame clears the current names and
        // turns the indicator red.
        Host.Run("see");
        Frames(1);
        Assert.Empty(orchestrator.GetCurrentNames());
        Assert.Equal(Color.red, orchestrator.trackingIndicator.color);
    }

    [Fact]
    public void ModeButtonsSetHowManyNotesAreTracked()
    {
        List<string> found = new List<string>();
        Find<ImageTrackerManager>("ARManager").onTrackSuccess.AddListener(found.Add);
        Host.Run("see USD1 USD2 USD3");

        // Three notes are visible, yet only multi mode reports all three; normal and extended
        // modes each report one.
        foreach ((string mode, int count) in new[] { ("SetNormalMode", 1), ("SetMultiMode", 3), ("SetExtendedMode", 1) })
        {
            Host.Run("tap ARManager " + mode);
            // The list is cleared after the tap, so only results from the following frame are
            // counted.
            found.Clear();
            Frames(1);
            Assert.Equal(count, found.Count);
        }
    }

    [Fact]
    public void PauseStopsTrackerAndCameraUntilTheNextFrame()
    {
        List<string> found = new List<string>();
        Find<ImageTrackerManager>("ARManager").onTrackSuccess.AddListener(found.Add);
        Host.Run("see USD1");
        Frames(1);

        Host.Run("pause");
        // This queries the tracker singleton directly rather than through the frame loop.
        Assert.Equal(0, TrackerManager.GetInstance().UpdateTrackingState().GetTrackingResult().GetCount());
        // The camera is stopped too: a running tracker alone sees nothing.
        TrackerManager.GetInstance().StartTracker(TrackerManager.TRACKER_TYPE_IMAGE);
        Assert.Equal(0, TrackerManager.GetInstance().UpdateTrackingState().GetTrackingResult().GetCount());
        Host.Run("resume");
        found.Clear();
        Frames(1);
        // After resume, one frame is enough for USD1 to be reported again.
        Assert.Equal(new[] { "USD1" }, found);
    }

    [Fact]
    public void InstantTrackingHandsTheSurfacePoseOnUntilTheSearchIsQuit()
    {
        Renderer mesh = Find<Renderer>("SurfaceMesh");
        Host.Run("see floor@1,0,2");
        Host.Run("tap ARManager SetInstantTracking");
        Frames(1);
        // The floor pose (1,0,2) is passed on to the Surface object while instant tracking runs.
        AssertNear(new Vector3(1, 0, 2), GameObject.Find("Surface").transform.position);
        Assert.True(mesh.enabled);

        // A pause stops the instant tracker and the camera; the next frame restarts both.
        Host.Run("pause");
        Host.Run("resume");
        Frames(1);
        Assert.True(mesh.enabled);

        Host.Run("tap ARManager OnClickStart");
        Frames(1);
        // After OnClickStart and one frame, the mesh is hidden.
        Assert.False(mesh.enabled);
    }

    [Fact]
    public void PortalSitsOnTheTrackedNote()
    {
        Transform portal = GameObject.Find("Portal").transform;
        // The portal starts unparented and is reparented under the tracked note.
        Assert.Null(portal.parent);

        Host.Run("see USD4@0,0,1");
        Frames(1);
        Assert.Same(GameObject.Find("USD4").transform, portal.parent);
        // The offset is in the note's local space, so it holds wherever the note sits, here at
        // (0,0,1). The rotation must match a 90° tilt about x, compared to 2 decimals.
        AssertNear(new Vector3(0.02f, 0.02f, -0.65f), portal.localPosition);
        Assert.Equal(0, Quaternion.Angle(Quaternion.Euler(90, 0, 0), portal.localRotation), 2);
    }

    [Fact]
    public void PlayerCrossingThePortalComesOutOfTheOther()
    {
        Transform player = GameObject.Find("ARCamera").transform;
        Host.Run("move ARCamera 0,0,4.8");
        Host.Run("wait 0.1");
        // At z 4.8 the player is still on the near side, so the position is unchanged.
        AssertNear(new Vector3(0, 0, 4.8f), player.position);

        Host.Run("move ARCamera 0,0,5.2");
        Host.Run("wait 0.1");
        // Stepping to 5.2 crosses the portal. The 0.2 overshoot reappears as z 99.8, and the
        // player is turned half a circle.
        AssertNear(new Vector3(0, 0, 99.8f), player.position);
        Assert.Equal(180, Quaternion.Angle(Quaternion.identity, player.rotation), 2);

        // A receiver turned a quarter to the right: the player comes out in front of it, facing
        // along its normal.
        player.rotation = Quaternion.identity;
        GameObject.Find("PortalOut").transform.rotation = Quaternion.Euler(-90, 90, 0);
        Host.Run("move ARCamera 0,0,4.8");
        Host.Run("wait 0.1");
        Host.Run("move ARCamera 0,0,5.2");
        Host.Run("wait 0.1");
        // With the receiver turned, the same 0.2 overshoot comes out along x instead, giving
        // (-0.2,0,100) and a yaw of -90.
        AssertNear(new Vector3(-0.2f, 0, 100), player.position);
        Assert.Equal(0, Quaternion.Angle(Quaternion.Euler(0, -90, 0), player.rotation), 2);
    }

    [Fact]
    public void PortalCameraKeepsItsWorldOffset()
    {
        Host.Run("move ARCamera 1,2,3");
        Frames(1);
        // The camera at (1,2,3) plus a fixed z offset of 100 gives (1,2,103).
        AssertNear(new Vector3(1, 2, 103), GameObject.Find("PortalCamera").transform.position);
    }
}
