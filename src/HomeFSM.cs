/*
 * Scene singleton that adds an FSM component in Awake; in Start it finds and hides the intro panel
 * under the home canvas, then enters stateEnter. The states reach introPanel through
 * HomeFSM.Instance.
 */
using UnityEngine;

public class HomeFSM : SceneSingleton<HomeFSM>
{
    private FSM fsm;

    public HomeFSMStateEnter stateEnter;
    public HomeFSMStateIdle stateIdle;
    public HomeFSMStateExit stateExit;

    [HideInInspector]
    public GameObject introPanel;
    [HideInInspector]
    public GameObject videoPanel;

    private void Awake()
    {
        fsm = gameObject.AddComponent<FSM>();
    }

    void Start()
    {
        var canvas = GameObject.Find("UI/HomeUI-Canvas");

        introPanel = canvas.transform.Find("IntroUI").gameObject;
        introPanel.SetActive(false);

        fsm.ChangeState(stateEnter);
    }
}
