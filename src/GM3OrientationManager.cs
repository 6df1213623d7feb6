/*
 * Polls the screen size every frame, reporting Landscape when it is wider than tall and Portrait
 * when it is taller than wide. A square screen keeps the previous orientation, and listeners are
 * called only on a change.
 */
using UnityEngine;
using Pelmelio.Core.Utils;

public class GM3OrientationManager : Singleton<GM3OrientationManager>
{
  #region Public Attributes
  public GM3ScreenOrientation CurrentOrientation;
  public System.Action<GM3ScreenOrientation> OnOrientationChanged;
  #endregion

  #region Unity Methods

  void Awake()
  {
  }

  void Update()
  {
    if (Screen.width > Screen.height)
    {
      this.RaiseOnOrientationChanged(GM3ScreenOrientation.Landscape);
    }
    else if (Screen.width < Screen.height)
    {
      this.RaiseOnOrientationChanged(GM3ScreenOrientation.Portrait);
    }
  }
  #endregion

  #region Private and Proctected Methods

  void RaiseOnOrientationChanged(GM3ScreenOrientation newOrientation)
  {
    if (CurrentOrientation != newOrientation)
    {
      if (this.OnOrientationChanged != null)
      {
        this.OnOrientationChanged(newOrientation);
      }
      // This is set after the callback, so listeners that read CurrentOrientation during the call
      // still see the old value.
      CurrentOrientation = newOrientation;
    }
  }
  #endregion

}
