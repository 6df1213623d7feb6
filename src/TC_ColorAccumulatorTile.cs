using System;
using Pelmelio.Core.Types;

/// <summary>
/// A tile that collects one colour: while active, every destroyed tile of that colour takes one
/// of its hits, and with none left it is destroyed (which its goal counts). Like the colour
/// blocker, it collects the colour it was given, or else one of the board's colours at random.
/// </summary>
public class TC_ColorAccumulatorTile : TC_DefaultTile
{
    public static event Action<TC_ColorAccumulatorTile> OnInitColorAccumulator;
    public static event Action<TC_ColorAccumulatorTile> OnDestroyColorAccumulator;

    public TileColorType currentColor;
    public int hits = 10;

    public bool IsActive { get; private set; }

    public override void InitComponent(bool forceInit = false)
    {
        if (currentColor == TileColorType.None)
        {
            var colors = Pelmelio.Core.Match3BoardGameLogic.Instance.CurrentBoardData.Provider.GetColorsWithProbabilityInBoard();
            currentColor = colors[UnityEngine.Random.Range(0, colors.Count)];
        }
        base.InitComponent(forceInit);
        OnInitColorAccumulator.SafeInvoke(this);
    }

    public void Activate()
    {
        IsActive = true;
        if (view != null)
        {
            view.Hightlight();
        }
    }

    public void FillColorAccumulator(TC_DefaultTile tile)
    {
        hits--;
        if (view != null)
        {
            view.PlayTapAnimation();
        }
        if (hits <= 0 && !IsDestroying)
        {
            Destroy(this, true);
        }
    }

    protected override void EndDestroy(Action onFinishDestroy = null)
    {
        IsActive = false;
        OnDestroyColorAccumulator.SafeInvoke(this);
        base.EndDestroy(onFinishDestroy);
    }
}
