/*
 * Loads the named scene on demand, from the context menu, or by itself triggerDelay seconds after
 * Start when triggerOnStart is set.
 */
using Utils;

using UnityEngine;
using UnityEngine.SceneManagement;

public class SceneLoader : MonoBehaviour
{
    [SerializeField]
    private string sceneName;
    
    [SerializeField]
    private bool triggerOnStart;

    [SerializeField, ShowIf("triggerOnStart", true)]
    private float triggerDelay;
    
    private void Start()
    {
        if (triggerOnStart)
        {
            Invoke(nameof(LoadScene), triggerDelay);
        }
    }

    [ContextMenu("Load Scene")]
    public void LoadScene()
    {
        SceneManager.LoadScene(sceneName);
    }
}
