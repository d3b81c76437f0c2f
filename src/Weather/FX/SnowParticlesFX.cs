/*
 * Enables this object's particle emission while the weather is Snowing and disables it for any
 * other state, listening to the weather change event from Start until destroy.
 */
using UnityEngine;

namespace Weather.FX
{
    [RequireComponent(typeof(ParticleSystem))]
    public class SnowParticlesFX : MonoBehaviour
    {
        private ParticleSystem.EmissionModule emission;
        
        private void Awake()
        {
            // The emission module is a handle, so setting enabled on this stored copy still drives
            // the particle system.
            emission = GetComponent<ParticleSystem>().emission;
        }

        private void Start()
        {
            WeatherManager.Inst.OnWeatherChange += WeatherChangeHandler;
        }

        private void WeatherChangeHandler(WeatherState state)
        {
            if (state == WeatherState.Snowing)
            {
                emission.enabled = true;
            }
            else
            {
                emission.enabled = false;
            }
        }

        private void OnDestroy()
        {
            WeatherManager.Inst.OnWeatherChange -= WeatherChangeHandler;
        }
    }
}
