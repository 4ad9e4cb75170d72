/*
 * Plays a cached video file inside a UI RawImage. Play starts a coroutine that adds a VideoPlayer
 * and AudioSource to this object if they are missing and prepares the file at the data's
 * CachePath. It then resizes the view to fit the box while keeping the video's proportions, starts
 * video and sound, and notifies OnVideoPlay. Stop ends that coroutine, destroys both components so
 * the next Play adds fresh ones, clears the image and notifies OnVideoStop. Both notifications go
 * through Loom.QueueOnMainThread and carry the data from the latest Play call.
 */
using System.Collections;
using System;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Video;

public class VideoStreamer : MonoBehaviour
{
    public Action<InHouseAdData> OnVideoPlay, OnVideoStop;

    public GameObject videoBox;
    public GameObject videoView;
    public GameObject buttonCloseVideo;

    private VideoPlayer videoPlayer;
    private AudioSource audioSource;

    private InHouseAdData inHouseAdData;

    /// <summary>
    /// Set by Pause and cleared by Stop or by a new playback.
    /// </summary>
    private bool isPaused;
    public bool enableAspectRatio = true;

    /// <summary>
    /// False from the moment playback starts until two real-time seconds later, and false before
    /// any playback.
    /// </summary>
    public bool IsUserInteractionEnabled
    {
        get;
        private set;
    }
    // Use this for initialization
    void Start()
    {
        // Keeps the app running while it is in the background.
        Application.runInBackground = true;

    }

    public void Play(InHouseAdData inHouseAdData)
    {
        this.inHouseAdData = inHouseAdData;
        // A null argument still replaces the stored data but starts nothing.
        if (inHouseAdData != null)
            StartCoroutine(PlayVideo(inHouseAdData));
    }

    public void Pause()
    {
        // Calls the components directly, so a playback must have created them first.
        if (!isPaused)
        {
            videoPlayer.Pause();
            audioSource.Pause();
            isPaused = true;
        }
    }

    public void Stop()
    {
        isPaused = false;
        // Ends a PlayVideo still waiting on the player that is destroyed below.
        StopAllCoroutines();
        if (videoPlayer != null)
        {
            videoPlayer.Stop();
            Destroy(videoPlayer);
        }
        if (audioSource != null)
        {
            audioSource.Stop();
            Destroy(audioSource);
        }

        if (videoView != null)
        {
            RawImage rawImage = videoView.GetComponent<RawImage>();
            rawImage.texture = null;
        }

        if (OnVideoStop != null)
        {
            Loom.QueueOnMainThread(() => OnVideoStop(this.inHouseAdData));
        }
    }

    public bool IsPlaying()
    {
        if (videoPlayer != null) return videoPlayer.isPlaying;
        return false;
    }
    /// <summary>
    /// Play Video
    /// </summary>
    IEnumerator PlayVideo(InHouseAdData inHouseAdData)
    {

        // Add VideoPlayer to the GameObject
        if (videoPlayer == null)
        {
            videoPlayer = gameObject.AddComponent<VideoPlayer>();
        }
        if (audioSource == null)
        {
            // Add AudioSource
            audioSource = gameObject.AddComponent<AudioSource>();
        }

        videoPlayer.playOnAwake = false;
        videoPlayer.aspectRatio = VideoAspectRatio.NoScaling;

        audioSource.playOnAwake = false;
        audioSource.Pause();

        videoPlayer.source = VideoSource.VideoClip;

        videoPlayer.source = VideoSource.Url;
        // The video is read from the file path in the ad data, set as a URL source.
        videoPlayer.url = inHouseAdData.CachePath;


        // Sends the sound through the AudioSource; the track is enabled and bound before Prepare
        // is called.
        videoPlayer.audioOutputMode = VideoAudioOutputMode.AudioSource;

        videoPlayer.EnableAudioTrack(0, true);
        videoPlayer.SetTargetAudioSource(0, audioSource);

        videoPlayer.Prepare();

        //Wait until video is prepared
        while (!videoPlayer.isPrepared)
        {
            yield return null;
        }

        if (enableAspectRatio)
        {
            //Change scaling according to VideoPlayer height-width
            float width = videoPlayer.texture.width;
            float height = videoPlayer.texture.height;
            // Example: a 1920x1080 video in an 800x600 box is landscape, so it first gets height
            // 600 and width 1066.7; that is wider than 800, so it becomes 800 wide and 450 high.
            float aspectRatio = width / height;

            float viewWidth = videoBox.GetComponent<RectTransform>().rect.width;
            float viewHeight = videoBox.GetComponent<RectTransform>().rect.height;

            //START -  Making it compatible for Portrait and Landscape
            if (width > height)
            {
                height = viewHeight;
                width = viewHeight * aspectRatio;
            }
            else
            {
                width = viewWidth;
                height = viewWidth / aspectRatio;
            }

            // If fitting to one side overflows the box, fit to the other side instead.
            if (width > viewWidth || height > viewHeight)
            {
                if (width > height)
                {
                    width = viewWidth;
                    height = viewWidth / aspectRatio;
                }
                else
                {
                    height = viewHeight;
                    width = viewHeight * aspectRatio;
                }
            }
            //END -  Making it compatible for Portrait and Landscape

            videoView.GetComponent<RectTransform>().SetSizeWithCurrentAnchors(RectTransform.Axis.Horizontal, width);
            videoView.GetComponent<RectTransform>().SetSizeWithCurrentAnchors(RectTransform.Axis.Vertical, height);

            // Adusting Position of Close Video Button
            if (buttonCloseVideo != null)
            {
                Vector3 buttonPosition = buttonCloseVideo.GetComponent<RectTransform>().localPosition;
                // Computed after the resize, so the view's rect and the fitted size already agree.
                buttonPosition.x = (videoView.GetComponent<RectTransform>().rect.xMin + width);
                buttonPosition.y = (videoView.GetComponent<RectTransform>().rect.yMin + height);
                buttonCloseVideo.GetComponent<RectTransform>().localPosition = buttonPosition;

            }
        }

        // Assign the Video from Video Player to Raw Image to be projected in Canvas 
        RawImage rawImage = videoView.GetComponent<RawImage>();
        // The player's texture is assigned only after preparation, once it exists.
        rawImage.texture = videoPlayer.texture;

        // Play Video
        videoPlayer.Play();

        // Play Sound
        audioSource.Play();

        isPaused = false;
        // Interaction is blocked now and allowed again two real-time seconds later, unless Stop
        // ends this coroutine first, which leaves it false.
        IsUserInteractionEnabled = false;
        if (OnVideoPlay != null)
        {
            Loom.QueueOnMainThread(() => OnVideoPlay(this.inHouseAdData));
        }

        yield return new WaitForSecondsRealtime(2);
        IsUserInteractionEnabled = true;

        yield return null;
    }
}
