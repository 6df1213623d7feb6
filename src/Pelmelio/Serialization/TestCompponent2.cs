/*
 * A minimal test component with a single int default.
 */
using Pelmelio.Serialization;
using System.Xml.Serialization;
using UnityEngine;
using UnityEngine.UI;

namespace Pelmelio.Serialization
{
    public class TestCompponent2 : MonoBehaviour
    {
        public int testInt = 50;
    }
}
