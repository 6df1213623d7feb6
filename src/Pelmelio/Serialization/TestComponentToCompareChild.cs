/*
 * Adds an array of component references and an int default to an inherited test component.
 */
using Pelmelio.Serialization;
using System.Xml.Serialization;
using UnityEngine;

namespace Pelmelio.Serialization
{
    public class TestComponentToCompareChild : TestComponentToCompare
    {
        public MonoBehaviour[] testMonoArray;
        public int testIntInChild = 23;
    }
}
