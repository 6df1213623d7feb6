/*
 * Mirrors the game camera's position and orthographic size every frame while active, then switches
 * itself off renderTime seconds after the latest activation and raises OnFinishRender. Enabling
 * the object clears its render texture and restarts that timer. When the board finishes setup, it
 * collects the objects tagged "border", shows them during each render window and hides them again
 * when the window ends.
 */
using UnityEngine;
using Pelmelio.Core.Data;
using Pelmelio.Core.Utils;
using System;

[RequireComponent(typeof(Camera))]
public class GM3BackgroundCamera : MonoBehaviour
{
  public Camera gameCamera;
  public float renderTime = 1.5f;

  protected Camera cameraCached;
  protected bool copyCamera = true;
  protected GameObject[] initialBorders;

  public static event Action OnFinishRender;

  void OnEnable()
  {
    GL.Clear(true, true, Color.black);

    cameraCached = GetComponent<Camera>();
    // The target texture must be set, or this line throws; discarding its color and depth drops
    // any image left from the previous window.
    cameraCached.targetTexture.DiscardContents(true, true);

    ActivateRender();
  }

  void Awake()
  {
    Match3BoardRenderer.OnBoardFinishedSetup += HandleOnBoardFinishedSetup;
  }

  void Update()
  {
    if (copyCamera)
    {
      // Copy from the gameCamera.
      cameraCached.transform.position = gameCamera.transform.position;
      cameraCached.orthographicSize = gameCamera.orthographicSize;
    }
  }

  void OnDestroy()
  {
    Match3BoardRenderer.OnBoardFinishedSetup -= HandleOnBoardFinishedSetup;
  }

  public void ActivateRender()
  {
    ActiveBorders(true);
    copyCamera = true;
    // Every call replaces any pending DisableRender, so the camera turns off renderTime seconds
    // after the latest activation.
    CancelInvoke("DisableRender");
    Invoke("DisableRender", renderTime);
  }

  void HandleOnBoardFinishedSetup(Match3BoardRenderer obj)
  {
    // The tagged objects are captured once per board setup, and until then ActiveBorders does
    // nothing.
    initialBorders = GameObject.FindGameObjectsWithTag("border");
    ActivateRender();
  }

  void DisableRender()
  {
    ActiveBorders(false);

    copyCamera = false;
    // Deactivating stops Update, and re-enabling the object runs OnEnable again, which starts a
    // new render window.
    gameObject.SetActive(false);

    if (OnFinishRender != null)
    {
      OnFinishRender();
    }
  }

  void ActiveBorders(bool enable)
  {
    if (initialBorders != null)
    {
      foreach (GameObject border in initialBorders)
      {
        border.SetActive(enable);
      }
    }
  }
}
