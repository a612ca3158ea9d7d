/*
 * Runs the maxstAR camera and tracker every frame and turns tracking results into per-name success
 * and failure events. Start indexes each ImageTracker in the scene by trackable name, registers
 * and loads their data files, and wires each receiver GameObject's ITrackReceivable component to
 * both events, filtered by the names it reports. Update starts the camera and tracker lazily, then
 * either feeds the first instant-tracking result to the InstantTrackableBehaviour or, in image
 * mode, reports each known name as found or lost. OnApplicationPause and OnDestroy stop the
 * tracker and camera; clearing cameraStartDone and startTrackerDone lets Update start them again.
 */
using System.Collections.Generic;
using UnityEngine;
using maxstAR;
using CrazyMinnow.SALSA;

public class ImageTrackerManager : MonoBehaviour
{
    public List<GameObject> trackReceivers;

    private bool startTrackerDone = false;
    private bool cameraStartDone = false;

    private bool findSurfaceDone = false;

    private InstantTrackableBehaviour instantTrackable;
    private bool isInstantTracking = false;

    private Dictionary<string, ImageTracker> imageTrackablesMap = new Dictionary<string, ImageTracker>();

    private Vector3 touchToWorldPosition = Vector3.zero;
    private Vector3 touchSumPosition = Vector3.zero;


    public StringUnityEvent onTrackSuccess = new StringUnityEvent();
    public StringUnityEvent onTrackFailed = new StringUnityEvent();

    void Start()
    {
        imageTrackablesMap.Clear();

        ImageTracker[] behaviours = FindObjectsOfType<ImageTracker>();
        foreach (ImageTracker behaviour in behaviours)
        {
            // Dictionary.Add throws on a repeated key, so trackable names must be unique in the
            // scene.
            imageTrackablesMap.Add(behaviour.TrackableName, behaviour);
        }

        AddTrackerData();
        FillReceiverEvents(trackReceivers);
        SetInstantTrackables();
    }

    void AddTrackerData()
    {
        foreach (KeyValuePair<string, ImageTracker> entry in imageTrackablesMap)
        {
            // Trackers with no data file name are skipped and never registered with the tracker.
            if (entry.Value.TrackerDataFileName.Length == 0)
            {
                continue;
            }

            // The boolean is true only for relative names on Android; elsewhere a relative name is
            // joined to the StreamingAssets path.
            if (entry.Value.StorageType == StorageType.AbsolutePath)
            {
                TrackerManager.GetInstance().AddTrackerData(entry.Value.TrackerDataFileName, false);
            }
            else
            {
                if (Application.platform == RuntimePlatform.Android)
                {
                    TrackerManager.GetInstance().AddTrackerData(entry.Value.TrackerDataFileName, true);
                }
                else
                {
                    TrackerManager.GetInstance().AddTrackerData(Application.streamingAssetsPath + "/" + entry.Value.TrackerDataFileName, false);
                }
            }
        }

        // Loads all registered data in one call, after the loop has added every file.
        TrackerManager.GetInstance().LoadTrackerData();
    }

    void DisableAllTrackables()
    {
        foreach (KeyValuePair<string, ImageTracker> entry in imageTrackablesMap)
        {
            entry.Value.OnTrackFail();
        }
    }

    void Update()
    {      
        
        // Retried every frame until CameraDevice.Start returns Success.
        StartCamera();

        // `OnApplicationPause` clears this flag, so the tracker of the current mode is started
        // again on the first frame after resuming.
        if (startTrackerDone == false)
        {
            TrackerManager.GetInstance().StartTracker(isInstantTracking ? TrackerManager.TRACKER_TYPE_INSTANT : TrackerManager.TRACKER_TYPE_IMAGE);
            startTrackerDone = true;
        }

        // In instant mode neither onTrackSuccess nor onTrackFailed is raised.
        if (isInstantTracking)
        {
            UpdateInstantTracking();
            return;
        }

        TrackingState state = TrackerManager.GetInstance().UpdateTrackingState();
        Dictionary<string, Trackable> trackablesMap = GetTrackablesMap(state.GetTrackingResult());

        // Every known name gets an event every frame, so listeners receive repeated calls rather
        // than only changes; detected names without an ImageTracker are ignored.
        foreach (string trackableName in imageTrackablesMap.Keys)
        {
            if (trackablesMap.ContainsKey(trackableName))
            {
                Trackable trackable = trackablesMap[trackableName];
                imageTrackablesMap[trackableName].OnTrackSuccess(trackable.GetId(), trackable.GetName(), trackable.GetPose());
                onTrackSuccess.Invoke(trackableName);
            }
            else
            {
                imageTrackablesMap[trackableName].OnTrackFail();
                onTrackFailed.Invoke(trackableName);
            }
        }
    }

    Dictionary<string, Trackable> GetTrackablesMap(TrackingResult trackingResult)
    {
        Dictionary<string, Trackable> dictionary = new Dictionary<string, Trackable>();
        for (int i = 0; i < trackingResult.GetCount(); i++)
        {
            Trackable trackable = trackingResult.GetTrackable(i);
            // A repeated trackable name in one result makes Add throw.
            dictionary.Add(trackable.GetName(), trackable);
        }

        return dictionary;
    }

    void FillReceiverEvents(List<GameObject> receivers)
    {
        foreach (GameObject receiverGO in receivers)
        {
            ITrackReceivable receiver = receiverGO.GetComponent<ITrackReceivable>();
            if (receiver == null)
            {
                Debug.LogError("GO: " + receiverGO.name + "Must have at least one Component implementing ITrackReceivable interface");
                continue;
            }

            // receiver is declared inside the loop, so each delegate pair holds its own component
            // and only reacts to names that component lists.
            onTrackSuccess.AddListener(
                delegate(string value)
                {
                    if(receiver.GetTrackableNames().Contains(value))
                        receiver.OnTrackSuccess(value);
                }
            );

            onTrackFailed.AddListener(
                delegate(string value)
                {
                    if (receiver.GetTrackableNames().Contains(value))
                        receiver.OnTrackFailed(value);
                } 
             );
        }
    }

    /// <summary>
    /// AutoStartSalsa.TrackingSuccess sets MULTI_TRACKING on each accepted success, so a mode
    /// chosen here can be replaced.
    /// </summary>
    public void SetNormalMode()
    {
        TrackerManager.GetInstance().SetTrackingOption(TrackerManager.TrackingOption.NORMAL_TRACKING);
    }

    public void SetExtendedMode()
    {
        TrackerManager.GetInstance().SetTrackingOption(TrackerManager.TrackingOption.EXTEND_TRACKING);
    }

    public void SetMultiMode()
    {
        TrackerManager.GetInstance().SetTrackingOption(TrackerManager.TrackingOption.MULTI_TRACKING);
    }

    /// <summary>
    /// Only pausing is handled; on resume Update restarts the camera and tracker from the cleared
    /// flags.
    /// </summary>
    void OnApplicationPause(bool pause)
    {
        if (pause)
        {
            TrackerManager.GetInstance().StopTracker();
            startTrackerDone = false;
            StopCamera();
        }
    }

    void OnDestroy()
    {
        imageTrackablesMap.Clear();

        // Resets the tracking option before the tracker is stopped and destroyed.
        TrackerManager.GetInstance().SetTrackingOption(TrackerManager.TrackingOption.NORMAL_TRACKING);
        TrackerManager.GetInstance().StopTracker();
        TrackerManager.GetInstance().DestroyTracker();

        StopCamera();
    }

    private void StartCamera()
    {
        if (cameraStartDone == false)
        {
            ResultCode resultCode = CameraDevice.GetInstance().Start();
            if (resultCode == ResultCode.Success)
            {
                cameraStartDone = true;
            }
        }
    }

    private void StopCamera()
    {
        if (cameraStartDone == true)
        {
            CameraDevice.GetInstance().Stop();
            cameraStartDone = false;
        }
    }

    /// <summary>
    /// The tracker is switched directly here, and isInstantTracking is set last so the next Update
    /// takes the instant path; OnClickStart toggles, so calling this while a surface search is
    /// active quits it.
    /// </summary>
    public void SetInstantTracking()
    {
        TrackerManager.GetInstance().StopTracker();
        TrackerManager.GetInstance().StartTracker(TrackerManager.TRACKER_TYPE_INSTANT);
        OnClickStart();
        isInstantTracking = true;
    }

    private void SetInstantTrackables()
    {
        instantTrackable = FindObjectOfType<InstantTrackableBehaviour>();
    }

    private void UpdateInstantTracking()
    {
        Debug.LogError("Pre UpdateTrackingState");
        TrackingState state = TrackerManager.GetInstance().UpdateTrackingState();
        Debug.LogError("Pre GetTrackingResult");
        TrackingResult trackingResult = state.GetTrackingResult();
        Debug.LogError("Pre GetTrackable result is " + trackingResult.GetCount());
        // With no result the instant trackable is told it failed and the frame ends.
        if (trackingResult.GetCount() == 0)
        {
            instantTrackable.OnTrackFail();
            return;
        }

        Trackable trackable = trackingResult.GetTrackable(0);

        Debug.LogError("Pre poseMatrix");
        // The pose is offset by touchSumPosition, which OnClickStart resets to zero when a surface
        // search begins.
        Matrix4x4 poseMatrix = trackable.GetPose() * Matrix4x4.Translate(touchSumPosition);
        Debug.LogError("Pre OnTrackSuccess");
        instantTrackable.OnTrackSuccess(trackable.GetId(), trackable.GetName(), poseMatrix);
    }

    /// <summary>
    /// Alternates between starting and quitting a surface search, with findSurfaceDone recording
    /// which one comes next.
    /// </summary>
    public void OnClickStart()
    {
            if (findSurfaceDone == false)
            {
                TrackerManager.GetInstance().FindSurface();
                findSurfaceDone = true;
                touchSumPosition = Vector3.zero;
            }
            else
            {
                TrackerManager.GetInstance().QuitFindingSurface();
                findSurfaceDone = false;
            }
        }
    }
