/*
 * Implements a singleton hint panel that shows a message, then hides itself after a duration;
 * Awake deactivates it so it starts hidden.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

namespace UI
{
    public class TutorialPanelUI : MonoBehaviour
    {
        public const float DEFAULT_SHOW_DURATION = 6;

        [SerializeField] private Text hintTxt;

        private Coroutine currRoutine;

        public static TutorialPanelUI Inst { get; private set; }


        private void Awake ()
        {
            Inst = this;
            gameObject.SetActive( false );

            if ( !hintTxt )
                Debug.LogWarning( $"{nameof( TutorialPanelUI )}: {nameof( hintTxt )} not assigned" );
        }


        public void Show ( string hintMsg, float duration = DEFAULT_SHOW_DURATION )
        {
            // Stops the previous hide timer, so a new hint gets its full duration instead of being
            // cut short.
            if ( currRoutine != null )
                StopCoroutine( currRoutine );

            hintTxt.text = hintMsg;
            // Activation must come first, because a coroutine cannot start on an inactive object.
            gameObject.SetActive( true );

            currRoutine = StartCoroutine( HideRoutine( duration ) );
        }

        private IEnumerator HideRoutine ( float duration )
        {
            yield return new WaitForSeconds( duration );
            gameObject.SetActive( false );
            currRoutine = null;
        }
    }
}
