using UnityEngine;

/// <summary>
/// The Game scene's controller: its state machine and the panels the states show. The level
/// starts running as the scene starts.
/// </summary>
public class GameFSM : SceneSingleton<GameFSM>
{
    [HideInInspector]
    public FSM fsm;

    public GameFSMStateRunning stateRunning;
    public GameFSMStateWin stateWin;
    public GameFSMStateLose stateLose;
    public GameFSMStateQuit stateQuit;

    public GameObject gameUI;
    public GameObject pauseButton;
    public GameObject losePanel;
    public GameObject congratulationsPanel;
    public GameObject objectiveCompletedPanel;
    public GameObject skipFreeFallBtn;
    public GameObject reshufflePanel;
    public GameObject tutorialsHighlight;
    public LivesDestroyer livesDestroyer;

    void Awake()
    {
        fsm = gameObject.AddComponent<FSM>();
    }

    void Start()
    {
        fsm.ChangeState(stateRunning);
    }
}
