/*
 * Home-screen cheats entry that pops in by scaling up from zero and opens the cheats popup on an
 * OpenHomeCheats click.
 */
using DG.Tweening;
using UnityEngine;

public class UICheatsHome : MonoBehaviour
{
    public GameObject btnCheats;

    private void Awake()
    {
        transform.localScale = Vector3.zero;
		
        if (!Debug.isDebugBuild)
			Destroy(btnCheats.gameObject);
    }

    void Start () 
	{
        // Grows to 1.4 times its size over 0.3 s after a 1.2 s delay.
        transform.DOScale(1.4f, 0.3f).SetDelay(1.2f);	
	    UIButtonClick.onAnyButtonClick += UIButtonClick_onAnyButtonClick;
	}

    void OnDestroy()
    {
        UIButtonClick.onAnyButtonClick -= UIButtonClick_onAnyButtonClick;
    }
    
    void UIButtonClick_onAnyButtonClick(string tag, UIButtonClick button)
    {
        switch (tag)
        {
            case "OpenHomeCheats":
                UICheatsPopup.Show();
                break;
        }
    }
}
