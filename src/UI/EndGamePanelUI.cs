/*
 * Hides the panel at Start; Show fills in won or lost and the countdown, then ticks once per
 * second before loading the main menu scene.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.SceneManagement;

namespace UI
{
    public class EndGamePanelUI : MonoBehaviour
    {
        [SerializeField] private byte countdownSeconds = 5;
        [SerializeField] private DynamicText header;
        [SerializeField] private DynamicText text;


        private void Start ()
        {
            gameObject.SetActive( false );
        }

        public void Show ( bool win )
        {
            header.SetParam( "win", win ? "won" : "lost" );
            text.SetParam( "seconds", countdownSeconds.ToString() );
            gameObject.SetActive( true );
            StartCoroutine( CountdownRoutine() );
        }

        private IEnumerator CountdownRoutine ()
        {
            int time = countdownSeconds;
            while ( time > 0 )
            {
                yield return new WaitForSeconds( 1 );
                // Decrements before display, so with 5 seconds the text reads 4, 3, 2, 1, 0 and
                // the scene loads right after 0 appears.
                text.SetParam( "seconds", ( --time ).ToString() );
            }

            SceneManager.LoadScene( "Main Menu" );
        }
    }
}
