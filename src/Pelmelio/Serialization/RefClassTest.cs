/*
 * A plain serializable class with one int default, used as a referenced type in serialization
 * tests.
 */
using Pelmelio.Serialization;
using System;
using System.Xml.Serialization;
using UnityEngine;
using UnityEngine.UI;

namespace Pelmelio.Serialization
{
    [Serializable]
    public class RefClassTest
    {
        public int testInt = 15;
    }
}
