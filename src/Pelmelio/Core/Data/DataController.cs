/*
 * Loads framework assets from Unity Resources folders by fixed path: config sets, a default move
 * definition, the default board configuration, board templates, gizmo textures and board
 * controllers. Each getter writes a Debug.LogError when nothing is found and then returns null or
 * whatever Resources returned, so callers must check the result. Board templates are cloned before
 * they are handed out. Every other asset is returned exactly as loaded.
 */
using System;
using System.Collections.Generic;
using Pelmelio.Core.Controller;
using Pelmelio.Core.Utils;
using UnityEngine;

namespace Pelmelio.Core.Data
{
    public static class DataController
    {
        private const string RESOURCES_FOLDER = "GM3Framework/Configuration";

        private const string RESOURCES_FOLDER_DATABASE = "GM3Framework/Configuration/Sets";
        private const string RESOURCES_FOLDER_DATABASE_LEGACY = "GM3Framework/Configuration/Sets/Legacy";

        private const string RESOURCES_FOLDER_DEFAULT_MOVE_DEFINITION = "GM3Framework/Configuration/DefaultMoveDefinition";
        private const string RESOURCES_FOLDER_DEFAULT_BOARD_CONFIGURATION = "GM3Framework/Configuration/DefaultBoardConfiguration";
        private const string RESOURCES_FOLDER_BOARD_TEMPLATES = "GM3Framework/Configuration/BoardTemplates";

        private const string RESOURCES_FOLDER_GIZMOS = "GM3Framework/Gizmos/";
        private const string RESOURCES_FOLDER_CONTROLLERS = "Controllers";

        private const string DEFAULT_BOARD_TEMPLATE_ID = "DefaultBoardTemplate";

        /// <summary>
        /// Returns element 0 of whatever LoadAll finds under the Sets folder. With several sets of
        /// type T, which one is chosen depends on the order Resources.LoadAll returns them in.
        /// </summary>
        public static T GetDefaultConfigSet<T>() where T : BaseSet
        {
            T[] sets = GetAllConfigSets<T>();

            if (sets == null || sets.Length == 0)
            {
                Debug.LogError("[DataController] Defuault config set not exits. type = " + typeof(T));
                return null;
            }

            return sets[0];
        }

        /// <summary>
        /// Only a null result is logged. An empty array goes back to the caller unchanged, which
        /// GetDefaultConfigSet then handles.
        /// </summary>
        public static T[] GetAllConfigSets<T>() where T : BaseSet
        {
            T[] sets = Resources.LoadAll<T>(RESOURCES_FOLDER_DATABASE);

            if (sets == null)
            {
                Debug.LogError("[DataController] Don't exits any config set. type = " + typeof(T));
            }

            return sets; 
        }

        /// <summary>
        /// A null or empty name returns null without logging. Otherwise the set is looked up first
        /// under Sets and then under Sets/Legacy, so a main-folder set shadows a legacy one with
        /// the same name. An error is logged only when both lookups miss.
        /// </summary>
        public static T GetConfigSet<T>(string name) where T : BaseSet
        {
            if (string.IsNullOrEmpty(name))
            {
                return null;
            }

            T set = Resources.Load<T>(PathUtils.Combine(RESOURCES_FOLDER_DATABASE, name));

            if (set == null)
            {
                // Try load legacy folder
                set = Resources.Load<T>(PathUtils.Combine(RESOURCES_FOLDER_DATABASE_LEGACY, name));

                if (set == null)
                {
                    Debug.LogError("[DataController] Config set not exits. name = " + name);
                }
            }

            return set;
        }

        public static MoveDefinition GetDefaultMoveDefinition()
        {
            MoveDefinition set = Resources.Load<MoveDefinition>(RESOURCES_FOLDER_DEFAULT_MOVE_DEFINITION);

            if (set == null)
            {
                Debug.LogError("[DataController] Default Move Config set not exits.");
            }

            return set;
        }

        public static BoardConfiguration GetDefaultBoardConfiguration()
        {
            BoardConfiguration set = Resources.Load<BoardConfiguration>(RESOURCES_FOLDER_DEFAULT_BOARD_CONFIGURATION);

            if (set == null)
            {
                Debug.LogError("[DataController] Default Board Config set not exits.");
            }

            return set;
        }

        public static BoardData GetDefaultBoardTemplate()
        {
            return GetBoardTemplate(DEFAULT_BOARD_TEMPLATE_ID);
        }

        /// <summary>
        /// The path is joined with a plain slash. For example, id X loads
        /// GM3Framework/Configuration/BoardTemplates/X.
        /// </summary>
        public static BoardData GetBoardTemplate(string id)
        {
			BoardData board = Resources.Load<BoardData>(RESOURCES_FOLDER_BOARD_TEMPLATES +"/"+ id);

            if (board == null)
            {
                Debug.LogError("[DataController] Board template not exits.");
                return null;
            }
            
            // Returns a new clone of the template's GameObject rather than the loaded asset, so a
            // game can change its board without altering the template. Each call creates another
            // object.
            return UnityEngine.Object.Instantiate(board);
        }

        /// <summary>
        /// The ids are the GameObject names of the loaded templates, in LoadAll order. A null
        /// result logs an error and returns null, while no templates at all gives an empty array.
        /// </summary>
        public static string[] GetAllBoardTemplateIds()
        {
            BoardData[] boards = Resources.LoadAll<BoardData>(RESOURCES_FOLDER_BOARD_TEMPLATES);

            if (boards == null)
            {
                Debug.LogError("[DataController] There aren't board templates.");
                return null;
            }

            List<string> result = new List<string>();

            for(int i = 0; i < boards.Length; i++)
            {
                result.Add(boards[i].gameObject.name);
            }

            return result.ToArray();
        }

        public static Texture2D GetGizmo(string gizmo)
        {
            // The gizmo folder constant already ends in a slash, so the name is appended directly;
            // for example, X becomes GM3Framework/Gizmos/X.
            Texture2D tex = Resources.Load<Texture2D>(RESOURCES_FOLDER_GIZMOS + gizmo);

            if (tex == null)
            {
                Debug.LogError("[DataController] Gizmo not exits = " + gizmo);
                return null;
            }

            return tex;
        }

        public static AbstractBoardController[] GetAllControllers()
        {
            AbstractBoardController[] controllers = Resources.LoadAll<AbstractBoardController>(RESOURCES_FOLDER_CONTROLLERS);

            // Unlike GetAllConfigSets, an empty result is also turned into null here.
            if (controllers == null || controllers.Length == 0)
            {
                Debug.LogError("[DataController] Don't exits any controller.");
                return null;
            }

            return controllers;
        }

        /// <summary>
        /// Follows the same pattern as GetConfigSet but without a legacy fallback. Empty names
        /// return null silently, and misses are logged.
        /// </summary>
        public static AbstractBoardController GetController(string name)
        {
            if (string.IsNullOrEmpty(name))
            {
                return null;
            }

            AbstractBoardController controller = Resources.Load<AbstractBoardController>(PathUtils.Combine(RESOURCES_FOLDER_CONTROLLERS, name));

            if (controller == null)
            {
                Debug.LogError("[DataController] Controller not exits. name = " + name);
            }

            return controller;
        }
    }
}
