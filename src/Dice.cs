/*
 * Drives one physical die: Roll applies random torque, DiceUpdate decays that torque and puts a
 * nearly still body to sleep, and GetCurrentNumber reads the top face from the body's axes. On
 * locking, the die shrinks with iTween, snaps to its tank slot with the read number facing up,
 * then grows back, and animationActive ignores clicks until that ends. Roll sounds share static
 * timing, so dice that start together are spaced apart.
 */
using System.Collections.Generic;
using System.Collections;
using UnityEngine;

public class Dice : MonoBehaviour
{
	/**
	 * HOLDING:
	 * 
	 * -1 - HORIZONTAL ROLLING DICE
	 * 0-9, 0 BEING THE FIRST PLACE IN THE TANK
	 */
	public int holding = -1;
	private Rigidbody _rigidbody;
	[HideInInspector]
	public float clickTimeBuffer = 0f;
	[HideInInspector]
	public DiceSet parentSet;
	private bool ready;
	private int _number = 1;
	public static int rolling = 0;
	private NAudioController nac;
	
	/// <summary>
	/// Stops the roll sound that is playing, if any, and marks the die as having none, which also
	/// cancels a start still waiting in _DelayStartSound.
	/// </summary>
	public void StopRollSound()
	{
		if (activeSound > -1)
		{
			NAudioController.instance.StopAudio (activeSound, NAudioController.SoundStreamType.Fx);
		}
		
		activeSound = -1;
	}
	
	[HideInInspector]
	public int activeSound = -1;
	
	public void DiceUpdate ()
	{
		if (rollVector != Vector3.zero)
		{
			if (nac == null)
				nac = NAudioController.instance;
			
			// Each axis loses attrition times the frame time and stops at zero, so with attrition
			// 10 at 0.02 s a frame a component of 50 lasts 250 frames. A component that starts
			// negative is set to zero on the first update.
			rollVector.x -= attrition * Time.deltaTime;
			rollVector.y -= attrition * Time.deltaTime;
			rollVector.z -= attrition * Time.deltaTime;
			
			if (rollVector.x < 0) rollVector.x = 0;
			if (rollVector.y < 0) rollVector.y = 0;
			if (rollVector.z < 0) rollVector.z = 0;
			
			if (rollVector != Vector3.zero)
				_rigidbody.AddRelativeTorque(rollVector, ForceMode.Acceleration);
		}
	
		// A body that has nearly stopped spinning but still drifts is halted and put to sleep,
		// which also ends its roll sound.
		if (_rigidbody.angularVelocity.magnitude < .025f && _rigidbody.velocity != Vector3.zero)
		{
			_rigidbody.velocity = Vector3.zero;
			_rigidbody.angularVelocity = Vector3.zero;
			_rigidbody.Sleep();
			
			StopRollSound();
		}
		
		if (_rigidbody.angularVelocity != Vector3.zero)
		{
			// Restarts the roll sound when none is playing or the last one has finished, and
			// leaves a queued start (90) alone.
			if (activeSound == -1 || (activeSound != 90 && activeSound >= 0 && nac.IsPlaying(activeSound,NAudioController.SoundStreamType.Fx) == false))
				StartRollSound();
		}
	}
	
	public float attrition = 10;

	[HideInInspector]
	public bool animationActive = false;
	
	public class NumberInfo : Object
	{
		public NumberInfo(int a_number,float a_angle) { number = a_number; angle = a_angle; }
				

		public int number;
		public float angle;
	}
	
	/// <summary>
	/// numberInfo and sorter hold the same six objects, so angles written through numberInfo are
	/// the ones sorter sorts.
	/// </summary>
	private NumberInfo[] numberInfo = new NumberInfo[6];
	private List<NumberInfo> sorter = new List<NumberInfo>();

	private Transform _transform;
	private Renderer _renderer;
	
	public void Start()
	{
		// The guard lets DiceSet.Reset run this before the engine does without adding to sorter
		// twice or recapturing a moved transform.
		if (ready)
			return;
		
		_transform = transform;
		_renderer = renderer;
		_rigidbody = gameObject.rigidbody;

		sorter.Add(numberInfo[0] = new NumberInfo(1,0f));
		sorter.Add(numberInfo[1] = new NumberInfo(2,0f));
		sorter.Add(numberInfo[2] = new NumberInfo(3,0f));
		sorter.Add(numberInfo[3] = new NumberInfo(4,0f));
		sorter.Add(numberInfo[4] = new NumberInfo(5,0f));
		sorter.Add(numberInfo[5] = new NumberInfo(6,0f));
		
		originalPosition = _transform.localPosition;
		originalRotation = _transform.localEulerAngles;
		originalScale = _transform.localScale;
		
		nac = NAudioController.instance;
		
		ready = true;
	}
	
	public bool isReady()
	{
		return ready;
	}
	
	private float rollValue = 0;
	
	
	public static int lastSoundTypeId = 5;
	
	/// <summary>
	/// This delay is shared by all dice: each queued start adds 0.2 s and each finished one removes
	/// 0.2 s, so the second of two dice starting within 0.1 s waits 0.4 s.
	/// </summary>
	private static float timeQueue = .2f;
	private static float lastTimeSinceStartSound;
	
	private IEnumerator _DelayStartSound (float a_delay)
	{	
		activeSound = 90;
		yield return new WaitForSeconds(a_delay);
		
		if (activeSound == 90)
			activeSound = NAudioController.instance.PlayAudio(NGameController.instance.currentScene.extraSounds[lastSoundTypeId],NAudioController.SoundStreamType.Fx,false);
			
		timeQueue -= .2f;
	}
	
	private void StartRollSound()
	{
		if (gameObject.active == false)
			return;
		
		// Plays at once when no die has started a roll sound in the last 0.1 s of real time, and
		// queues a delayed start otherwise.
		if (Time.realtimeSinceStartup - lastTimeSinceStartSound > .1f)
			activeSound = NAudioController.instance.PlayAudio(NGameController.instance.currentScene.extraSounds[lastSoundTypeId],NAudioController.SoundStreamType.Fx,false);
		else
			StartCoroutine(_DelayStartSound(timeQueue += .2f));
		
		lastTimeSinceStartSound = Time.realtimeSinceStartup;
	}
	
	public int GetCurrentNumber()
	{
		// Each local axis is measured against world up, and the smallest angle marks the top face,
		// so up reads 1, forward 2, down 3, back 4, left 5 and right 6.
		numberInfo[0].angle = Vector3.Angle(_transform.up , Vector3.up);
		numberInfo[1].angle = Vector3.Angle(_transform.forward , Vector3.up);
		numberInfo[2].angle = Vector3.Angle(_transform.up * -1 , Vector3.up);
		numberInfo[3].angle = Vector3.Angle(_transform.forward * -1 , Vector3.up);

		numberInfo[4].angle = Vector3.Angle(_transform.right * -1 , Vector3.up);
		numberInfo[5].angle = Vector3.Angle(_transform.right , Vector3.up);
		
		sorter.Sort(delegate(NumberInfo a, NumberInfo b)
                {
                    return a.angle.CompareTo(b.angle);
                });
		
		_number = sorter[0].number;
		
		return _number;
	}
	
	public int GetNumber()
	{
		return _number;
	}
	
	private Vector3 originalPosition;
	private Vector3 originalRotation;
	private Vector3 originalScale;
	
	public void Reset()
	{
		clickTimeBuffer = 0;
		
		transform.localPosition = originalPosition;
		transform.localEulerAngles = originalRotation;
		
		_rigidbody.isKinematic = false;
		_rigidbody.detectCollisions = true;
	}
	
	public void SetSkin(Material a_material)
	{
		_renderer.sharedMaterial = a_material;	
	}
	
	public void OnClick ()
	{
		if (animationActive)
			return;
		
		parentSet.OnDiceClick(this);
	}
	
	private Vector3 rollVector = new Vector3();
	
	public void Roll (float a_px, float a_py, float a_pz,ForceMode a_forceMode)
	{
		float x,y,z;
		
		x = Random.Range(-100f,100f);
		y = Random.Range(-100f,100f);
		z = Random.Range(-100f,100f);
	
		// Each axis gets the given torque plus a random offset from -50 to 50. The push along the
		// given direction has strength 20, and a zero direction normalises to no push.
		rollVector.x = a_px + x / 2;
		rollVector.y = a_py + y / 2;
		rollVector.z = a_pz + z / 2;
		
		_rigidbody.AddRelativeTorque(rollVector,a_forceMode);
		
		_rigidbody.AddForce(Vector3.Normalize(new Vector3(a_px,a_py,a_pz)) * 20,ForceMode.Acceleration);
	}
	
	private Hashtable tweenArgs = new Hashtable();
	
	public void OnAddComplete ()
	{
		// Snaps the shrunken die into its tank slot and turns it so the face just read is up,
		// using numberRotations indexed by number minus one.
		transform.localPosition = parentSet.holdingTankPositions[holding].localPosition;
		transform.localEulerAngles = parentSet.numberRotations[GetCurrentNumber() - 1];
		
		
		tweenArgs["scale"] = originalScale;
		tweenArgs["time"] = .3f;
		tweenArgs["oncomplete"] = "OnReady";
		tweenArgs["oncompletetarget"] = gameObject;
		
		tweenArgs["time"] = .3f;
		tweenArgs["easetype"] = iTween.EaseType.spring;
	
		iTween.ScaleTo(gameObject,tweenArgs);
	}

	public void OnReady ()
	{	
		animationActive = false;
	}
	
	public void OnRemoveComplete ()
	{
		iTween.Stop (gameObject);

		animationActive = false;
		
		Debug.Log("ONREMOVECOMPLETE");
		transform.localPosition = originalPosition;
		transform.localScale = originalScale;
		
		_rigidbody.isKinematic = false;
		_rigidbody.detectCollisions = true;
		
		Roll(parentSet.baseTorque,parentSet.baseTorque,parentSet.baseTorque,ForceMode.Acceleration);
	}
	
	public void AddToTank ()
	{
		// Clicks are ignored from here until OnReady runs at the end of the grow tween.
		animationActive = true;
		StopRollSound();
		
		tweenArgs.Clear();
		
		tweenArgs["scale"] = new Vector3(.001f,.001f,.001f);

		tweenArgs["time"] = .3f;
		tweenArgs["oncomplete"] = "OnAddComplete";
		tweenArgs["oncompletetarget"] = gameObject;
		
		tweenArgs["time"] = .3f;
		tweenArgs["easetype"] = iTween.EaseType.easeInElastic;
		
		iTween.ScaleTo(gameObject,tweenArgs);
	}
	
	public void RemoveFromTank ()
	{
		transform.localPosition = originalPosition;
		transform.localScale = originalScale;
		
		_rigidbody.isKinematic = false;
		_rigidbody.detectCollisions = true;
		
		Roll(parentSet.baseTorque,parentSet.baseTorque,parentSet.baseTorque,ForceMode.Acceleration);
	}
}
