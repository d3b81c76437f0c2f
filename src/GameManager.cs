/*
 * Tracks each team's score and shows the end-game panel once a team reaches winScore, reporting a
 * win when that team is the local player's. Awake publishes the instance through Inst and hides
 * the touch controls and gyro toggle on platforms other than Android and iOS; SetGyroUsage stores
 * the gyro choice and hides the throw button while the gyro is on.
 */
using System.Collections.Generic;
using Characters.Player;
using UI;
using UnityEngine;

public class GameManager : MonoBehaviour
{
    [SerializeField]
    private uint winScore = 3;
    
    [SerializeField]
    private GameObject dpadUI;
    [SerializeField]
    private GameObject actionBtnsUI;
    [SerializeField]
    private EndGamePanelUI endGamePanelUI;
    [SerializeField]
    private GameObject useGyroToggle;
    [SerializeField]
    private GameObject throwBtn;

    [SerializeField]
    private bool useGyro = false;
    public bool UseGyro => useGyro; 

    /// <summary>
    /// Keys are team ids, and a team has no entry until it first scores, so GetScore returns false
    /// rather than zero for it.
    /// </summary>
    private Dictionary<byte, uint> scores = new Dictionary<byte, uint>();
    
    public static GameManager Inst { get; private set; }

    private void Awake()
    {
        Inst = this;
        
        if (Application.platform != RuntimePlatform.Android &&
            Application.platform != RuntimePlatform.IPhonePlayer)
        {
            dpadUI.SetActive(false);
            actionBtnsUI.SetActive(false);
            
            useGyroToggle.SetActive(false);
        }

        // Matches the frame rate to the display, for example 60 on a 60 Hz screen.
        Application.targetFrameRate = Screen.currentResolution.refreshRate;
    }

    public bool GetScore(byte team, out uint score)
    {
        return scores.TryGetValue(team, out score);
    }
    
    public void AddScore(byte team)
    {
        if (scores.ContainsKey(team))
        {
            scores[team]++;
        }
        else
        {
            scores.Add(team, 1);
        }
        
        // With the default winScore of 3, a team's third AddScore call ends the game.
        if (scores[team] >= winScore)
        {
            EndGame(PlayerController.Current.Team == team);
        }
    }

    public void SetGyroUsage(bool useGyro)
    {
        this.useGyro = useGyro;
        throwBtn.SetActive(!useGyro);
    }

    private void EndGame(bool win)
    {
        endGamePanelUI.Show(win);
    }
    
    [ContextMenu("Win")]
    private void Win()
    {
        EndGame(true);
    }
    
    [ContextMenu("Loose")]
    private void Loose()
    {
        EndGame(false);
    }
}
