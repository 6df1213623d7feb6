/*
 * Runs the whole automated playthrough. StartTest keeps this object across scene loads, adds a map
 * player and a game player, sets several unlock tweaks to 99999 and loads the Map scene. After
 * each scene load, only the player whose scene-name prefix matches is enabled. While the test
 * runs, an on-screen Stop button destroys the object, and the players go with it.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;

public class UIAutomationPlayNormal : MonoBehaviour
{
    private UIAutomationGamePlayer gamePlayer;
    private UIAutomationMapPlayer mapPlayer;
    private List<MonoBehaviour> players;
    private bool running;

    private void Start()
    {
        // Subscribed in Start, so scene loads are handled for as long as this object lives.
        SceneManager.sceneLoaded += SceneManagerOnSceneLoaded;
    }
    
    private void OnDestroy()
    {
        SceneManager.sceneLoaded -= SceneManagerOnSceneLoaded;
    }

    public void StartTest()
    {
        // Without this, loading Map would destroy the object and both players.
        DontDestroyOnLoad(gameObject);

        gamePlayer = gameObject.GetOrAddComponent<UIAutomationGamePlayer>();
        mapPlayer = gameObject.GetOrAddComponent<UIAutomationMapPlayer>();
        players = new List<MonoBehaviour>
        {
            mapPlayer,
            gamePlayer
        };

        DisableAllPlayers();
        
        ToscanaBlackboard.Instance.DisableTutorials = true;
        // The unlock levels are raised to 99999 so those features stay locked during the run.
        TweaksSystem.Instance.intValues["HammerUnlockLevel"] = 99999;
        TweaksSystem.Instance.intValues["ExtraRocketsUnlockLevel"] = 99999;
        TweaksSystem.Instance.intValues["ExtraBombsUnlockLevel"] = 99999;
        TweaksSystem.Instance.intValues["ExtraColorBombsUnlockLevel"] = 99999;
        TweaksSystem.Instance.intValues["DailyRewardMinChapter"] = 99999;

        SceneManager.LoadScene("Map");
        // LoadScene completes on a later frame, so sceneLoaded fires after this flag is set.
        running = true;
    }

    private void StopTest()
    {
        if (running)
        {
            running = false;
            Destroy(gameObject);
        }
    }

    private void OnGUI()
    {
        if (running)
        {
            // Stop button
            int width = 200;
            int height = 100;
            // Centres the button horizontally; on a screen 1080 wide, x = (1080 - 200) / 2 = 440.
            float x =(Screen.width - width) / 2f;
            int y = 0;
            
            if (GUI.Button(new Rect(x, y, width, height), "Stop test"))
            {
                StopTest();
            }
        }
    }

    void DisableAllPlayers()
    {
        foreach (var p in players)
        {
            p.enabled = false;
        }
    }

    private void SceneManagerOnSceneLoaded(Scene scene, LoadSceneMode mode)
    {
        DisableAllPlayers();

        // The match is by prefix, so any scene whose name begins with Map counts; other names
        // leave both players disabled.
        if (scene.name.StartsWith("Map"))
        {
            mapPlayer.enabled = true;
        }
        else if (scene.name.StartsWith("Game"))
        {
            gamePlayer.enabled = true;
        }
    }
}
