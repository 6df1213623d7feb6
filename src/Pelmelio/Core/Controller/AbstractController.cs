/*
 * Base controller MonoBehaviour whose Initialize runs InitializeController once, or again with
 * forceInit, then sets initialized and calls OnInitialized. Awake triggers this when autoInit is
 * set, and OnDestroy calls Clean.
 */
using UnityEngine;

namespace Pelmelio.Core.Controller
{
    public class AbstractController : MonoBehaviour
    {
        public System.Action OnInitialized;

        public bool initialized;

        public bool autoInit;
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
        public virtual void Initialize(bool forceInit = false)
        {
            if (!initialized || forceInit)
            {
                InitializeController();
                // Set after InitializeController returns, so code inside it still sees false.
                initialized = true;
                if (OnInitialized != null)
                {
                    OnInitialized();
                }
            }
        }

        public virtual void InitializeController()
        {

        }

        public virtual void Clean()
        {

        }
    }
}
