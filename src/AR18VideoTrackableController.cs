/*
 * Shows or hides a marker's child renderers and colliders as tracking is found or lost, and
 * manages a child video. When tracking is found, an auto-play video that is paused, ready, stopped
 * or at its end is started, after every other playing video in the scene is paused. After a loss,
 * Update pauses the video once tracking has stayed lost for more than two seconds. The three state
 * fields are shared between the tracking callbacks and Update. Start calls OnTrackingLost so the
 * content begins hidden.
 */
using Vuforia;
using UnityEngine;


public class AR18VideoTrackableController : MonoBehaviour, IAR18EventController
{
    #region PRIVATE_MEMBER_VARIABLES
    /// <summary>
    /// Keeps Update from acting before the first detection, including after the hidden state set by
    /// Start.
    /// </summary>
    bool mHasBeenFound = false;
    bool mLostTracking = false;
    /// <summary>
    /// Reset to zero on each loss and advanced by frame time in Update while a loss is pending.
    /// </summary>
    float mSecondsSinceLost = 0f;
    #endregion // PRIVATE_MEMBER_VARIABLES


    #region UNTIY_MONOBEHAVIOUR_METHODS

    void Start()
    {
        OnTrackingLost();
    }

    void Update()
    {
        if (mHasBeenFound && mLostTracking)
        {
            // The pause happens on the first frame past 2 seconds. Clearing mLostTracking stops
            // the timer and further checks until the next loss.
            if (mSecondsSinceLost > 2.0f)
            {
                // After we have lost tracking for 2 seconds pause the video
                VideoPlaybackBehaviour video = GetComponentInChildren<VideoPlaybackBehaviour>();
                if (video != null)
                {
                    if (video.CurrentState == VideoPlayerHelper.MediaState.PLAYING)
                    {
                        video.VideoPlayer.Pause();
                    }
                }

                mLostTracking = false;
            }

            // Increase the number of seconds since tracking for the target was last lost
            mSecondsSinceLost += Time.deltaTime;
        }
    }

    #endregion // UNTIY_MONOBEHAVIOUR_METHODS


    #region PUBLIC_METHODS

    public bool OnTrackingFound(bool isShow)
    {
        // When isShow is false, nothing is enabled and the tracking flags are left unchanged, so a
        // timed pause pending from an earlier loss still goes ahead.
        if (!isShow) return false;

        Renderer[] rendererComponents = GetComponentsInChildren<Renderer>();
        Collider[] colliderComponents = GetComponentsInChildren<Collider>();

        // Enable rendering:
        foreach (Renderer component in rendererComponents)
        {
            component.enabled = true;
        }

        // Enable colliders:
        foreach (Collider component in colliderComponents)
        {
            component.enabled = true;
        }

        VideoPlaybackBehaviour video = GetComponentInChildren<VideoPlaybackBehaviour>();
        if (video != null)
        {
            if (video.AutoPlay)
            {
                // Playback is started only when the video can be played on a texture.
                if (video.VideoPlayer.IsPlayableOnTexture())
                {
                    VideoPlayerHelper.MediaState state = video.VideoPlayer.GetStatus();
                    if (state == VideoPlayerHelper.MediaState.PAUSED ||
                        state == VideoPlayerHelper.MediaState.READY  ||
                        state == VideoPlayerHelper.MediaState.STOPPED)
                    {
                        // Pause all other videos before starting
                        this.PauseOtherVideos(video);

                        video.VideoPlayer.Play(false, 0);
                    }
                    else if (state == VideoPlayerHelper.MediaState.REACHED_END)
                    {
                        // Pause all other videos before starting
                        this.PauseOtherVideos(video);

                        // An ended video is handled the same way as a paused, ready or stopped
                        // one, with the same Play arguments.
                        video.VideoPlayer.Play(false, 0);
                    }
                }
            }
        }

        mHasBeenFound = true;
        // Cancels any timed pause still pending from an earlier loss.
        mLostTracking = false;
        return true;
    }

    public void OnTrackingLost()
    {
        Renderer[] rendererComponents = GetComponentsInChildren<Renderer>();
        Collider[] colliderComponents = GetComponentsInChildren<Collider>();

        // Disable rendering:
        foreach (Renderer component in rendererComponents)
        {
            component.enabled = false;
        }

        // Disable colliders:
        foreach (Collider component in colliderComponents)
        {
            component.enabled = false;
        }

        mLostTracking = true;
        mSecondsSinceLost = 0f;
    }
    #endregion // PUBLIC_METHODS

    #region PRIVATE_METHODS

    private void PauseOtherVideos(VideoPlaybackBehaviour currentVideo)
    {
        // Searches every VideoPlaybackBehaviour in the scene, not just this marker's children, and
        // pauses only the ones currently playing.
        VideoPlaybackBehaviour[] videos = (VideoPlaybackBehaviour[])GameObject.FindObjectsOfType(typeof(VideoPlaybackBehaviour));
        foreach (VideoPlaybackBehaviour video in videos)
        {
            if (video != currentVideo)
            {
                if (video.CurrentState == VideoPlayerHelper.MediaState.PLAYING)
                {
                    video.VideoPlayer.Pause();
                }
            }
        }
    }

    #endregion // PRIVATE_METHODS


}
