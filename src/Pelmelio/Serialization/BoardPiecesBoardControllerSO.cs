/*
 * Saves and restores a controller's board-piece list as coordinate references. On load, the
 * references are resolved against the BoardData found above the controller. The same list is added
 * to the editor property list and read back from it by member name.
 */
using Pelmelio.Core.Controller;
using Pelmelio.Core.Data;
using Newtonsoft.Json;
using System.Collections.Generic;

namespace Pelmelio.Serialization
{
	[CustomSerializer(typeof(BoardPiecesBoardController))]
	public class BoardPiecesBoardControllerSO : BoardControllerSO
	{
		/// <summary>
		/// Coordinate references for the controller's pieces, stored under the short JSON key "bp".
		/// </summary>
		[JsonProperty("bp")] public List<BoardCoordRef> boardPieces;
		
		public BoardPiecesBoardControllerSO() : base() { }

		public BoardPiecesBoardControllerSO(object objectToCompare) : base(objectToCompare) { }

		public override void Serialize(object obj)
		{
			base.Serialize(obj);
			BoardPiecesBoardController originalObject = obj as BoardPiecesBoardController;

			boardPieces = LevelGameObjectSerializer.ConvertBoardPieceListToBoardCoordRefList(originalObject.boardPieces);
		}

		public override void Deserialize(object obj)
		{
			base.Deserialize(obj);
			BoardPiecesBoardController originalObject = obj as BoardPiecesBoardController;

			// The parent BoardData is the lookup context for turning coordinates back into pieces;
			// if none is found, null is passed to the converter.
			BoardData boardData = originalObject.GetComponentInParent(typeof(BoardData)) as BoardData;
			originalObject.boardPieces = LevelGameObjectSerializer.ConvertBoardCoordRefListToBoardPieceList(boardPieces, boardData);
		}
		
		protected override List<PropertyData> GetBaseEditorProperties()
		{
			List<PropertyData> baseProperties = base.GetBaseEditorProperties();
			
			baseProperties.Add(
				LevelGameObjectSerializer.ConvertBoardCoordRefListToPropertyData(boardPieces, ReflectionUtils.GetMemberName(this, x => x.boardPieces))
			);

			return baseProperties;
		}

		protected override List<PropertyData> SetBasePropertiesFromEditorProperties(List<PropertyData> properties)
		{
			List<PropertyData> baseProperties = base.SetBasePropertiesFromEditorProperties(properties);
			
			// The property is found by the field's own member name, the same name used when the
			// editor list was built. Renaming the field therefore keeps both sides in step.
			PropertyData property = LevelGameObjectSerializer.GetPropertyByName(properties, ReflectionUtils.GetMemberName(this, x => x.boardPieces));
			boardPieces = LevelGameObjectSerializer.ConvertPropertyDataToBoardCoordRefList(property);
			baseProperties.Add(property);

			return baseProperties;
		}

	}
}
