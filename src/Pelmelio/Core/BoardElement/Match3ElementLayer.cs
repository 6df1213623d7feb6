using System;
using UnityEngine;

namespace Pelmelio.Core.BoardElement
{
	/// <summary>A kind of layer an element can have; its destruction is announced to the layer goals.</summary>
	public class Match3ElementLayer : ScriptableObject
	{
		public static event Action<Match3ElementLayer> OnDestroyLayer;

		public void RaiseOnDestroyLayer()
		{
			OnDestroyLayer?.Invoke(this);
		}
	}
}
