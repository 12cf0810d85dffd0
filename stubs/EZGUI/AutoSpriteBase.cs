// Stand-in for the UI library's animated sprite base: named frame animations played by index or name.
using UnityEngine;

public class CSpriteFrame
{
}

public class TextureAnim
{
	public string name = "";
	// -1 loops forever, 0 plays once, n repeats n more times.
	public int loopCycles;
	public float framerate = 15f;
	public CSpriteFrame[] spriteFrames = new CSpriteFrame[0];
}

public class AutoSpriteBase : SpriteRoot
{
	public TextureAnim[] textureAnimations = new TextureAnim[0];

	// What is showing: the animation played last (null before any) and its frame.
	public TextureAnim CurrentAnim { get; private set; }
	public int CurrentAnimIndex { get; private set; } = -1;
	public int CurrentFrame { get; private set; }
	public string CurrentAnimName { get { return CurrentAnim != null ? CurrentAnim.name : null; } }
	public bool IsAnimating { get; private set; }

	private float frameTime;
	private int cyclesLeft;

	public void PlayAnim(int index)
	{
		PlayAnim(index, 0);
	}

	public void PlayAnim(int index, int frame)
	{
		if (index < 0 || index >= textureAnimations.Length)
		{
			Debug.LogError("ERROR: Animation index " + index + " is out of bounds!");
			return;
		}
		CurrentAnimIndex = index;
		CurrentAnim = textureAnimations[index];
		CurrentFrame = frame > 0 && frame < CurrentAnim.spriteFrames.Length ? frame : 0;
		frameTime = 0f;
		cyclesLeft = CurrentAnim.loopCycles;
		IsAnimating = CurrentAnim.spriteFrames.Length > 1 && CurrentAnim.framerate > 0f;
	}

	public void PlayAnim(string name)
	{
		PlayAnim(name, 0);
	}

	// An unknown name is ignored, as in the library.
	public void PlayAnim(string name, int frame)
	{
		for (int i = 0; i < textureAnimations.Length; i++)
		{
			if (textureAnimations[i].name == name)
			{
				PlayAnim(i, frame);
				return;
			}
		}
	}

	// The library's animation pump: steps the frames of the playing animation.
	protected internal override void EngineUpdate()
	{
		base.EngineUpdate();
		if (!IsAnimating)
			return;
		frameTime += Time.deltaTime;
		float step = 1f / CurrentAnim.framerate;
		while (IsAnimating && frameTime >= step)
		{
			frameTime -= step;
			if (CurrentFrame + 1 < CurrentAnim.spriteFrames.Length)
				CurrentFrame++;
			else if (cyclesLeft != 0)
			{
				if (cyclesLeft > 0)
					cyclesLeft--;
				CurrentFrame = 0;
			}
			else
				IsAnimating = false;
		}
	}
}

public class PackedSprite : AutoSpriteBase
{
}
