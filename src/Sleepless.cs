/*
 * On start, stops the device screen from dimming while running.
 */
using UnityEngine;

public class Sleepless : MonoBehaviour {
	void Start () {
		iPhoneSettings.screenCanDarken = false;
	}
}
