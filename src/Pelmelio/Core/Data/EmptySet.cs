/*
 * ScriptableObject type that declares no fields of its own, so its assets carry no data.
 */
using UnityEngine;

namespace Pelmelio.Core.Data
{
    public class EmptySet : ScriptableObject
    {

    }
}
