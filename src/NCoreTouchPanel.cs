/*
 * Each game-loop tick casts a ray from viewCamera through the mouse position (left button held) or
 * through each touch in turn, against maskedLayer only. A hit becomes a world point in
 * currentPoint, and lastPoint keeps the previous tick's value. SetFlags holds one flag: PRESSED on
 * the first hit, DRAGGED when the hit point moves, RELEASED on the first tick without a hit after
 * a press. Flags are assigned, not combined, and persist until the next change or until a consumer
 * clears them.
 */
using UnityEngine;

public class NCoreTouchPanel : NGameLoopObject
{
	public LayerMask maskedLayer;
	
	public const int FLAG_MOVED = (1 << 0);
	public const int FLAG_DRAGGED = (1 << 1);
	public const int FLAG_RELEASED = (1 << 2);
	public const int FLAG_PRESSED = (1 << 3);
	public const int FLAG_SWIPED = (1 << 4);
	public const int FLAG_TAPPED = (1 << 5);
	
	[HideInInspector]
	public long SetFlags;
	
	[HideInInspector]
	public Vector3 lastPoint;
	[HideInInspector]
	public Vector3 currentPoint;
	
	public Camera viewCamera;
	
	private RaycastHit _raycastHit = new RaycastHit();
	private bool pressed = false;
	
	public bool detectSwipe = true;
	public float swipeMinimumDistance = 10;
	public float swipeMinimumTime = 0.1f;
	
	public override void OnGameLoopUpdate()
	{
		base.OnGameLoopUpdate();
		
		// Copied first so that the drag test compares this tick's hit with the previous tick's
		// point.
		lastPoint = currentPoint;
		
		bool interactionOccurred = false;
		
		Vector3 touchPoint = Vector3.zero;
		if (Input.GetMouseButton(0)) {
			interactionOccurred = true;
			touchPoint = Input.mousePosition;
			Ray ray_ = viewCamera.ScreenPointToRay(touchPoint);
			// A held button whose ray misses the layer counts as no interaction, so an existing
			// press is released below.
			if (Physics.Raycast(ray_, out _raycastHit, 100000, maskedLayer)) {
				if (!pressed) {
					pressed = true;
					SetFlags = FLAG_PRESSED;
					currentPoint = _raycastHit.point;
				}
				else {
					if (_raycastHit.point != lastPoint) {
						// An unchanged hit point leaves the earlier flag, for example PRESSED, in
						// place.
						SetFlags = FLAG_DRAGGED;
						currentPoint = _raycastHit.point;
					}
				}
			}
			else {
				interactionOccurred = false;
			}
		}
		else {
			if (Input.touchCount > 0) {
				interactionOccurred = false;
				// Touches are tried in order and the first one whose ray hits wins; the break at
				// the end stops the search.
				for (int i = 0; i < Input.touches.Length; i++) {
					Ray ray_ = viewCamera.ScreenPointToRay(Input.GetTouch(i).position);
					if (Physics.Raycast(ray_, out _raycastHit, 100000, maskedLayer)) {
						interactionOccurred = true;
						if (!pressed) {
							pressed = true;
							SetFlags = FLAG_PRESSED;
							currentPoint = _raycastHit.point;
						}
						else {
							if (_raycastHit.point != lastPoint) {
								SetFlags = FLAG_DRAGGED;
								currentPoint = _raycastHit.point;
							}
						}
						break;
					}
				}
			}
		}
		
		if (!interactionOccurred) {
			// The pressed test reports RELEASED once per press rather than on every idle tick.
			if (pressed) {
				pressed = false;
				SetFlags = FLAG_RELEASED;
			}
		}
	}
}
