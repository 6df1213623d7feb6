/*
 * A ScriptableObject with one int default, for testing serialization of assets rather than
 * components.
 */
using Pelmelio.Serialization;
using System.Xml.Serialization;
using UnityEngine;

namespace Pelmelio.Serialization
{
    public class TestScriptableObject : ScriptableObject
    {
        public int testInt = 21;
    }
}
