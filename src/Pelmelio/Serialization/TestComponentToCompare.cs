/*
 * An empty component used as a base type for comparison tests.
 */
using Pelmelio.Serialization;
using System.Xml.Serialization;
using UnityEngine;

namespace Pelmelio.Serialization
{
    public class TestComponentToCompare : MonoBehaviour
    {
    }
}
