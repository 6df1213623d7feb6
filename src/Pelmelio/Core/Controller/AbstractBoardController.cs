/*
 * Base for board controllers that gives them a one-time initialization guard. Awake runs
 * Initialize when autoInit is set, and Initialize calls InitializeController only on the first
 * call unless forceInit is passed. Clean runs when the object is destroyed, so subclasses override
 * InitializeController and Clean to set up and release their hooks.
 */
using UnityEngine;

namespace Pelmelio.Core.Controller
{
    public abstract class AbstractBoardController : MonoBehaviour
    {
        #region Public Vars

        public bool initialized;

        public bool autoInit;

        #endregion

        #region Unity Methods

        public virtual void Awake()
        {
            if (autoInit)
            {
                Initialize();
            }
        }

        protected virtual void OnDestroy()
        {
            Clean();
        }
        
        #endregion Unity Methods

        #region Class Methods

        public virtual void Initialize(bool forceInit = false)
        {
            if (!this.initialized || forceInit)
            {
                InitializeController();
                // Set only after InitializeController returns, so a throwing setup leaves the
                // controller uninitialized and open to another attempt.
                this.initialized = true;
            }
        }

        public virtual void InitializeController()
        {
        }

        public virtual void Clean()
        {
        }
        #endregion
        
    }
}
