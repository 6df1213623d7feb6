/*
 * On Start, reads the parameters of monoEnum through GameObjectMerger twice, once as a string and
 * once as a nested dictionary, and logs both results. The same ignored-type list, containing only
 * MonoBehaviour, is passed to both calls.
 */
using Pelmelio.Core.BoardElement;
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Pelmelio.Serialization
{
    public class TestGameObjectMerger : MonoBehaviour
    {
        public enum TestEnum
        {
            HOLA, ADIOS
        }

        public MonoBehaviour orig;
        public MonoBehaviour compared;
        public MonoBehaviour destination;
        public Match3BoardPiece boardPiece;
        public MonoBehaviour monoEnum;
        public TestEnum testEnum;

        private void Start()
        {
            List<Type> typesIgnored = new List<Type>();
            typesIgnored.Add(typeof(MonoBehaviour));

            string parametersString = GameObjectMerger.GetDictionaryOfParamsString(monoEnum, typesIgnored, null);

            Debug.Log(parametersString);

            Dictionary<string, object> parametersDictionary = GameObjectMerger.GetDictionaryOfParams(monoEnum, typesIgnored, null, false);

            LogDictionary(parametersDictionary);
        }

        /// <summary>
        /// Walks the dictionary recursively. A value that is itself a Dictionary&lt;string,
        /// object&gt; is logged as "key=" followed by its own entries, one level deeper per
        /// nesting. Any other value is logged with its runtime type, so a null value would throw at
        /// GetType.
        /// </summary>
        private void LogDictionary(Dictionary<string, object> dictionary)
        {
            foreach(var pair in dictionary)
            {
                if(pair.Value is Dictionary<string, object>)
                {
                    Debug.Log(pair.Key + "=");
                    LogDictionary(pair.Value as Dictionary<string, object>);
                }
                else
                {
                    Debug.Log(pair.Key + "=" + pair.Value + ". type = " + pair.Value.GetType());
                }
            }
        }
    }
}
