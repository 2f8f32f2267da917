// Stand-in for the I2 Localization runtime (I2.Loc): LocalizationParamsManager, a component
// holding named parameter values for the {[NAME]} placeholders of translations.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace I2.Loc
{
    public class LocalizationParamsManager : MonoBehaviour
    {
        [Serializable]
        public struct ParamValue
        {
            public string Name;
            public string Value;
        }

        /// <summary>The parameters, as set in the scene.</summary>
        public List<ParamValue> _Params = new List<ParamValue>();

        /// <summary>The value of the named parameter, or null when it has none.</summary>
        public string GetParameterValue(string ParamName)
        {
            for (int i = 0; i < _Params.Count; i++)
            {
                if (_Params[i].Name == ParamName)
                {
                    return _Params[i].Value;
                }
            }
            return null;
        }
    }
}
