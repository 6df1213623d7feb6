/*
 * Finishes dialog phrases automatically while autoplay is on. At start and after every scene load
 * it polls every 0.2 s for a DialogManager and subscribes to OnPhraseTextEnded. Once a phrase is
 * fully shown, it waits waitSeconds and then calls Finish(false).
 */
using System.Collections;
using UnityEngine;
using UnityEngine.SceneManagement;

public class DialogManagerAutoplayer : MonoBehaviour {
    public bool autoplay = false;
    public float waitSeconds = 0.5f;

    private DialogManager dialogManager = null;
    private Coroutine pollCoroutine = null;

    private void Awake() {
        SceneManager.sceneLoaded += SceneManagerOnSceneLoaded;
    }

    private void Start() {
        StartPolling();
    }

    private void OnDestroy() {
        SceneManager.sceneLoaded -= SceneManagerOnSceneLoaded;
    }

    private void SceneManagerOnSceneLoaded(Scene arg0, LoadSceneMode arg1) {
        StartPolling();
    }

    /// <summary>
    /// Unsubscribes from the previous manager and stops any running poll, so each restart leaves a
    /// single handler and a single poll.
    /// </summary>
    void StartPolling() {
        if (dialogManager != null) {
            dialogManager.OnPhraseTextEnded -= DialogManagerOnOnPhraseDisplayed;
        }

        dialogManager = null;

        if (pollCoroutine != null) {
            StopCoroutine(pollCoroutine);
        }

        pollCoroutine = StartCoroutine(PollDialogManager());
    }

    private void DialogManagerOnOnPhraseDisplayed() {
        if (!autoplay) {
            return;
        }
        StartCoroutine(NextPhrase());
    }

    IEnumerator PollDialogManager() {
        while (dialogManager == null) {
            dialogManager = FindObjectOfType<DialogManager>();
            if (dialogManager != null) {
                dialogManager.OnPhraseTextEnded += DialogManagerOnOnPhraseDisplayed;
            }
            else {
                yield return new WaitForSeconds(0.2f);
            }
        }
    }

    /// <summary>
    /// The manager is captured first; if a scene load replaced or cleared it during the wait, the
    /// phrase is left alone.
    /// </summary>
    IEnumerator NextPhrase() {
        DialogManager manager = dialogManager;
        yield return new WaitForSeconds(waitSeconds);
        if (manager != null && manager == dialogManager) {
            manager.Finish(false);
        }
    }
}
