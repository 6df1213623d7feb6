/*
 * Shows in the top-right corner of the screen how many active Transforms lie under parent, parent
 * included, recounted every frame.
 */
using UnityEngine;

namespace Pelmelio.Core.Utils {
	public class GameObjectCounter : MonoBehaviour {
		public GameObject parent;
		private int children;

        private void Update(){
            children = parent.GetComponentsInChildren<Transform>().Length; 
        }

		private void OnGUI () {
			int w = Screen.width, h = Screen.height;
			GUIStyle style = new GUIStyle();

			Rect rect = new Rect(1, 0, w, h * 2 / 100);
			style.alignment = TextAnchor.UpperRight;
			// Font size and label height are 2% of screen height in integer math, for example 21
			// pixels at a height of 1080.
			style.fontSize = h * 2 / 100;
			style.normal.textColor = Color.black;
			string text = "Board gameobjects: " + children;
			GUI.Label(rect, text, style);
		}

	}
}
