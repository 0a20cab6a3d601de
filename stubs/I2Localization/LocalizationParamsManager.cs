// Stand-in for I2 Localization (Inter Illusion, I2.Loc): named parameters that fill {[NAME]} tags in translations.
using System.Collections.Generic;
using UnityEngine;

namespace I2.Loc
{
    public class LocalizationParamsManager : MonoBehaviour
    {
        // Searched by every translation while enabled, as a global manager in I2 (the game's only manager, on the
        // GameController object, is global).
        private readonly Dictionary<string, string> _params = new Dictionary<string, string>();

        private void OnEnable()
        {
            LocalizationManager.ParamManagers.Add(this);
        }

        private void OnDisable()
        {
            LocalizationManager.ParamManagers.Remove(this);
        }

        internal string GetParameterValue(string ParamName)
        {
            return _params.TryGetValue(ParamName, out var value) ? value : null;
        }

        /// <summary>
        /// localize asks I2 to re-localize its Localize components; there are none here, and
        /// translations read later pick the value up.
        /// </summary>
        public void SetParameterValue(string ParamName, string ParamValue, bool localize = true)
        {
            _params[ParamName] = ParamValue;
        }
    }
}
