/*
 * Builds border sprites for board pieces from the configured border set and fades them in or out
 * together with the piece backgrounds. GetPrefab passes None_Filled borders only for quadrant
 * Type_0. GeneratePrefab lazily creates a shared container, records every piece it is asked about,
 * and instantiates the first prefab whose border type matches. Each new border starts fully
 * transparent on the GameBackground sorting layer. EnableBorder later fades all sprites under the
 * container and the background of every recorded non-empty piece with a TC view.
 */
using DG.Tweening;
using Pelmelio.Core.BoardElement;
using Pelmelio.Core.Data;
using Pelmelio.Core.Types;
using Pelmelio.Core.Utils;
using PelmeLio.Core.Utils;
using System.Collections.Generic;
using UnityEngine;

public class TC_BorderManager : BorderManager
{
    private GameObject borderContainer;
    private List<Match3ElementBorder> elementBorderList = null;

    /// <summary>
    /// This offset is applied to the container and to each border; with the default, borders sit 2
    /// units further along z than their pieces.
    /// </summary>
    public Vector3 borderContainerPositionOffset = new Vector3(0, 0, 2);

    public List<Match3ElementBorder> ElementBorderList
    {
        get { return elementBorderList; }
    }

    private List<Match3BoardPiece> cachedBoardPieces;

    public override Match3ElementBorder GetPrefab(Match3BoardPiece boardPiece, BorderType type, BorderQuadrant quadrant, bool isInnerPiece)
    {
        // For None_Filled, every quadrant except Type_0 returns null, so such a piece gets a
        // single border.
        if (type == BorderType.None_Filled)
        {
            if (quadrant == BorderQuadrant.Type_0)
            {
                return GeneratePrefab(boardPiece, type, quadrant, isInnerPiece);
            } else
            {
                return null;
            }
        }

        return GeneratePrefab(boardPiece, type, quadrant, isInnerPiece);
    }


    private Match3ElementBorder GeneratePrefab(Match3BoardPiece boardPiece, BorderType type, BorderQuadrant quadrant, bool isInnerPiece)
    {
        if (borderContainer == null)
        {
            borderContainer = new GameObject();
            borderContainer.transform.parent = transform;
            borderContainer.transform.position = borderContainerPositionOffset;
            borderContainer.name = "BorderContainer";
        }

        if (elementBorderList == null)
        {
            elementBorderList = new List<Match3ElementBorder>();
        }
        if (cachedBoardPieces == null)
            cachedBoardPieces = new List<Match3BoardPiece>();

        // Pieces are recorded before the border-set check, so EnableBorder still reaches them when
        // no border is built. A piece asked about for several quadrants is added once per call.
        cachedBoardPieces.Add(boardPiece);

        if (borderSet == null)
        {
            Debug.LogWarning(@"You must provide a BorderSet or disable 'Enable Border Manager' check from Config Level");
            return null;
        }
        // Prefabs are searched in order, and the first whose type matches is used; if none
        // matches, null is returned.
        for (int i = 0; i < borderSet.prefabs.Length; i++)
        {
            if (borderSet.prefabs[i].GetComponent<Match3ElementBorder>().Match3BorderType == type)
            {
                Match3ElementBorder elementBorder = Instantiate(borderSet.prefabs[i]).GetComponent<Match3ElementBorder>();
                elementBorder.BoardPiece = boardPiece;
                elementBorder.transform.parent = borderContainer.transform;
                elementBorder.transform.position = boardPiece.transform.position + borderContainerPositionOffset;
                elementBorder.transform.name = type.ToString();
                elementBorder.Init(quadrant, isInnerPiece);

                SpriteRenderer renderer = elementBorder.gameObject.GetComponentInChildren<SpriteRenderer>();
                if (renderer != null)
                {
                    // A zero-length fade makes the border invisible at once, and it stays hidden
                    // until EnableBorder fades it in.
                    renderer.DOFade(0f, 0f);
                    renderer.sortingLayerName = "GameBackground";
                }

                // Only None_Filled borders are listed in ElementBorderList.
                if (type == BorderType.None_Filled)
                {
                    elementBorderList.Add(elementBorder);
                }
                return elementBorder;
            }
        }
        return null;
    }

    public void EnableBorder(bool enable, float time)
    {
        // GeneratePrefab must have run at least once before this, since it creates borderContainer
        // and cachedBoardPieces.
        SpriteRenderer[] renderers = borderContainer.GetComponentsInChildren<SpriteRenderer>();
        foreach (var renderer in renderers)
        {
            renderer.DOFade(enable ? 1 : 0, time);
        }

        foreach (Match3BoardPiece cachedBoardPiece in cachedBoardPieces)
        {
            if (cachedBoardPiece != null && cachedBoardPiece.boardPieceType != BoardPieceType.EMPTY)
            {
                // Only pieces whose view is a TC_DefaultBoardPieceView get their background faded;
                // other views are left as they are.
                if (cachedBoardPiece.view as TC_DefaultBoardPieceView != null)
                {
                    ((cachedBoardPiece.view as TC_DefaultBoardPieceView)).EnableBackground(enable, time);
                }
            }

        }

    }

    private void Update()
    {
        // Pressing G fades the borders in over half a second.
        if (Input.GetKeyDown(KeyCode.G))
        {
            EnableBorder(true, .5f);
        }
    }
}
