/*
 * Implements an on-screen pad that sends 1 or 0 to a bound Input System control and lets a held
 * pointer slide between pads. A static clicked flag, shared by every instance, records that a
 * pointer is down. Entering a pad while it is set presses that pad, and leaving any pad releases
 * it. Releasing the pointer raises a static event that each pad subscribed to in Start, so they
 * all send 0.
 */
using System;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.InputSystem;
using UnityEngine.InputSystem.Layouts;
using UnityEngine.InputSystem.OnScreen;

namespace UI
{
    public class DpadButton : OnScreenControl, IPointerDownHandler, IPointerUpHandler, IPointerEnterHandler, IPointerExitHandler
    {
        [SerializeField, InputControl( layout = "Button" )]
        private string controlPath;

        private static bool clicked;
        private static Action OnPointerUpEv;


        private void Start ()
        {
            OnPointerUpEv += OnPointerUpEvHandler;
        }

        public void OnPointerDown( PointerEventData eventData )
        {
            clicked = true;
            SendValueToControl( 1f );
        }

        public void OnPointerUp( PointerEventData eventData )
        {
            clicked = false;
            OnPointerUpEv.Invoke();
        }

        public void OnPointerEnter( PointerEventData eventData )
        {
            if ( clicked )
                SendValueToControl( 1f );
        }

        public void OnPointerExit( PointerEventData eventData )
        {
            SendValueToControl( 0f );
        }

        private void OnPointerUpEvHandler ()
        {
            SendValueToControl( 0f );
        }

        private void OnDestroy ()
        {
            OnPointerUpEv -= OnPointerUpEvHandler;
        }


        /// <summary>
        /// Hands the serialized path to OnScreenControl so the base class binds to that control.
        /// </summary>
        protected override string controlPathInternal { get => controlPath; set => controlPath = value; }
    }
}
