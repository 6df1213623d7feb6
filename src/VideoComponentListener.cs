using System;
using UnityEngine;

/// <summary>
/// Plays the intro video and tells its listeners when it has finished.
/// </summary>
public class VideoComponentListener : MonoBehaviour
{
    /// <summary>Length of the video in seconds.</summary>
    public float videoLength = 10f;

    public event Action<VideoComponentListener> OnVideoFinished;

    public bool IsPlaying { get; private set; }

    public void PlayVideo()
    {
        IsPlaying = true;
        this.DoAfterSeconds(videoLength, () =>
        {
            IsPlaying = false;
            OnVideoFinished.SafeInvoke(this);
        });
    }
}
