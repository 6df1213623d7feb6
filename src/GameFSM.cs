using Pelmelio.Core;
using Pelmelio.Core.Data;
using UnityEngine;

/// <summary>Where the Game scene goes when the level is left.</summary>
public enum GameFSMStateQuitExitType { Map, Retry }

/// <summary>
/// The Game scene's controller: its state machine and the panels the states show. The level
/// starts running as the scene starts, and the HUD's goal display follows each board's goal.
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
        Match3BoardGameLogic.OnStartGame += HandleOnStartGame;
        Match3BoardGameLogic.OnStartBoard += HandleOnStartBoard;
    }

    void OnDestroy()
    {
        Match3BoardGameLogic.OnStartGame -= HandleOnStartGame;
        Match3BoardGameLogic.OnStartBoard -= HandleOnStartBoard;
    }

    private void HandleOnStartBoard(BoardData board)
    {
        HandleOnStartGame();
    }

    private void HandleOnStartGame()
    {
        gameUI.GetComponentInChildren<ObjectiveDisplayer>(true).winCondition = Match3BoardGameLogic.Instance.CurrentWinCondition;
    }

    void Start()
    {
        fsm.ChangeState(stateRunning);
    }
}
