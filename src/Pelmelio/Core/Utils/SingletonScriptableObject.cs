/*
 * Returns the first loaded asset of type T and searches all loaded objects again whenever the
 * cached one is missing or destroyed; the result may be null.
 */
using UnityEngine;
using System.Linq;


namespace Pelmelio.Core.Utils
{
  public abstract class SingletonScriptableObject<T> : ScriptableObject where T : ScriptableObject
  {
    private static T _instance;

    public static T Instance
    {
      get
      {
        if (!_instance)
          _instance = Resources.FindObjectsOfTypeAll<T>().FirstOrDefault();
        return _instance;
      }
    }
  }
}
