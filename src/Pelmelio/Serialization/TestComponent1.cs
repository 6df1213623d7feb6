/*
 * A test component with a string field and a GameObject reference, used as serializer input.
 */
using Pelmelio.Serialization;
using System;
using System.Xml.Serialization;
using UnityEngine;
using UnityEngine.UI;

namespace Pelmelio.Serialization
{
    public class TestComponent1 : MonoBehaviour
    {
        public String testString = "cosa";
        public GameObject gameObjectTest2;

    }
}
