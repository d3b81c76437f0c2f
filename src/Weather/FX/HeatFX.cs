/*
 * Fades the white balance temperature of this object's Volume toward effectStrength when the
 * weather becomes Warm, and back to zero for any other state. Awake fetches the WhiteBalance
 * override, Start subscribes to the weather change event, and OnDestroy unsubscribes. Each change
 * stops a running fade before starting the next, so two coroutines never write the value at once.
 */
using System;
using System.Collections;

using UnityEngine;
using UnityEngine.Rendering;
using UnityEngine.Rendering.Universal;

namespace Weather.FX
{
    [RequireComponent(typeof(Volume))]
    public class HeatFX : MonoBehaviour
    {
        [SerializeField, Range(0.0f, 100.0f)]
        private float effectStrength = 50.0f;
        [SerializeField, Min(0.0f)]
        private float transitionTime = 2;
        
        private WhiteBalance fx;
        
        private Coroutine routine = null;

        private void Awake()
        {
            if (!GetComponent<Volume>().profile.TryGet(out fx))
            {
                Debug.LogWarning("HeatFX: could not find white balance fx");
            }
        }
        
        private void Start()
        {
            WeatherManager.Inst.OnWeatherChange += WeatherChangeHandler;
        }

        private void WeatherChangeHandler(WeatherState state)
        {
            if (routine != null)
            {
                StopCoroutine(routine);
            }
            
            if (state == WeatherState.Warm)
            {
                routine = StartCoroutine(TransitionRoutine(effectStrength));
            }
            else
            {
                routine = StartCoroutine(TransitionRoutine(0.0f));
            }
        }

        private IEnumerator TransitionRoutine(float target)
        {
            float diff = target - fx.temperature.value;
            // The condition follows the fade's direction, so the loop ends once the value reaches
            // or passes target from either side.
            Func<bool> transCondition;
            if (target > fx.temperature.value)
            {
                transCondition = () => fx.temperature.value < target;
            }
            else
            {
                transCondition = () => fx.temperature.value > target;
            }

            while (transCondition())
            {
                // Each frame adds this frame's share of transitionTime: diff 50, 2 s, at 0.02 s
                // per frame adds 0.5, finishing in about 100 frames.
                fx.temperature.value += diff / (transitionTime / Time.deltaTime);
                
                yield return null;
            }

            // Snaps to target to remove overshoot from the last step.
            fx.temperature.value = target;
        }

        private void OnDestroy()
        {
            WeatherManager.Inst.OnWeatherChange -= WeatherChangeHandler;
        }
    }
}
