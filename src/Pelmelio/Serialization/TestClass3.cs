/*
 * Test types that give the serializer a component whose field is a nested [Serializable] plain
 * class with its own default.
 */
using Pelmelio.Serialization;
using System;
using System.Xml.Serialization;
using UnityEngine;
using UnityEngine.UI;

namespace Pelmelio.Serialization
{
    [Serializable]
    public class TestClass2
    {
        public int testInt = 25;
    }

    public class TestComponent3 : MonoBehaviour
    {
        public float floatTest = 3.0f;
        public TestClass2 testClass2;
    }
}
