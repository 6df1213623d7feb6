/*
 * Exit state: entering it loads the Map scene.
 */
using UnityEngine;
using System;

[Serializable]
public class HomeFSMStateExit : FSM.State
{
    public override void Enter()
    {
        base.Enter();

        SceneLoader.LoadScene("Map");
    }
}
