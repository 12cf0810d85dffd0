/*
 * Shows the goal panel for the current mode: the Target Tenzi panel with the target face's
 * material, or the Addzi panel, whose text AddziRules fills in.
 */
using UnityEngine;

public class DiceTarget : MonoBehaviour
{
	public Material[] materials;
	public Renderer targetRenderer;
	public int targetNumber;
	
	public TextMesh addziCurrentText;
	public TextMesh addziTargetText;
	
	public GameObject targetTenziInfo;
	public GameObject addziInfo;
	
	public void SetTarget(int a_target)
	{
		targetNumber = a_target;
		// a_target is a material index, from 0 to 5 as TargetTenziRules passes it.
		targetRenderer.sharedMaterial = materials[a_target];
	}
	
	public void DisableInfo()
	{
		targetTenziInfo.SetActiveRecursively(false);
		addziInfo.SetActiveRecursively(false);
	}
	
	public void EnableInfo()
	{
		targetTenziInfo.SetActiveRecursively(false);
		// Both panels are hidden first so that only the current mode's panel shows; other modes
		// show neither.
		addziInfo.SetActiveRecursively(false);
		
		switch(GameSettings.instance.gameplayMode)
		{
			case GameSettings.GameplayMode.GM_TARGETTENZI:
				targetTenziInfo.SetActiveRecursively(true);
				break;
			case GameSettings.GameplayMode.GM_ADDZI:
				addziInfo.SetActiveRecursively(true);
				break;
		}
	}
}
