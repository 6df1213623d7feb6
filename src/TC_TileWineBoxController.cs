/*
 * Feeds collected wine bottles into crates one at a time. When the board starts, every crate on it
 * is gathered in board order and given bottlesPerBox. The front crate becomes active two seconds
 * after enable, when the active crate is destroyed, or when a bottle arrives and the active crate
 * is missing or already full. Each bottle whose destruction starts is passed to the active crate's
 * AddBottle. The static event subscriptions made in Awake are removed in OnDestroy.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Pelmelio.Core;
using Pelmelio.Core.BoardElement;
using Pelmelio.Core.Controller;
using Pelmelio.Core.Data;
using Pelmelio.Core.Utils;
using UnityEngine;
using Random = UnityEngine.Random;

public class TC_TileWineBoxController : BoardPiecesBoardController{

    public TC_TileWineBox activeBox;

    /// <summary>
    /// Crates not yet activated; ActivateNewBox takes them from the front.
    /// </summary>
    private List<TC_TileWineBox> boxesInOrder;

    private int tileCounter;

    [Header("Wine Boxes")]
    public int bottlesPerBox = 3;

    #region UNITY LIFECYCLE

    public override void Awake()
    {
        LinkEvents();
    }

    private void OnEnable()
    {
        // Opens the first crate two seconds after the object is enabled, unless a bottle collected
        // before then has opened it. boxesInOrder must already be loaded by OnStartBoard by then.
        StartCoroutine(ActivateNewBoxCoroutine());
    }

    #endregion

    protected override void OnDestroy()
    {
        UnlinkEvents();
    }

    #region EVENTS LOGIC
    
    private void LinkEvents()
    {
        Match3BoardGameLogic.OnStartBoard += Match3BoardGameLogic_OnStartBoard;
        Match3BoardGameLogic.OnShowBoard += Match3BoardGameLogic_OnShowBoard;
        TC_TileWineBox.OnWineBoxTileDestroyed += WineBoxTile_OnWineBoxTileDestroyed;
        Match3BoardElement.OnStartElementDestroy += Match3BoardElementOnOnStartElementDestroy;
    }

    private void UnlinkEvents()
    {
        Match3BoardGameLogic.OnStartBoard -= Match3BoardGameLogic_OnStartBoard;
        Match3BoardGameLogic.OnShowBoard -= Match3BoardGameLogic_OnShowBoard;
        TC_TileWineBox.OnWineBoxTileDestroyed -= WineBoxTile_OnWineBoxTileDestroyed;
        Match3BoardElement.OnStartElementDestroy -= Match3BoardElementOnOnStartElementDestroy;
    }
    
    private void Match3BoardGameLogic_OnStartBoard(BoardData obj)
    {
        LoadBoxes();
    }
    
    private void Match3BoardGameLogic_OnShowBoard(BoardData obj)
    {
    }

    private IEnumerator ActivateNewBoxCoroutine()
    {
        yield return new WaitForSeconds(2f);
        
        if (activeBox == null)
        {
            ActivateNewBox();
        }
    }

    #endregion
    
    #region METHODS LOGIC
    private void LoadBoxes()
    {
        boxesInOrder = GetBoxesInOrder();
    }

    protected bool ShouldSpawnMoreNonWCTiles()
    {
        int neededBottles = 0;
        if (activeBox != null)
        {
            neededBottles += activeBox.RemainingBottles;
        }
        // Adds a full bottlesPerBox for each queued crate: with 2 remaining, two queued crates and
        // 3 per box, 8 bottles are needed, and the result is true while tileCounter is below 8.
        neededBottles += boxesInOrder.Count * bottlesPerBox;

        Debug.Log(string.Format("<color=orange>NEEDED BOTTLES: {0}, TILE COUNTER: {1}</color>", neededBottles, tileCounter));
        return neededBottles - tileCounter > 0;
    }

    #endregion

    #region EVENTS RECEIVER

    
    private void Match3BoardElementOnOnStartElementDestroy(Match3BoardElement obj)
    {
        TC_TileWineBottle tileWineBottle = obj as TC_TileWineBottle;

        if (tileWineBottle != null)
        {
            OnBottleCollected(tileWineBottle);
        }
    }
    
    private void WineBoxTile_OnWineBoxTileDestroyed(TC_TileWineBox obj)
    {
        // Only the active crate triggers a switch; a crate already replaced in OnBottleCollected
        // is ignored here.
        if (activeBox == obj)
        {
            activeBox = null;
            ActivateNewBox();
        }
    }

    private void OnBottleCollected(TC_TileWineBottle bottle)
    {
        // RemainingBottles also subtracts flying bottles, so a crate with health 3 and three
        // bottles in flight counts as full; the next crate then becomes active and takes the
        // bottle before the old crate is destroyed.
        if(activeBox == null || activeBox.RemainingBottles <= 0)
        {
            ActivateNewBox();
        }
        
        if(activeBox != null)
        {
            activeBox.AddBottle(bottle);
        }
        else
        {
            // Reached once the queue is empty and no crate can take the bottle.
            Debug.LogError("[WineBoxTileController] Bottle destroyed but no box to assign");
        }
    }

    #endregion

    #region UTILS

    private List<TC_TileWineBox> GetBoxesInOrder()
    {
        var boxes = new List<TC_TileWineBox>();

        // Crates are listed in boardPieces index order; without board pieces, in the order the
        // current board data visits its pieces.
        if (boardPieces != null && boardPieces.Count > 0)
        {
            Match3BoardPiece piece;
            for (int i = 0; i < boardPieces.Count; i++)
            {
                piece = boardPieces[i];
                if (piece != null && piece.Tile != null && piece.Tile is TC_TileWineBox)
                {
                    (piece.Tile as TC_TileWineBox).SetBottles(bottlesPerBox);
                    boxes.Add(piece.Tile as TC_TileWineBox);
                }
            }
        }
        else if (Singleton<Match3BoardGameLogic>.IsInstanceValid && Singleton<Match3BoardGameLogic>.Instance.CurrentBoardData != null)
        {
            Singleton<Match3BoardGameLogic>.Instance.CurrentBoardData.ApplyActionToAll(delegate (Match3BoardPiece piece)
            {
                if (piece != null && piece.Tile != null && piece.Tile is TC_TileWineBox)
                {
                    (piece.Tile as TC_TileWineBox).SetBottles(bottlesPerBox);
                    boxes.Add(piece.Tile as TC_TileWineBox);
                }
            }, true);
        }

        return boxes;
    }

    private void ActivateNewBox()
    {
        // With an empty queue activeBox keeps its value, which is null after the destroy handler
        // has cleared it.
        if (boxesInOrder.Count > 0)
        {
            activeBox = boxesInOrder.First();
            boxesInOrder.Remove(activeBox);

            activeBox.Activate(bottlesPerBox);
        }
    }
    #endregion
}
