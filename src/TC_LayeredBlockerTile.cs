/*
 * Tile that makes sure a DestroyByColorBombNeigbourListener is on its object, checking in both
 * Awake and InitComponent so that either entry point provides it.
 */
using Pelmelio.Core.BoardElement;
using UnityEngine.Serialization;

public class TC_LayeredBlockerTile : TC_DefaultTile
{
	public override void Awake()
	{
		base.Awake();
        gameObject.GetOrAddComponent<DestroyByColorBombNeigbourListener>();
    }

    public override void InitComponent(bool forceInit = false)
    {
	    base.InitComponent(forceInit);
        gameObject.GetOrAddComponent<DestroyByColorBombNeigbourListener>();
    }
}
