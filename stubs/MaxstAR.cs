// Stand-in for the MAXST AR tracking SDK (maxstAR) and its camera device, not a rebuild. The camera
// sees what the host puts in CameraDevice.seen: names, each with a pose. The image tracker reports
// what is both loaded and seen while camera and tracker run; the instant tracker reports one
// surface, at the pose of the first thing seen, while a surface search is on.
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine;

namespace maxstAR
{
    public enum ResultCode { Success }

    public enum StorageType { AbsolutePath, StreamingAssets }

    public class CameraDevice
    {
        private static readonly CameraDevice instance = new CameraDevice();

        public Dictionary<string, Matrix4x4> seen = new Dictionary<string, Matrix4x4>();
        internal bool running;

        public static CameraDevice GetInstance()
        {
            return instance;
        }

        public ResultCode Start()
        {
            running = true;
            return ResultCode.Success;
        }

        public void Stop()
        {
            running = false;
        }
    }

    public class TrackerManager
    {
        public enum TrackingOption { NORMAL_TRACKING, EXTEND_TRACKING, MULTI_TRACKING }

        public const int TRACKER_TYPE_IMAGE = 2;
        public const int TRACKER_TYPE_INSTANT = 32;
        private static readonly TrackerManager instance = new TrackerManager();

        private List<string> added = new List<string>();
        private List<string> loaded = new List<string>();
        private int runningTracker;
        private TrackingOption option;
        private bool findingSurface;

        public static TrackerManager GetInstance()
        {
            return instance;
        }

        /// <summary>
        /// This stub reads no file and ignores isAndroidAssetFile, unlike the SDK, which loads the
        /// map data from that path; it only records the file name without extension, which
        /// UpdateTrackingState later matches against the names in CameraDevice.seen.
        /// </summary>
        public void AddTrackerData(string trackerMapPath, bool isAndroidAssetFile)
        {
            added.Add(Path.GetFileNameWithoutExtension(trackerMapPath));
        }

        public void LoadTrackerData()
        {
            loaded = added;
            added = new List<string>();
        }

        public void StartTracker(int trackerType)
        {
            runningTracker = trackerType;
        }

        public void StopTracker()
        {
            runningTracker = 0;
        }

        public void DestroyTracker()
        {
            runningTracker = 0;
            loaded.Clear();
            findingSurface = false;
        }

        public void SetTrackingOption(TrackingOption option)
        {
            this.option = option;
        }

        public void FindSurface()
        {
            findingSurface = true;
        }

        public void QuitFindingSurface()
        {
            findingSurface = false;
        }

        public TrackingState UpdateTrackingState()
        {
            IEnumerable<KeyValuePair<string, Matrix4x4>> found = Enumerable.Empty<KeyValuePair<string, Matrix4x4>>();
            Dictionary<string, Matrix4x4> seen = CameraDevice.GetInstance().seen;
            if (CameraDevice.GetInstance().running && runningTracker == TRACKER_TYPE_IMAGE)
            {
                found = seen.Where(s => loaded.Contains(s.Key)).Take(option == TrackingOption.MULTI_TRACKING ? 3 : 1);
            }
            else if (CameraDevice.GetInstance().running && runningTracker == TRACKER_TYPE_INSTANT && findingSurface)
            {
                found = seen.Take(1);
            }
            return new TrackingState(found.Select(s => new Trackable(loaded.IndexOf(s.Key).ToString(), s.Key, s.Value)).ToList());
        }
    }

    public class TrackingState
    {
        private readonly TrackingResult result;

        internal TrackingState(List<Trackable> trackables)
        {
            result = new TrackingResult(trackables);
        }

        public TrackingResult GetTrackingResult()
        {
            return result;
        }
    }

    public class TrackingResult
    {
        private readonly List<Trackable> trackables;

        internal TrackingResult(List<Trackable> trackables)
        {
            this.trackables = trackables;
        }

        public int GetCount()
        {
            return trackables.Count;
        }

        public Trackable GetTrackable(int index)
        {
            return trackables[index];
        }
    }

    public class Trackable
    {
        private readonly string id;
        private readonly string name;
        private readonly Matrix4x4 pose;

        internal Trackable(string id, string name, Matrix4x4 pose)
        {
            this.id = id;
            this.name = name;
            this.pose = pose;
        }

        public string GetId()
        {
            return id;
        }

        public string GetName()
        {
            return name;
        }

        public Matrix4x4 GetPose()
        {
            return pose;
        }
    }

    public abstract class AbstractImageTrackableBehaviour : MonoBehaviour
    {
        public string TrackableName;
        public string TrackerDataFileName = "";
        public StorageType StorageType;

        public virtual void OnTrackSuccess(string id, string name, Matrix4x4 poseMatrix)
        {
        }

        public virtual void OnTrackFail()
        {
        }
    }

    public class InstantTrackableBehaviour : MonoBehaviour
    {
        public void OnTrackSuccess(string id, string name, Matrix4x4 poseMatrix)
        {
            transform.position = MatrixUtils.PositionFromMatrix(poseMatrix);
            transform.rotation = MatrixUtils.QuaternionFromMatrix(poseMatrix);
            ShowRenderers(true);
        }

        public void OnTrackFail()
        {
            ShowRenderers(false);
        }

        private void ShowRenderers(bool show)
        {
            foreach (Renderer renderer in GetComponentsInChildren<Renderer>(true))
            {
                renderer.enabled = show;
            }
        }
    }

    public static class MatrixUtils
    {
        public static Vector3 PositionFromMatrix(Matrix4x4 m)
        {
            return new Vector3(m[0, 3], m[1, 3], m[2, 3]);
        }

        public static Quaternion QuaternionFromMatrix(Matrix4x4 m)
        {
            return new Quaternion(
                System.MathF.CopySign(System.MathF.Sqrt(System.Math.Max(0, 1 + m[0, 0] - m[1, 1] - m[2, 2])) / 2, m[2, 1] - m[1, 2]),
                System.MathF.CopySign(System.MathF.Sqrt(System.Math.Max(0, 1 - m[0, 0] + m[1, 1] - m[2, 2])) / 2, m[0, 2] - m[2, 0]),
                System.MathF.CopySign(System.MathF.Sqrt(System.Math.Max(0, 1 - m[0, 0] - m[1, 1] + m[2, 2])) / 2, m[1, 0] - m[0, 1]),
                System.MathF.Sqrt(System.Math.Max(0, 1 + m[0, 0] + m[1, 1] + m[2, 2])) / 2);
        }
    }
}
