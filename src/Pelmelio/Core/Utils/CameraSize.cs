/*
 * Positions the game, effects and board-mask cameras over the board once the board renderer
 * reports that setup is finished, and announces scroll events. InitCamera reads the current board
 * data, centres all three cameras and raises OnFinishCameraScroll, which BoardCameraController
 * uses to refresh its board reference. Scrolling is marked as enabled only after enableScrollDelay
 * seconds. Private helpers derive an orthographic size and a board rectangle in pixels from the
 * screen size and piece positions, and they share _pixelsToUnits.
 */
using System;
using DG.Tweening;
using Pelmelio.Core.Data;
using UnityEngine;

namespace Pelmelio.Core.Utils
{
    public class CameraSize : MonoBehaviour
    {
        public static event Action OnFinishCameraScroll;
        public static event Action OnCurrentlyCameraScroll;

        public float margin = 1f;
        public Vector3 focusOffset = Vector3.zero;
        public float smoothSpeed = 3f;
        public float enableScrollDelay = 1f;
        public bool initScrooll = false;

        public Camera cameraCached;
        public Camera cameraFX;
        public Camera cameraBoardMask;

        BoardData boardData;

        /// <summary>
        /// Starts at -1 and is set to the board's BottomRow by each RaiseFinishScroll.
        /// </summary>
        int currentBottomRow = -1;

        float _incrementScroll = 0f;
        float _targetWidth;
        float _pixelsToUnits;

        bool _alreadyRaised;
        Vector3 _upRowPosition;
        Vector3 _bottomRowPosition;
        Vector3 _middlePoint;
        Vector3 _upPlusHalfPoint;

        bool _isBoardInitialized;


        /// <summary>
        /// Subscribing in Awake means the camera is centred as soon as the renderer finishes setup.
        /// OnDestroy removes the handler from the static event.
        /// </summary>
        void Awake()
        {
            Match3BoardRenderer.OnBoardFinishedSetup += HandleOnBoardFinishedSetup;
        }

        void HandleOnBoardFinishedSetup(Match3BoardRenderer obj)
        {
            InitCamera();
        }

        public void InitCamera()
        {
            boardData = Singleton<Match3BoardGameLogic>.Instance.CurrentBoardData;

            CenterCamera();
            // Invoke finds EnableScroll by its name string, so renaming that method would stop
            // scrolling from ever being enabled, with no compile error.
            Invoke("EnableScroll", enableScrollDelay);
        }

        private void EnableScroll()
        {
            _isBoardInitialized = true;
        }

        /// <summary>
        /// Returns early with an error when no board data is set, and in that case no finish event
        /// is raised.
        /// </summary>
        void CenterCamera()
        {
            if (boardData == null)
            {
                Debug.LogError("[CameraSize] Board Data not found!!");
                return;
            }

            // Calculate bottom position
            _bottomRowPosition = boardData[boardData.NumRows - 1, boardData.NumColumns - 1].transform.position;

            // The bottom reference is the last row's last column, and the top reference is column
            // 0 of the first visible row, NumRows - NumVisibleRows. Pieces must already exist at
            // both cells.
            _upRowPosition = boardData[boardData.NumRows - boardData.NumVisibleRows, 0].transform.position;

            // For example, top (0,-2,0) and bottom (7,-9,0) give a midpoint of (3.5,-5.5,0) before
            // focusOffset is added.
            _middlePoint = _upRowPosition + (_bottomRowPosition - _upRowPosition) / 2;
            _middlePoint += focusOffset;

            _upPlusHalfPoint = -1 * _middlePoint;

            // Calculate camera position
            Vector3 cameraTarget = new Vector3(_middlePoint.x, _middlePoint.y, cameraCached.transform.position.z);

            // When the board has more rows than are visible, the camera uses the negated midpoint
            // y instead. The midpoint x and the camera's own z are kept in both cases.
            if (boardData.NumRows > boardData.NumVisibleRows)
            {
                cameraTarget = new Vector3(_middlePoint.x, _upPlusHalfPoint.y, cameraCached.transform.position.z);
            }

            // All three cameras get the same position so the effects and the board mask stay
            // aligned with the game camera.
            cameraCached.transform.position = cameraTarget;
            cameraFX.transform.position = cameraTarget;
            cameraBoardMask.transform.position = cameraTarget;

            RaiseFinishScroll();
        }

        void RaiseCurrentlyCameraScroll()
        {
            _alreadyRaised = true;

            if (OnCurrentlyCameraScroll != null)
            {
                OnCurrentlyCameraScroll();
            }
        }

        /// <summary>
        /// Resets the scroll state and records BottomRow before any listener runs, so every handler
        /// sees the updated values.
        /// </summary>
        void RaiseFinishScroll()
        {
            _alreadyRaised = false;

            _incrementScroll = 0;
            currentBottomRow = boardData.BottomRow;

            if (OnFinishCameraScroll != null)
            {
                OnFinishCameraScroll();
            }
        }

        float CalculateOrthographicSize()
        {
            float heightPixels, widthPixels;

            float screenWidth = Screen.width;
            float screenHeight = Screen.height;

            // The true screen ratio
            float originalScreenRatio = Mathf.Round(56.25f) / 100f;
            // For example, a 1080x1920 screen gives 0.5625, which rounds to 0.56. That is not
            // above the reference, so the else branch runs with heightPixels 1080, and
            // _pixelsToUnits becomes 1920/1080 ≈ 1.78.
            float currentScreenRatio = Mathf.Round(screenWidth / screenHeight * 100f) / 100f;

            if (currentScreenRatio > originalScreenRatio)
            {
                heightPixels = screenHeight * 1.5f;
                widthPixels = screenHeight;
            }
            else
            {
                heightPixels = screenWidth;
                widthPixels = screenHeight;
            }


            // Calculating the ratio of pixels to unity units
            _pixelsToUnits = screenHeight / heightPixels;

            // Multiplying the desired width by the pixel ratio,
            // then adding the number of pixels for the extra margin
            _targetWidth = Mathf.Abs(_bottomRowPosition.y - _upRowPosition.y) * _pixelsToUnits + margin;

            // (We are adjusting the width of the screen up to
            // the target aspect ratio and then finding the height)
            float adjustedHeight = _targetWidth / screenWidth * screenHeight;

            // Dividing the pixel height by the pixel to unity ratio will give the camera size
            // (The orignal calculation of pixels per unit assumes a dead-center
            // camera, so we divide the camera size by 2)
            float resultSize = adjustedHeight / _pixelsToUnits * 0.5f;

            // Continuing the example, a 7-unit row span with margin 1 gives _targetWidth ≈ 13.44,
            // adjustedHeight ≈ 23.9 and a size of about 6.72.
            return resultSize;
        }

        Rect CalculateRect()
        {
            // Width is measured across BottomRow from column 0 to the last column. Height is
            // measured from that row's first piece to the piece at [0,0].
            Vector3 rightPoint = boardData[boardData.BottomRow, boardData.NumColumns - 1].transform.position;
            Vector3 leftPoint = boardData[boardData.BottomRow, 0].transform.position;
            Vector3 bottomPoint = boardData[0, 0].transform.position;

            float refPixels;

            // We are calculating ratio in base to height or width
            // We always need the minor measure
            if (Screen.width > Screen.height)
            {
                // In landscape the height is the smaller side, which makes _pixelsToUnits 1. In
                // portrait the ratio becomes height/width, for example 1920/1080 ≈ 1.78.
                refPixels = Screen.height;
            }
            else
            {
                refPixels = Screen.width;
            }

            // Caculating pixels to units ratio
            _pixelsToUnits = (float)Screen.height / refPixels;

            // Converting world distance to pixels
            float width = Mathf.Abs(rightPoint.x - leftPoint.x) * _pixelsToUnits;
            float height = Mathf.Abs(leftPoint.y - bottomPoint.y) * _pixelsToUnits;

            return new Rect(0, 0, width, height);
        }

        /// <summary>
        /// Copies the values and then reruns InitCamera, so the cameras are re-centred immediately
        /// with the new focusOffset. This needs board data to exist; otherwise CenterCamera only
        /// logs an error.
        /// </summary>
        public void SetConfiguration(GM3GameCameraConfig other)
        {
            margin = other.margin;
            focusOffset = other.focusOffset;
            smoothSpeed = other.smoothSpeed;
            enableScrollDelay = other.enableScrollDelay;

            InitCamera();
        }

        void OnDestroy()
        {
            Match3BoardRenderer.OnBoardFinishedSetup -= HandleOnBoardFinishedSetup;
        }
    }
}
