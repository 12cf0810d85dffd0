/*
 * Keeps a static handle to the component, which stays null until this component's Start has run. A
 * click flips the mute state held by NAudioController and shows the matching audioSprite
 * animation. Two public calls replay the icon's in and out animations.
 */
using UnityEngine;

public class AudioControl : MonoBehaviour
{
	public NSimpleAnimation audioClickIn;
	public NSimpleAnimation audioClickOut;
	public PackedSprite audioSprite;

	private static AudioControl _instance;
	public static AudioControl instance {
        get {
            return _instance;
        }
    }
	
	void Start() {
        _instance = this;
    }

	void OnAudioClick() {
        // The branch follows the current mute state, so animation 0 plays on unmute and 1 on mute.
        if (NAudioController.instance.IsMuted())
        {
            NAudioController.instance.Mute(false);
            audioSprite.PlayAnim(0);
        }
        else
        {
            NAudioController.instance.Mute(true);
            audioSprite.PlayAnim(1);
        }
	}
	
	public void ShowAudioIcon() {
		audioClickIn.Reset();
		audioClickIn.StartAnimation();
    }
	
	public void HideAudioIcon() {
		audioClickOut.Reset();
		audioClickOut.StartAnimation();
	}
}
