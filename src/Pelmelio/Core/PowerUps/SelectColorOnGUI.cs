/*
 * Draws an immediate-mode GUI panel with one button per color available on the current board.
 * Pressing a button passes that color to the ChangeTileColorPowerUp found on this object or a
 * parent. The panel's pixel sizes are ratio fields times the screen size, computed in Start and
 * again on every OnGUI call when updateWindowConfigurationInRunTime is set.
 */
using System.Collections.Generic;
using Pelmelio.Core;
using Pelmelio.Core.Types;
using Pelmelio.Core.Utils;
using UnityEngine;

namespace Pelmelio.Core.PowerUps
{
    public class SelectColorOnGUI : MonoBehaviour
    {
        #region Window Configuration
        [Range(0, 1)]
        public float globalPanelWidthRatio = 0.3f;
        [Range(0, 1)]
        public float initialSpaceHeighRatio = 0.05f;
        [Range(0, 1)]
        public float initialSpaceWidthRatio = 0.5f;
        [Range(0, 1)]
        public float buttonsHeighRatio = 0.05f;
        [Range(0, 1)]
        public float buttonsWidthRatio = 0.05f;
        [Range(0, 1)]
        public float paddingHeighRatio = 0.01f;


        /// <summary>
        /// Pixel values derived by ConfigureWindow. Edits to them are overwritten at Start and,
        /// when the run-time flag is on, on every OnGUI call.
        /// </summary>
        [Header("Window configuration")]
        public bool updateWindowConfigurationInRunTime = false;
        public float initialSpace;
        public float initialWidthSpace;
        public float panelWidth;
        public float buttonHeight;
        public float buttonWidth;
        public float padding;
        #endregion
        #region Colors
        public List<TileColorType> currentColors;
        public ChangeTileColorPowerUp changeColorPowerUp;
        #endregion
        #region Unity Methods
        void Start()
        {
            // The color list is fetched only once, at Start.
            currentColors = Singleton<Match3BoardGameLogic>.Instance.CurrentBoardData.Provider.GetAvailableColors(false);
            changeColorPowerUp = GetComponentInParent<ChangeTileColorPowerUp>();
            ConfigureWindow();
        }

        private void OnGUI()
        {
            if (updateWindowConfigurationInRunTime)
            {
                ConfigureWindow();
            }

            GUILayout.Space(initialSpace);

            GUILayout.BeginHorizontal();
            GUILayout.Space(initialWidthSpace);

            GUILayout.BeginHorizontal(GUI.skin.box, GUILayout.Width(panelWidth));
            DrawColors();
            GUILayout.EndHorizontal();

            GUILayout.EndHorizontal();
        }

        private void DrawColors()
        {
            GUILayout.Space(padding);
            GUILayout.Box("Colors:");
            GUILayout.Space(padding);

            for (int i = 0; i < currentColors.Count; i++)
            {
                GUILayout.Space(padding);
                if (GUILayout.Button(currentColors[i].ToString(),
                    GUILayout.Height(buttonHeight), GUILayout.MinWidth(buttonWidth)))
                {
                    if (changeColorPowerUp != null)
                    {
                        // The color is passed as its numeric enum value.
                        changeColorPowerUp.ColorSelected((int)currentColors[i]);
                    }
                }
            }
        }
        #endregion
        #region Utilities
        private void ConfigureWindow()
        {
            initialSpace = Screen.height * initialSpaceHeighRatio;
            // The panel starts at width × (1 − initialSpaceWidthRatio). On a screen 1920 pixels
            // wide with ratio 0.5 it starts 960 pixels from the left, and larger ratios move it
            // further left.
            initialWidthSpace = Screen.width - Screen.width * initialSpaceWidthRatio;
            panelWidth = Screen.width * globalPanelWidthRatio;
            buttonHeight = Screen.height * buttonsHeighRatio;
            buttonWidth = Screen.width * buttonsWidthRatio;
            // Padding follows screen height, e.g. 0.01 × 1080 = 10.8 pixels.
            padding = Screen.height * paddingHeighRatio;
        }
        #endregion
    }
}
