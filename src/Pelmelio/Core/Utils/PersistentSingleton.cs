using UnityEngine;
using Pelmelio.Core.Utils;

namespace Pelmelio.Core.Utils
{
	/// <summary>
	/// Inheriting from this class forces the game object
	/// this component is attached to to stay accross scene loads
	/// by forcing a call to <see cref="Object.DontDestroyOnLoad"/>
	/// </summary>
	/// <typeparam name="T"></typeparam>
    [RequireComponent(typeof(Persistent))]
    public class PersistentSingleton<T> : Singleton<T> where T : MonoBehaviour
	{
    }
}
