/*
 * Level-data form of the honey win condition, holding the minimum honey count under the JSON key
 * "md". Serialize and Deserialize copy that value to and from the runtime condition. The
 * editor-property methods expose it as an integer in the Core group and read it back.
 * CalculateObjectives derives it from the board layout by counting honey pieces inside each honey
 * source's Manhattan radius.
 */
using Pelmelio.Core.Data;
using Pelmelio.Core.Types;
using Pelmelio.Serialization;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Linq.Expressions;
using UnityEngine;
using PropertyData = Pelmelio.Serialization.PropertyData;

[System.Serializable]
[CustomSerializer(typeof(TC_DestroyHoneyBoardPieceWinCondition))]
public class TC_DestroyHoneyBoardPieceWinConditionSO : AbstractWinConditionSO
{
    [JsonProperty("md")]
    public int minHoneyDestroyed;

    public TC_DestroyHoneyBoardPieceWinConditionSO() : base()
    {
    }

    public TC_DestroyHoneyBoardPieceWinConditionSO(object objectToCompare) : base(objectToCompare)
    {
    }

    public TC_DestroyHoneyBoardPieceWinConditionSO(BaseSet dataSet) : base(dataSet)
    {
    }

    public override void Serialize(object obj)
    {

        base.Serialize(obj);
        // The cast gives null for any other type, so the object passed must be a
        // TC_DestroyHoneyBoardPieceWinCondition.
        TC_DestroyHoneyBoardPieceWinCondition tileCount = obj as TC_DestroyHoneyBoardPieceWinCondition;
        this.minHoneyDestroyed = tileCount.minHoneyDestroyed;
    }
    public override void Deserialize(object obj)
    {
        base.Deserialize(obj);
        TC_DestroyHoneyBoardPieceWinCondition tileCount = obj as TC_DestroyHoneyBoardPieceWinCondition;
        tileCount.minHoneyDestroyed = this.minHoneyDestroyed;
    }

    protected override List<PropertyData> GetBaseEditorProperties()
    {
        var res = base.GetBaseEditorProperties();
        res.Add(new PropertyData()
        {
            Group = "Core",
            Name = ReflectionUtils.GetMemberName<TC_DestroyHoneyBoardPieceWinConditionSO>(this, x => x.minHoneyDestroyed),
            RawValue = this.minHoneyDestroyed,
            ValueType = PropertyData.PropertyType.INTEGER
        });
        return res;
    }

    protected override List<PropertyData> SetBasePropertiesFromEditorProperties(List<PropertyData> properties)
    {
        var res = base.SetBasePropertiesFromEditorProperties(properties);

        // If the property is absent, the current value is kept and nothing is added to the result.
        var prop = LevelGameObjectSerializer.GetPropertyByName(properties, ReflectionUtils.GetMemberName<TC_DestroyHoneyBoardPieceWinConditionSO>(this, x => x.minHoneyDestroyed));
        if (prop != null)
        {
            this.minHoneyDestroyed = (int)prop.RawValue;
            res.Add(prop);
        }
        return res;
    }

    public override void CalculateObjectives(BoardDataSO boardData)
    {
        var boardPieces = boardData.boardPieces;
        // An empty board leaves minHoneyDestroyed unchanged instead of resetting it to zero.
        if (boardPieces == null || boardPieces.Count == 0) return;

        this.minHoneyDestroyed = 0;

        // Only HONEY pieces are placed in this grid, and every other cell stays null, so only
        // honey pieces are ever counted.
        BoardPieceSO[,] board = new BoardPieceSO[boardData.boardSetup.rows, boardData.boardSetup.columns];

        Dictionary<BoardPieceSO, int> honeyRadius = new Dictionary<BoardPieceSO, int>();

        for (int i = 0; i < boardPieces.Count; i++)
        {
            BoardPieceSO boardPiece = boardPieces[i];
            if (boardPiece.type == BoardPieceType.HONEY)
            {
                board[boardPiece.row, boardPiece.col] = boardPiece;
                // The radius is the health of the first spawn rule entry, used only when that
                // entry spawns HONEY. Other honey pieces can be counted but do not act as sources.
                if (boardPiece.initialTileSpawnRule != null && boardPiece.initialTileSpawnRule.ruleEntries != null
                    && boardPiece.initialTileSpawnRule.ruleEntries.Count > 0 && boardPiece.initialTileSpawnRule.ruleEntries[0].spawnType == TileType.HONEY)
                {
                    honeyRadius[boardPiece] = boardPiece.initialTileSpawnRule.ruleEntries[0].health;
                }
            }
        }

        for (int row = 0; row < board.GetLength(0); row++)
        {
            for (int col = 0; col < board.GetLength(1); col++)
            {
                BoardPieceSO boardPiece = board[row, col];

                if (boardPiece != null)
                {
                    if (honeyRadius.ContainsKey(boardPiece))
                    {
                        int radius = honeyRadius[boardPiece];

                        // Ring i keeps only the cells of the square whose Manhattan distance is
                        // exactly i, and ring 0 is the piece itself. For example, radius 1 checks
                        // the centre and its four orthogonal neighbours, so a source with one
                        // honey piece to its right adds 2.
                        for (int i = 0; i <= radius; i++)
                        {
                            for (int k = -i; k <= i; k++)
                            {
                                for (int j = -i; j <= i; j++)
                                {
                                    int newRow = row + k;
                                    int newCol = col + j;
                                    int distance = Mathf.Abs(j) + Mathf.Abs(k);
                                    if (distance != i) continue;

                                    if (IsOnBoard(board, newRow, newCol))
                                    {
                                        var affectedBoardPiece = board[newRow, newCol];

                                        if (affectedBoardPiece != null)
                                        {
                                            // Overlapping areas are counted once per source, so a
                                            // piece within reach of two sources adds 2.
                                            this.minHoneyDestroyed = this.minHoneyDestroyed + 1;
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
            }
        }

    }

    private bool IsOnBoard(BoardPieceSO[,] _board, int row, int col)
    {
        // Keeps row and col inside the grid, so offsets near the edges are skipped rather than
        // indexing out of range.
        return row < _board.GetLength(0) && row >= 0 && col < _board.GetLength(1) && col >= 0;
    }
}
