/*
 * Drives three UI sliders, for radiation, oxygen and power, from fractions between 0 and 1, and
 * can reset them to the inspector defaults.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Crust.Player
{
    [System.Serializable]
    public class PlayerGaugeModule
    {
        [Header("Rad")]
        [Range(0, 1)]
        [SerializeField]
        private float _radDefault = 0.0f;
        [SerializeField]
        private Slider _radGauge;
        
        [Header("Oxi")]
        [Range(0, 1)]
        [SerializeField]
        private float _oxiDefault = 0;
        [SerializeField]
        private Slider _oxiGauge;

        [Header("Pwr")]
        [Range(0, 1)]
        [SerializeField]
        private float _pwrDefault = 0;
        [SerializeField]
        private Slider _powerGauge;

        public void UpdateRadGauge(float t)
        {
            // Radiation is shown inverted: 0.25 sets the slider to 0.75, so the default of 0 shows
            // a full bar.
            _radGauge.value = 1 - t;
        }

        public void UpdateOxiGauge(float t)
        {
            _oxiGauge.value = t;
        }
        
        public void UpdatePwrGauge(float t)
        {
            _powerGauge.value = t;
        }

        public void SetDefaultValues()
        {
            // Goes through the update methods so the radiation default is inverted the same way.
            UpdateRadGauge(_radDefault);
            UpdateOxiGauge(_oxiDefault);
            UpdatePwrGauge(_pwrDefault);
        }
    }
}
