/*
 * Singleton registry of controllers: LoadControllers initializes the whole list, Register and
 * Unregister add or remove one entry while initializing or cleaning it, and GetController finds an
 * entry by type.
 */
using Pelmelio.Core.Utils;
using System.Collections.Generic;
using UnityEngine;

namespace Pelmelio.Core.Controller
{
    public class ControllerManager : Singleton<ControllerManager>
    {
        public List<AbstractController> controllers;

        public void LoadControllers()
        {
            if (controllers != null)
            {
                for (int i = 0; i < controllers.Count; i++)
                {
                    if (controllers[i] == null)
                    {
                        continue;
                    }
                    // Null slots are skipped, and controllers already initialized do nothing
                    // because Initialize is guarded.
                    controllers[i].Initialize();
                }
            }
        }

        /// <summary>
        /// Register Controller - if controller is already registered it does nothing
        /// </summary>
        /// <param name="controller">Controller</param>
        public void RegisterController(AbstractController controller)
        {
            // controllers must already exist; the list is not created here.
            if (!controllers.Contains(controller))
            {
                controllers.Add(controller);
                controller.Initialize();
            }
        }

        /// <summary>
        /// UnRegister Controller - if controller is not registered it does nothing
        /// </summary>
        /// <param name="controller">Controller</param>
        public void UnregisterController(AbstractController controller)
        {
            if (controllers.Contains(controller))
            {
                controllers.Remove(controller);
                // Clean is called only for controllers that were in the list.
                controller.Clean();
            }

        }

        public T GetController<T>() where T : AbstractController
        {
            if (controllers != null)
                for (int i = 0; i < controllers.Count; i++)
                {
                    // Returns the first entry that is a T or a subclass of it, so list order
                    // decides among several matches; for example,
                    // GetController<AbstractController>() returns the first non-null entry.
                    if (controllers[i] as T != null)
                    {
                        return controllers[i] as T;
                    }
                }

            return null;
        }
    }
}
