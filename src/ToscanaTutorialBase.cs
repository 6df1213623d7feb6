/*
 * Defines tutorial steps for a match-3 board and the shared machinery that runs them. GoBase turns
 * on the tutorial highlight overlay, marks the configured items, shows the localized message, then
 * calls the step's Go with a completion callback. Each step installs an input filter or waits for
 * a click, and calls that callback when the player does the expected move. The callback tears
 * everything down, blocks board input for nextTutorialDelay seconds and then hands control back to
 * the caller.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using DG.Tweening;
using Pelmelio.Core;
using Pelmelio.Core.BoardElement;
using Pelmelio.Core.Controller;
using Pelmelio.Core.Data;
using Pelmelio.Core.Input;
using Pelmelio.Core.Types;
using UnityEngine;
using UnityEngine.UI;

public class ToscanaTutorialJustTap : ToscanaTutorialBase
{
    /// <summary>
    /// Holds the completion callback while a click is awaited; null means nothing is awaited.
    /// </summary>
    Action onDone;
    public override void Go(ToscanaTutorialManager _manager, Action _onDone)
    {
        var tutorialPanel = GameObject.FindObjectOfType<ToscanaTutorialPanel>();
        // Turns the continue hint back on, since GoBase switches it off before calling Go when it
        // shows a message.
        tutorialPanel.continueText.enabled = true;
        this.onDone = _onDone;
    }

    void Update()
    {
        if(this.onDone != null)
        {
            // Any left-button press anywhere completes the step, and the callback is cleared after
            // firing so later clicks do nothing.
            if(Input.GetMouseButtonDown(0))
            {
                this.onDone();
                this.onDone = null;
            }
        }
    }
}

public class ToscanaTutorialMovePiece : ToscanaTutorialBase
{
    public enum SwipeDirection
    {
        Up,
        Left,
        Down,
        Right
    };

    public BoardPieceRef pieceToMove;
    /// <summary>
    /// Computed in Go from pieceToMove and swipeDirection.
    /// </summary>
    BoardPieceRef pieceToMoveDestination;
    public SwipeDirection swipeDirection;

    Action onDone;

    //                                     Up Left Down Right
    int[] swipeIncX = new int[] { 0, -1, 1, 0 };
    int[] swipeIncY = new int[] { -1, 0, 0, 1 };
    //------------------------------------------------
    private BoardPieceRef GetPieceToMoveDestination()
    {
        // Up decrements y and Right increments x: for pieceToMove at (2,3), Up gives a destination
        // of (2,2) and Right gives (3,3).
        var destination = new BoardPieceRef();
        destination.pos = pieceToMove.pos;

        switch (this.swipeDirection)
        {
            case SwipeDirection.Up:
                destination.pos.y--;
                break;
            case SwipeDirection.Down:
                destination.pos.y++;
                break;
            case SwipeDirection.Right:
                destination.pos.x++;
                break;
            case SwipeDirection.Left:
                destination.pos.x--;
                break;
        }

        return destination;
    }
    //------------------------------------------------
    public override void Go(ToscanaTutorialManager manager, Action _onDone)
    {
        this.onDone = _onDone;
        Highlight(manager, this.pieceToMove.gameObject);
        this.pieceToMoveDestination = GetPieceToMoveDestination();
        Highlight(manager, this.pieceToMoveDestination.gameObject);
        // Board input now goes through InputFilter until the completion callback in GoBase clears
        // it.
        Pelmelio.Core.Utils.Singleton<AbstractTileInput>.Instance.InputFilter = InputFilter;

        // Set move arrow indicator
        float[] indicatorAngle = {270.0f, 0.0f, 90.0f, 180.0f};
        // Indexed by enum order Up, Left, Down, Right, so Up gives 270 degrees and Right gives
        // 180.
        float moveIndicatorAngle = indicatorAngle[(int)swipeDirection];

        this.SetArrowIndicator(this.pieceToMoveDestination.gameObject.transform, "MovetileIndicator", moveIndicatorAngle);
    }

    bool InputFilter(DefaultTile selectedTile, DefaultTile destinationTile, TileMoveDirection moveDirection)
    {
        var pieceToMoveTile = this.pieceToMove.Piece.Tile;
        var destinationPieceTile = this.pieceToMoveDestination.Piece.Tile;

        // A Count direction is not a swipe in this step and is rejected outright.
        if (moveDirection == TileMoveDirection.Count)
            return false;

        // When the swipe has no target tile, the target is derived from the selected piece's
        // position offset by the direction, clamped to the board's last row and column.
        if (destinationTile == null)
        {
            Match3BoardGameLogic gameLogic = Pelmelio.Core.Utils.Singleton<Match3BoardGameLogic>.Instance;
            BoardCoord newPos = selectedTile.BoardPiece.BoardPosition;
            newPos.OffsetByAndClamp(gameLogic.tilesMoveDirections[(int)moveDirection],
                                    gameLogic.CurrentBoardData.NumRows - 1,
                                    gameLogic.CurrentBoardData.NumColumns - 1);
            destinationTile = gameLogic.CurrentBoardData[newPos].Tile;
        }

        bool continueTut = (pieceToMoveTile == selectedTile) && (destinationPieceTile == destinationTile);
        // Between two regular tiles the reverse swipe, from the destination piece onto
        // pieceToMove, also counts.
        if(selectedTile.TileType == DefaultTile.TileTypes.regular && destinationTile.TileType == DefaultTile.TileTypes.regular)
        {
            continueTut |= (pieceToMoveTile == destinationTile) && (destinationPieceTile == selectedTile);
        }


        // The callback runs before the result is returned, so teardown starts while the accepted
        // move is still being handled.
        if (continueTut)
        {
            this.onDone.SafeInvoke();
        }

        return continueTut;
    }
}

public class ToscanaTutorialDobleTap : ToscanaTutorialBase
{
    public BoardPieceRef pieceToDobleTap;

    Action onDone;
    public override void Go(ToscanaTutorialManager _manager, Action _onDone)
    {
        Highlight(_manager, this.pieceToDobleTap.gameObject);
        Pelmelio.Core.Utils.Singleton<AbstractTileInput>.Instance.InputFilter = InputFilter;
        this.onDone = _onDone;

        this.SetArrowIndicator(this.pieceToDobleTap.gameObject.transform, "MovetileIndicatorDoubleTap");
    }

    bool InputFilter(DefaultTile selectedTile, DefaultTile destinationTile, TileMoveDirection moveDirection)
    {
        // Only taps on pieceToDobleTap qualify: the move must target no tile or the same tile and
        // carry the Count direction.
        if (selectedTile != null && selectedTile.BoardPiece == this.pieceToDobleTap.Piece)
        {
            if (destinationTile == null || destinationTile == selectedTile)
            {
                if (moveDirection == TileMoveDirection.Count)
                {
                    // Qualifying taps pass through with true but complete the step only when the
                    // tile already reports IsSelected when the filter runs; every other input
                    // returns false.
                    if(selectedTile.IsSelected)
                    {
                        this.onDone.SafeInvoke();
                    }
                    return true;
                }
            }
        }

        return false;
    }
}


public abstract class ToscanaTutorialBase : MonoBehaviour
{
    /// <summary>
    /// BoardPiece and Component both name a board piece by its position; a Component item is the
    /// piece whose component a step works on (the hammer's target).
    /// </summary>
    public enum HighlightItemType
    {
        BoardPiece, SceneComponentRef, Component
    }

    [System.Serializable]
    public class HighlightItem
    {
        public HighlightItemType type;
        public BoardPieceRef boardPiece;
        [SceneComponentRef]
        public string sceneRef;

        public GameObject GetItem()
        {
            switch (type)
            {
                case HighlightItemType.BoardPiece:
                case HighlightItemType.Component:
                    return boardPiece.gameObject;
                case HighlightItemType.SceneComponentRef:
                    return UniqueIdManager.Instance[sceneRef].gameObject;
                default:
                    return null;
            }
        }
    }
    public HighlightItem[] highlightObjects;

    public Vector3 messagePosition;
    public string messageKey;

    /// <summary>
    /// When false, Highlight adds selectors only, without any effect object.
    /// </summary>
    public bool showHighlightEffect = true;
    /// <summary>
    /// Seconds of disabled board input between this step's completion and the caller's
    /// continuation.
    /// </summary>
    public float nextTutorialDelay = 1.0f;

    /// <summary>
    /// Effects created by Highlight, destroyed and cleared when the step completes.
    /// </summary>
    List<GameObject> effectsObjs = new List<GameObject>();
    /// <summary>
    /// Holds the arrow created by SetArrowIndicator; a second call replaces the reference.
    /// </summary>
    private GameObject moveArrow;

    public abstract void Go(ToscanaTutorialManager manager, Action _onDone);

    /// <summary>
    /// Takes a selector from the pool at the template's pose, moves it under the template's parent
    /// with unit scale and aims it at go. With raycastTarget false the selector's Image is skipped
    /// by UI raycasts; GoBase's static highlights pass false, while step targets keep the default
    /// true.
    /// </summary>
    protected DialogManagerSelector Highlight(ToscanaTutorialManager manager, GameObject go,
        bool raycastTarget = true, GameObject alternateHighlightEffect = null)
    {
        var refGO = manager.dialogManagerSelectorPrefab;

        var newSelector = PoolManager.Get<DialogManagerSelector>(refGO, refGO.transform.position, refGO.transform.rotation);
        newSelector.transform.SetParent(refGO.transform.parent);
        newSelector.transform.localScale = Vector3.one;
        newSelector.Target = go;
        newSelector.recursiveBounds = false;

        Image image = newSelector.GetComponentInChildren<Image>();
        if (image != null)
        {
            image.raycastTarget = raycastTarget;
        }

        if(showHighlightEffect)
        {
            // The effect is parented to the highlighted object, so it moves with it.
            GameObject highlightObj = (alternateHighlightEffect != null) ? alternateHighlightEffect : manager.highlightEffect;
            var effect = highlightObj.InstantiateOnParent(go.transform);
            this.effectsObjs.Add(effect);
        }

        return newSelector;
    }

    /// <summary>
    /// Loads the indicator prefab under _target, points its PositionTransfer at the camera tagged
    /// GameCamera and plays the named clip. The arrow sits one unit back along local z and is
    /// turned by moveIndicatorAngle around z, while a Pivot child, if present, gets a fixed world z
    /// rotation of -45 degrees.
    /// </summary>
    protected void SetArrowIndicator(Transform _target, string _animation, float moveIndicatorAngle = 0.0f)
    {
        moveArrow = GameObject.Instantiate(Resources.Load("Game/Tutorials/Movetile_Indicator") as GameObject, _target);
        PositionTransfer posTrans = moveArrow.GetComponentInChildren<PositionTransfer>();
        posTrans.sourceCamera = GameObject.FindGameObjectWithTag("GameCamera").GetComponent<Camera>();
        Animation anim = moveArrow.GetComponentInChildren<Animation>();
        anim.Play(_animation);

        moveArrow.transform.localPosition = -Vector3.forward;
        var angles = moveArrow.transform.localEulerAngles;
        angles.z = moveIndicatorAngle;
        moveArrow.transform.localEulerAngles = angles;

        var pivot = moveArrow.transform.FindRecursively("Pivot");
        if (pivot)
        {
            angles = pivot.transform.eulerAngles;
            angles.z = -45.0f;
            pivot.transform.eulerAngles = angles;
        }
    }

    public void GoBase(ToscanaTutorialManager manager, Action _onDone)
    {
        // The overlay stays active until this step completes.
        GameFSM.Instance.tutorialsHighlight.SetActive(true);

        for(int idx = 0; idx < highlightObjects.Length; ++idx)
        {
            this.Highlight(manager, highlightObjects[idx].GetItem(), false);
        }

        ToscanaTutorialPanel tutorialPanel = null;
        // Message steps hide the continue hint; ToscanaTutorialJustTap turns it back on in Go,
        // which runs after this.
        if(!string.IsNullOrEmpty(this.messageKey))
        {
            tutorialPanel = GameObject.FindObjectOfType<ToscanaTutorialPanel>();

            if(tutorialPanel != null)
            { 
                tutorialPanel.continueText.enabled = false;
                tutorialPanel.Show(this.messageKey, this.messagePosition);
            }
        }

        this.Go(manager, () =>
        {
            GameFSM.Instance.tutorialsHighlight.SetActive(false);

            // Deactivates every selector under the template's parent, including ones from earlier
            // steps and the inactive template itself.
            var selectors = manager.dialogManagerSelectorPrefab.transform.parent.GetComponentsInChildren<DialogManagerSelector>();
            foreach (var selector in selectors)
            {
                selector.gameObject.SetActive(false);
            }

            foreach(var eo in this.effectsObjs)
            {
                Destroy(eo);
            }
            this.effectsObjs.Clear();

            if(tutorialPanel != null)
            {
                tutorialPanel.Hide();
            }
            
            // destroy move indicator if it is present
            if (this.moveArrow != null)
            {
                Destroy(this.moveArrow);
            }

            // Input is unfiltered but disabled during the delay, so no board move lands between
            // steps.
            Pelmelio.Core.Utils.Singleton<AbstractTileInput>.Instance.InputFilter = null;
            Pelmelio.Core.Utils.Singleton<AbstractTileInput>.Instance.DisableInput();
            this.DoAfterSeconds(this.nextTutorialDelay, () =>
            {
                Pelmelio.Core.Utils.Singleton<AbstractTileInput>.Instance.EnableInput();
                _onDone();
            });
        });
    }
    
    [System.Serializable]
    public class BoardPieceRef
    {
        /// <summary>
        /// y indexes first and x second, so pos (4,1) reads CurrentBoardData[1, 4].
        /// </summary>
        public Vector2 pos;

        /// <summary>
        /// Both properties read the live board on every access, so they return whatever piece
        /// occupies that cell at that moment.
        /// </summary>
        public Match3BoardPiece Piece
        {
            get
            {
                return Pelmelio.Core.Utils.Singleton<Match3BoardGameLogic>.Instance
                    .CurrentBoardData[(int)pos.y, (int)pos.x];
            }
        }

        public GameObject gameObject
        {
            get
            {
                return Pelmelio.Core.Utils.Singleton<Match3BoardGameLogic>.Instance
                    .CurrentBoardData[(int)pos.y, (int)pos.x].gameObject;
            }
        }
    }
}
