/*
 * On Start, round-trips an enum and an int through Json.NET with the same settings each time. It
 * logs the enum's JSON and stores the read-back values in moveDirectionDest and b, where they can
 * be compared in the Inspector.
 */
using Pelmelio.Core.Data;
using Pelmelio.Core.Types;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;
using System;
using System.Collections.Generic;
using UnityEngine;

public class TestComponent4 : MonoBehaviour
{
    public int a = 1;
    public int b;
    public PropertiesData propertiesData;
    public TileMoveDirection moveDirection;
    public TileMoveDirection moveDirectionDest;

    private void Start()
    {
        // The same settings are used for writing and reading, so enums written as camel-case names
        // by StringEnumConverter are read back by that same converter.
        JsonSerializerSettings s = new JsonSerializerSettings
        {
            Converters = new List<JsonConverter>() { new StringEnumConverter { CamelCaseText = true } },
            NullValueHandling = NullValueHandling.Ignore,
            TypeNameHandling = TypeNameHandling.All
        };

        string json = JsonConvert.SerializeObject(moveDirection, typeof(Enum), s);

        Debug.Log(json);

        moveDirectionDest = (TileMoveDirection)JsonConvert.DeserializeObject(json, typeof(TileMoveDirection), s);

        json = JsonConvert.SerializeObject(a, typeof(int), s);


        // After the round trip, b should equal a, which is 1 by default.
        b = (int)JsonConvert.DeserializeObject(json, typeof(int), s);
    }
}
