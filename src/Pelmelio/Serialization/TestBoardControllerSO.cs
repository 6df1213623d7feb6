/*
 * Copies a test board controller's coordinate array to and from this object after the base
 * controller data.
 */
using Pelmelio.Core.Controller;
using UnityEngine;

namespace Pelmelio.Serialization
{
	[System.Serializable]
	public class TestBoardControllerSO : BoardControllerSO
	{
		public Vector2[] coords;

		public TestBoardControllerSO()
		{

		}

		public override void Serialize(object obj)
		{
			base.Serialize(obj);

			TestBoardController originalObject = obj as TestBoardController;
			// The array reference is shared, not copied, so later edits to either array show in
			// both.
			coords = originalObject.coords;
		}

		public override void Deserialize(object obj)
		{
			base.Deserialize(obj);

			TestBoardController originalObject = obj as TestBoardController;
			originalObject.coords = coords;
		}
	}
}
