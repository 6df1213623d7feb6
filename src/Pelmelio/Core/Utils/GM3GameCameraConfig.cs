using System;
using UnityEngine;

namespace Pelmelio.Core.Utils
{
	/// <summary>The board camera's settings for one screen orientation (CameraSize and BoardCameraController take them).</summary>
	[Serializable]
	public class GM3GameCameraConfig
	{
		public Vector3 bottomMaskOffset = Vector3.zero;
		public Vector3 topMaskOffset = Vector3.zero;
		public Vector2 maskScale = Vector2.one;
		public float margin = 1f;
		public Vector3 focusOffset = Vector3.zero;
		public float smoothSpeed = 3f;
		public float enableScrollDelay = 1f;
	}

	/// <summary>Objects to JSON text and back.</summary>
	public static class FileController
	{
		public static string Serialize<T>(T obj)
		{
			return Newtonsoft.Json.JsonConvert.SerializeObject(obj);
		}

		public static T Deserialize<T>(string text)
		{
			return Newtonsoft.Json.JsonConvert.DeserializeObject<T>(text);
		}
	}
}
