/*
 * Controls the in-game cheats button. It is hidden at start, removed outside debug builds, shown
 * or hidden when CheatsFingerDisabler reports, and opens the cheats popup on an OpenCheats click.
 */
using UnityEngine;

public class UICheats : MonoBehaviour
{
    public GameObject btnCheats;
    
    private void Awake()
    {
        // Hidden in every build at first; it appears only once OnEnableCheats reports true or
        // ShowCheats is called.
        HideCheats();
		
        if (!Debug.isDebugBuild)
			Destroy(btnCheats.gameObject);
    }
    
    void Start ()
    {
        // Handlers are attached in Start and removed in OnDestroy, so the static events keep no
        // reference to a destroyed component.
        UIButtonClick.onAnyButtonClick += UIButtonClick_onAnyButtonClick;
        CheatsFingerDisabler.OnEnableCheats += CheatsFingerDisablerOnOnEnableCheats;
    }

    void OnDestroy()
    {
        UIButtonClick.onAnyButtonClick -= UIButtonClick_onAnyButtonClick;
        CheatsFingerDisabler.OnEnableCheats -= CheatsFingerDisablerOnOnEnableCheats;
    }

    private void CheatsFingerDisablerOnOnEnableCheats(bool enabled)
    {
        btnCheats.SetActive(enabled);
    }

    public void ShowCheats()
    {
        if(btnCheats != null)
            btnCheats.SetActive(true);
    }

    public void HideCheats()
    {
        if (btnCheats != null)
            btnCheats.SetActive(false);
    }

    void UIButtonClick_onAnyButtonClick(string tag, UIButtonClick button)
    {
        switch (tag)
        {
            case "OpenCheats":
                UICheatsPopup.Show();
                break;
        }
    }
}
