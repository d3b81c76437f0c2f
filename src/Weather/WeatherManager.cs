/*
 * Picks a random weather state at random intervals and broadcasts it through OnWeatherChange, with
 * the instance published as Inst. One coroutine, started in Start, waits one frame and then loops
 * forever: when updateWeather is set it rolls a state, rolls once more if unprobableWarmWeather is
 * set and the result is Warm, and raises the event.
 */
using System.Collections;

using UnityEngine;

namespace Weather
{
    public class WeatherManager : MonoBehaviour
    {
        [SerializeField]
        private bool updateWeather = true;
        [SerializeField]
        private bool unprobableWarmWeather = false;
        [SerializeField, Min(0.0f)]
        private Vector2Int weatherChangeTimeRange = new Vector2Int(30, 60);
        
        [SerializeField]
        private WeatherState weatherState;
        public WeatherState WeatherState => weatherState;

        public static WeatherManager Inst { get; private set; }

        public event System.Action<WeatherState> OnWeatherChange;
        
        private void Awake()
        {
            Inst = this;
        }

        private void Start()
        {
            StartCoroutine(UpdateWeatherRoutine());
        }

        private IEnumerator UpdateWeatherRoutine()
        {
            // For other scripts to subscribe to the event on first update
            yield return null;
            
            while (true)
            {
                if (updateWeather)
                {
                    UpdateWeather();
                    if (unprobableWarmWeather && weatherState == WeatherState.Warm)
                    {
                        UpdateWeather();
                    }
                    
                    // Fires even when the roll lands on the same state as before.
                    OnWeatherChange?.Invoke(weatherState);
                }
                
                yield return new WaitForSeconds(
                    Random.Range(weatherChangeTimeRange.x, weatherChangeTimeRange.y));
            }
        }

        private void UpdateWeather()
        {
            // The index is cast straight to the enum, so it names a declared state only when the
            // values run from zero without gaps.
            weatherState = (WeatherState)Random.Range(0, System.Enum.GetValues(typeof(WeatherState)).Length);
        }
    }
}
