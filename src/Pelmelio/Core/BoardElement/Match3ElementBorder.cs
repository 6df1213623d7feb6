using Pelmelio.Core.Types;
using UnityEngine;

namespace Pelmelio.Core.BoardElement
{
	/// <summary>
	/// One quarter of a piece's decorative border; Init turns and shifts it into its quadrant.
	/// </summary>
	public class Match3ElementBorder : MonoBehaviour
	{
		public BorderType Match3BorderType;
		public float quadrantOffset = 0.25f;

		public Match3BoardPiece BoardPiece { get; set; }
		public BorderQuadrant Quadrant { get; private set; }
		public bool IsInnerPiece { get; private set; }

		public void Init(BorderQuadrant quadrant, bool isInnerPiece)
		{
			Quadrant = quadrant;
			IsInnerPiece = isInnerPiece;
			bool left = quadrant == BorderQuadrant.TopLeft || quadrant == BorderQuadrant.BottomLeft;
			bool top = quadrant == BorderQuadrant.TopLeft || quadrant == BorderQuadrant.TopRight;
			transform.position += new Vector3(left ? -quadrantOffset : quadrantOffset, top ? quadrantOffset : -quadrantOffset, 0f);
		}
	}
}
