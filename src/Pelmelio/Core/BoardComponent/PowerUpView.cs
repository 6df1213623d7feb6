/*
 * Base view for a power-up. Init stores the owning power-up only when one is given, so a null
 * argument keeps any earlier owner; Select, Deselect, Use and Finish do nothing here and are left
 * for subclasses to override.
 */
using Pelmelio.Core.PowerUps;
using UnityEngine;

namespace Pelmelio.Core.BoardComponent
{
    public class PowerUpView : MonoBehaviour
    {
        protected AbstractPowerUp owner;

        public virtual void Init(AbstractPowerUp powerUp =null)
        {
            if (powerUp != null)
            {
                owner = powerUp;
            }
        }

        public virtual void Select()
        {
            
        }

        public virtual void Deselect()
        {

        }
                
        public virtual void Use(System.Action endCallback =null)
        {
            
        }

        public virtual void Finish()
        {
        }
    }
}
