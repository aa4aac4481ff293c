/*
 * Turns touches into button messages for the objects they hit. A finger's first contact raycasts
 * from the main camera and sends OnMouseDownMT to the hit object. Moving off the object sends
 * OnMouseExitMT once. Lifting sends OnMouseUpAsButtonMT if the finger is still over the object,
 * and OnMouseExitMT otherwise. Targets are kept per finger id, and mousePosition holds the last
 * touch's position.
 */
using UnityEngine;
using System.Collections.Generic;

public class InputMT : GlobalSingletonBehaviourStd<InputMT> {
	public static Vector3 mousePosition = Vector3.zero;

	private class Target {
		public GameObject obj;
		public bool exited;
	}

	private readonly Dictionary<int, Target> _targets = new Dictionary<int, Target>();

	private static GameObject ObjectAt(Vector2 position) {
		Camera cam = Camera.main;
		RaycastHit hit;
		if (cam != null && Physics.Raycast(cam.ScreenPointToRay(position), out hit, cam.farClipPlane)) {
			return hit.collider.gameObject;
		}
		return null;
	}

	private void Update() {
		for (int i = 0; i < Input.touchCount; i++) {
			Touch touch = Input.GetTouch(i);
			mousePosition = touch.position;
			Target target;
			switch (touch.phase) {
			case TouchPhase.Began:
				target = new Target { obj = ObjectAt(touch.position) };
				_targets[touch.fingerId] = target;
				if (target.obj != null) {
					target.obj.SendMessage("OnMouseDownMT", SendMessageOptions.DontRequireReceiver);
				}
				break;
			case TouchPhase.Moved:
			case TouchPhase.Stationary:
				// exited makes the exit message go only once per touch, and a finger that comes
				// back no longer counts as a press.
				if (_targets.TryGetValue(touch.fingerId, out target) && target.obj != null && !target.exited && ObjectAt(touch.position) != target.obj) {
					target.exited = true;
					target.obj.SendMessage("OnMouseExitMT", SendMessageOptions.DontRequireReceiver);
				}
				break;
			default:
				if (_targets.TryGetValue(touch.fingerId, out target)) {
					_targets.Remove(touch.fingerId);
					if (target.obj != null && !target.exited) {
						// A canceled touch, or one that ends off the object, only releases it.
						if (touch.phase == TouchPhase.Ended && ObjectAt(touch.position) == target.obj) {
							target.obj.SendMessage("OnMouseUpAsButtonMT", SendMessageOptions.DontRequireReceiver);
						} else {
							target.obj.SendMessage("OnMouseExitMT", SendMessageOptions.DontRequireReceiver);
						}
					}
				}
				break;
			}
		}
	}
}
