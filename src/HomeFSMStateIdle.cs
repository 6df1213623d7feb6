/*
 * Idle home state. It shows the intro panel and, once the show animation completes, listens for
 * any button click and for the end of the intro video. In a non-debug first session the video
 * plays once per app session, right after the panel appears. In a debug build it plays instead on
 * the first Play click, after the cheats UI shrinks away. Once the video has ended, a tap on the
 * video or a timeout moves to the exit state; otherwise Play exits directly.
 */
using UnityEngine;
using System;
using DG.Tweening;

[Serializable]
public class HomeFSMStateIdle : FSM.State
{
    public GameObject cheatsUI;

    private UIButtonClick videoButton;
    private UIAnimations uiAnimations;
    private VideoComponentListener videoListener;
    private bool videoFinished;
    private GameObject videoUI;

    // Keep track if the video has been played once in the app session
    private static bool videoAlreadyPlayed = false;

    public override void Enter()
    {
        base.Enter();
        videoUI = HomeFSM.Instance.introPanel.transform.Find("VideoUI").gameObject;
        videoButton = videoUI.GetComponentInChildren<UIButtonClick>();

        videoButton.mute = true;
        videoListener = HomeFSM.Instance.introPanel.GetComponentInChildren<VideoComponentListener>(true);
        uiAnimations = HomeFSM.Instance.introPanel.GetComponent<UIAnimations>();
             
        HomeFSM.Instance.introPanel.SetActive(true);

        bool isFirstSession = ToscanaBlackboard.Instance.IsFirstSession;

        if (isFirstSession && !videoAlreadyPlayed && !Debug.isDebugBuild)
        {
            videoAlreadyPlayed = true;
            uiAnimations.PlayAnimation("ShowFirstSession", () => 
                {
                    FTUELogger.LogFTUEAnalytic("OpenVideo");
                    PlayVideo();
                    SubscribeToButtons(true);
                });
        }
        else
        {
            uiAnimations.PlayShowAnimation(() => SubscribeToButtons(true));
        }
    }

    public override void Exit()
    {
        base.Exit();
        // Unsubscribing here stops later clicks or video events from changing state; the hide
        // animation gets an empty callback.
        SubscribeToButtons(false);
        uiAnimations.PlayHideAnimation(() => { });
    }

    private void SubscribeToButtons(bool subscribe)
    {
        if (subscribe)
        {
            UIButtonClick.onAnyButtonClick += UIButtonClick_onAnyButtonClick;
            videoListener.OnVideoFinished += VideoListener_OnVideoFinished;
        }
        else
        {
            UIButtonClick.onAnyButtonClick -= UIButtonClick_onAnyButtonClick;
            videoListener.OnVideoFinished -= VideoListener_OnVideoFinished;
        }
    }

    private void VideoListener_OnVideoFinished(VideoComponentListener obj)
    {
        FTUELogger.LogFTUEAnalytic("CloseVideo");
        videoFinished = true;
        // Force video to be closed after X seconds
        fsm.DoAfterSeconds(18, () => 
            {
                // The delayed close acts only while this state is still current, so the timer
                // cannot force an exit after the state was left.
                if (fsm.currentState == this)
                {
                    // Reuses the click handler with the video tag; videoFinished is already true
                    // here, so this takes the exit path.
                    UIButtonClick_onAnyButtonClick("VideoUI", null);
                }
            });
    }

    private void UIButtonClick_onAnyButtonClick(string tag, UIButtonClick button)
    {
        if (tag == "BtnPlay")
        {
            // In a debug first session the first Play click shows the video instead of exiting;
            // later clicks exit.
            if (Debug.isDebugBuild && ToscanaBlackboard.Instance.IsFirstSession && !videoAlreadyPlayed)
            {
                cheatsUI.transform.DOScale(0, .3f);

                videoAlreadyPlayed = true;
                uiAnimations.PlayAnimation("ShowFirstSession", () => 
                    {
                        FTUELogger.LogFTUEAnalytic("OpenVideo");
                        PlayVideo();
                    });
            }
            else
            {
                ToExitState();
            }
        }
        else if (tag == "VideoUI" && videoFinished)
        {
            FTUELogger.LogFTUEAnalytic("TapVideo");
            ToExitState();
        }
    }

    private void PlayVideo()
    {
        videoUI.SetActive(true);
        videoListener.PlayVideo();
        uiAnimations.PlayAnimation("ShowVideo");
    }

    private void ToExitState()
    {
        fsm.ChangeState(HomeFSM.Instance.stateExit);
    }
}
