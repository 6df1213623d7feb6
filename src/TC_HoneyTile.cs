/*
 * Honey tile whose HoneyLevel, the spread radius read by TC_HoneyDestroyElementEffect, is Health
 * copied at initialisation and not updated by later hits.
 */
using Pelmelio.Core.BoardElement;
using Pelmelio.Core.Data;
using UnityEngine;

public class TC_HoneyTile : TC_LayeredBlockerTile
{
	private int honeyLevel;

	public int HoneyLevel
	{
		get
        {
	        return (this.honeyLevel);
        }
	}

    public override void InitComponent(bool forceInit = false)
    {
	    base.InitComponent(forceInit);
	    honeyLevel = Health;
    }
}
