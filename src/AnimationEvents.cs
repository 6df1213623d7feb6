/*
 * Receives animation event calls that activate an object looked up by id in UniqueIdManager or
 * play a sound event; AnimationPlayer disables it during instant plays, which silences both.
 */
using UnityEngine;

public class AnimationEvents : MonoBehaviour {

    public void ActivateObject(string _objectId)
    {
        if (!enabled)
            return;

        if (!string.IsNullOrEmpty(_objectId))
        {
            Transform obj = UniqueIdManager.Instance[_objectId];
            if (obj != null)
            {
                obj.gameObject.SetActive(true);
            }
        }
    }

    public void SendSoundEvent(string _event)
    {
        if (!enabled)
            return;

        SoundManager.Instance.PlaySound(_event);
    }
}
