/*
 * Provides one lazily obtained component instance per type T. Instance reuses a scene object of
 * type T if there is one. Otherwise it instantiates a prefab named after the type from the
 * Resources "Singletons" folder, or creates an empty GameObject and adds T to it. After
 * OnApplicationQuit, Instance returns null from then on, while OnDestroy only clears the cached
 * reference so a later access finds or creates a fresh one. Static fields, including the lock,
 * exist separately for each closed type T.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using UnityEngine;
using Pelmelio.Core.Utils;
using UnityEngine.SceneManagement;

namespace Pelmelio.Core.Utils
{
  /// <summary>
  /// Singleton pattern. Auto creates a GameObject at root and puts this component to it.
  /// </summary>
  [DisallowMultipleComponent]
  public class Singleton<T> : MonoBehaviour where T : MonoBehaviour
  {
    private const string SINGLETON_RESOURCES_FOLDER = "Singletons";

    private static T _instance = null;
    private static bool disallowToCreate = false;
    private static object _lock = new object();

    /// <summary>
    /// Starting far below any Time.time makes the first existence check always search the scene.
    /// </summary>
    private static float lastTimeExistenceCheck = -99999f;
    private static bool exist = false;

    public static bool IsInstanceValid
    {
      get
      {
        lock (_lock)
        {
          // This never creates an instance; it only reports whether one is cached or found in the
          // scene.
          return !disallowToCreate && ((_instance != null) || ExistObjectOfThisType());
        }
      }
    }

    private static bool ExistObjectOfThisType()
    {
      // The search result is reused while Time.time stays the same, so two calls at Time.time 3.2
      // in one frame run FindObjectOfType once.
      if (lastTimeExistenceCheck < Time.time)
      {
        lastTimeExistenceCheck = Time.time;
        exist = FindObjectOfType(typeof(T)) != null;
      }
      return exist;
    }

    public static bool AppIsQuitting
    {
      get
      {
        lock (_lock)
        {
          return disallowToCreate;
        }
      }
    }

    public static M GetInstance<M>() where M : T
    {
      // The result is null when the instance is not of type M.
      return Instance as M;
    }

    public static void Preload()
    {
      // Reading Instance forces the lookup or creation now rather than at first use.
      var test = Instance;
    }

    public static T Instance
    {
      get
      {
        lock (_lock)
        {
          if (disallowToCreate)
          {
            Debug.LogWarning($"[Singleton] Instance '{typeof(T)}' already destroyed on application quit. Won't create again - returning null.");
            return null;
          }

          if (_instance == null)
          {
            var type = typeof(T);
            // Two loaded scenes with the same name are treated as an access during scene teardown,
            // so null is returned instead of a new object being created.
            if (IsPossibleInvalidUsing())
            {
              Debug.LogError("[Singleton] Possible singleton " + type.Name + " wrong using when quit scene and trying to access to destroyed Instance. Use IsInstanceValid checking");
              return null;
            }

            var objects = FindObjectsOfType(type);

            if (objects.Length > 1)
            {
              Debug.LogError(objects.Length);
              throw new System.InvalidOperationException(string.Format("[Singleton] " + type.Name + "  Something went really wrong - there should never be more than 1 singleton! Reopenning the scene might fix it.", type));
            }

            if (objects.Length > 0)
            {
              _instance = objects[0] as T;
            }

            if (_instance == null)
            {
              GameObject s = null;
              // A prefab at Resources path Singletons/<type name> takes precedence over an empty
              // object, so it can carry preset fields and children.
              if (Resources.Load(SINGLETON_RESOURCES_FOLDER + "/" + type.Name) is GameObject go)
              {
                s = Instantiate(go);
              }
              else
              {
                s = new GameObject();
                s.AddComponent<T>();
              }
              s.name = type.Name;
              // The prefab's root must carry T for this lookup to return it.
              _instance = s.GetComponent<T>();
            }
          }
          return _instance;
        }
      }
    }

    public Action OnBeforeApplicationQuit;

    protected virtual void OnDestroy()
    {
      lock (_lock)
      {
        // Clearing the cache lets a later access look up or create a new object instead of
        // returning the destroyed one.
        _instance = null;
      }
    }

    protected virtual void OnApplicationQuit()
    {
      OnBeforeApplicationQuit?.Invoke();

      lock (_lock)
      {
        // Nothing here resets this flag, so Instance stays null for the rest of the run.
        disallowToCreate = true;
      }
    }

    private static bool IsPossibleInvalidUsing()
    {
      // A single loaded scene cannot produce a duplicate name.
      if (SceneManager.sceneCount <= 1)
      {
        return false;
      }

      var list = new List<string>();
      var scenes = SceneManager.GetAllScenes();
      for (int i = 0; i < scenes.Length; i++)
      {
        list.Add(scenes[i].name);
      }

      bool duplicates = list.GroupBy(n => n).Any(c => c.Count() > 1);
      return duplicates;
    }
  }
}
