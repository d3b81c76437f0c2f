/*
 * Shows a platform-specific tutorial hint for duration seconds when an object tagged Player enters
 * this trigger, then destroys itself so the hint shows only once.
 */
using UI;
using UnityEngine;

namespace World
{
    [RequireComponent(typeof(Collider2D))]
    public class TutorialTrigger : MonoBehaviour
    {
        [SerializeField, Min(0.0f)]
        private float duration = TutorialPanelUI.DEFAULT_SHOW_DURATION;
        
        [SerializeField, Multiline(2)]
        private string tutorialHintPC;
        
        [SerializeField, Multiline(2)]
        private string tutorialHintMobile;

        private void OnTriggerEnter2D(Collider2D other)
        {
            if (other.tag == "Player")
            {
                // Android and iOS get the mobile text; every other platform gets the PC text.
                TutorialPanelUI.Inst.Show(
                    Application.platform == RuntimePlatform.Android ||
                    Application.platform == RuntimePlatform.IPhonePlayer ? tutorialHintMobile : tutorialHintPC, duration);
                Destroy(gameObject);
            }
        }
    }
}
