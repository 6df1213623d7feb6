using UnityEngine;
using Pelmelio.Core.Utils;

namespace Pelmelio.Core.Utils
{
	/// <summary>
	/// Forces the game object this component is attached to to stay
	/// accross scene loads by forcing a call to
	/// <see cref="Object.DontDestroyOnLoad"/>
	/// </summary>
    [DisallowMultipleComponent]
    public class Persistent : MonoBehaviour
    {
        void Awake()
        {
            // Keeps this object alive across scene loads.
            DontDestroyOnLoad(gameObject);
        }
    }
}
