/*
 * Applies a landscape or portrait configuration to both the camera-size component and the board
 * camera controller. At board setup, the configuration comes from the orientation manager's
 * current orientation when autorotation is on, and from ForcedOrientation otherwise. With
 * autorotation on, later orientation changes apply the matching configuration and reactivate the
 * background camera so it renders the new view. The subscriptions made in Start are removed in
 * OnDestroy.
 */
using UnityEngine;
using Pelmelio.Core.Controller;
using Pelmelio.Core.Utils;
using Pelmelio.Core.Data;

public class GM3GameCameraOrientationListener : MonoBehaviour
{
  #region Public Attributes
  public GM3BackgroundCamera BGCamera;
  public BoardCameraController CurrentController;

  public CameraSize CurrentCamera;
  public GM3GameCameraConfig LandscapeConfig;
  public GM3GameCameraConfig PortraitConfig;
  public bool EnableAutorotation = true;
  public GM3ScreenOrientation ForcedOrientation = GM3ScreenOrientation.Landscape;

  #endregion

  #region Unity Methods
  void Start()
  {
    if (EnableAutorotation)
    {
      Singleton<GM3OrientationManager>.Instance.OnOrientationChanged += HandLeOnOrientationChanged;
    }
    Match3BoardRenderer.OnBoardFinishedSetup += HandleOnBoardFinishedSetup;

    // Both handlers use these two references, so they rely on Start having run before board setup
    // or an orientation event.
    CurrentController = Singleton<ControllerManager>.Instance.GetController<BoardCameraController>();
    CurrentCamera = GetComponent<CameraSize>();
  }

  void HandleOnBoardFinishedSetup(Match3BoardRenderer obj)
  {
    if (EnableAutorotation)
    {
      // Any orientation other than Landscape gets the portrait configuration; the same holds for
      // ForcedOrientation below.
      if ((Singleton<GM3OrientationManager>.Instance).CurrentOrientation == GM3ScreenOrientation.Landscape)
      {
        this.CurrentCamera.SetConfiguration(LandscapeConfig);
        this.CurrentController.SetConfiguration(LandscapeConfig);
      }
      else
      {
        this.CurrentCamera.SetConfiguration(PortraitConfig);
        this.CurrentController.SetConfiguration(PortraitConfig);
      }
    }
    else
    {
      if (this.ForcedOrientation == GM3ScreenOrientation.Landscape)
      {
        this.CurrentCamera.SetConfiguration(LandscapeConfig);
        this.CurrentController.SetConfiguration(LandscapeConfig);
      }
      else
      {
        this.CurrentCamera.SetConfiguration(PortraitConfig);
        this.CurrentController.SetConfiguration(PortraitConfig);
      }
    }
  }

  protected virtual void HandLeOnOrientationChanged(GM3ScreenOrientation newOrientation)
  {
    if (newOrientation == GM3ScreenOrientation.Landscape)
    {
      this.CurrentController.SetConfiguration(LandscapeConfig);
      this.CurrentCamera.SetConfiguration(LandscapeConfig);
    }
    else
    {
      this.CurrentCamera.SetConfiguration(PortraitConfig);
      this.CurrentController.SetConfiguration(PortraitConfig);
    }

    if (BGCamera != null)
    {
      // Activating the background camera runs its OnEnable, which clears its texture and renders
      // for its renderTime before it turns itself off.
      BGCamera.gameObject.SetActive(true);
    }
  }

  void OnDestroy()
  {
    // IsInstanceValid is checked first, because reading Instance during shutdown could create a
    // new manager just to unsubscribe from it.
    if (EnableAutorotation && Singleton<GM3OrientationManager>.IsInstanceValid)
    {
      Singleton<GM3OrientationManager>.Instance.OnOrientationChanged -= HandLeOnOrientationChanged;
    }

    Match3BoardRenderer.OnBoardFinishedSetup -= HandleOnBoardFinishedSetup;
  }
  #endregion
}
