// Stand-in for Vuforia (the AR device): markers whose status the device sets through
// OnTrackerUpdate, telling the registered handlers, and a video player that keeps its state.
using System.Collections.Generic;
using UnityEngine;

namespace Vuforia
{
    public interface ITrackableEventHandler
    {
        void OnTrackableStateChanged(TrackableBehaviour.Status previousStatus, TrackableBehaviour.Status newStatus);
    }

    public class TrackableBehaviour : MonoBehaviour
    {
        public enum Status { NOT_FOUND, DETECTED, TRACKED, EXTENDED_TRACKED }

        readonly List<ITrackableEventHandler> handlers = new List<ITrackableEventHandler>();

        public string TrackableName { get; set; }
        public Status CurrentStatus { get; private set; }

        public void RegisterTrackableEventHandler(ITrackableEventHandler handler) { handlers.Add(handler); }

        // The device's call when the camera sees or loses the marker.
        public void OnTrackerUpdate(Status newStatus)
        {
            Status previous = CurrentStatus;
            CurrentStatus = newStatus;
            foreach (ITrackableEventHandler handler in handlers.ToArray()) handler.OnTrackableStateChanged(previous, newStatus);
        }
    }

    public class VideoPlaybackBehaviour : MonoBehaviour
    {
        public bool AutoPlay = true;
        public VideoPlayerHelper VideoPlayer { get; } = new VideoPlayerHelper();
        public VideoPlayerHelper.MediaState CurrentState { get { return VideoPlayer.GetStatus(); } }
    }

    public class VideoPlayerHelper
    {
        public enum MediaState { REACHED_END, PAUSED, STOPPED, PLAYING, READY, NOT_READY, ERROR }

        MediaState state = MediaState.READY;

        public bool IsPlayableOnTexture() { return true; }
        public MediaState GetStatus() { return state; }
        public bool Play(bool fullScreen, float seekPosition) { state = MediaState.PLAYING; return true; }
        public bool Pause() { state = MediaState.PAUSED; return true; }
    }
}
