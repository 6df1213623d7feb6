/*
 * Serializer for board controllers that adds nothing beyond the shared SerializableObject
 * behaviour.
 */
using Pelmelio.Core.Controller;

namespace Pelmelio.Serialization
{
	[System.Serializable]
	[CustomSerializer(typeof(AbstractBoardController))]
	public class BoardControllerSO : SerializableObject
	{
		public BoardControllerSO() : base() { }

		public BoardControllerSO(object objectToCompare) : base(objectToCompare) { }

	}
}
