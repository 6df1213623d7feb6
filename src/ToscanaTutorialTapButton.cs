/*
 * Tutorial step that makes the player tap one UI element, found through UniqueIdManager by the
 * button id. It highlights that object, shows a tap arrow on it and gives a GamePowerupButton one
 * extra use. When the highlight selector reports a click, the click is passed to the real target
 * as pointer down then up, the handler removes itself and _onDone runs. While the step waits, the
 * board's input filter refuses every tile move.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.EventSystems;

public class ToscanaTutorialTapButton : ToscanaTutorialBase
{
    [SceneComponentRef]
    public string button;    
    public GameObject alternteHighlightEffect;

    public override void Go(ToscanaTutorialManager _manager, System.Action _onDone)
    {   
        Transform target = UniqueIdManager.Instance[button];        
        var selector = Highlight(_manager, target.gameObject, true, alternteHighlightEffect);

        SetArrowIndicator(target.transform, "MovetileIndicatorDoubleTap", 0.0f);

        // Add one powerup, in case it does not have any...
        var pup = target.GetComponent<GamePowerupButton>();
        if (pup)
        {
            pup.powerup.Amount += 1;
        }
            
        // Declared before it is assigned so the lambda can refer to itself and unsubscribe after
        // the first click.
        System.Action<PointerEventData> onClick = null;
        onClick = (PointerEventData _eventData) =>
        {
            bool condition = true;
            if (condition)
            {
                // DontRequireReceiver keeps a target without these handlers from raising errors;
                // down is sent before up so a UIButtonClick clears its drag flag before it checks
                // it.
                selector.Target.SendMessage("OnPointerDown", _eventData, UnityEngine.SendMessageOptions.DontRequireReceiver);
                selector.Target.SendMessage("OnPointerUp", _eventData, UnityEngine.SendMessageOptions.DontRequireReceiver);
                selector.onClick -= onClick;
                _onDone.SafeInvoke();
            }
        };
        selector.onClick += onClick;

        Pelmelio.Core.Utils.Singleton<Pelmelio.Core.Input.AbstractTileInput>.Instance.InputFilter = this.InputFilter;
    }

    /// <summary>
    /// Returns false for any tile pair and direction, so no swap is allowed while this filter is
    /// installed.
    /// </summary>
    bool InputFilter(Pelmelio.Core.BoardElement.DefaultTile selectedTile, 
        Pelmelio.Core.BoardElement.DefaultTile destinationTile,
        Pelmelio.Core.Types.TileMoveDirection moveDirection)
    {
        return false;
    }
}
