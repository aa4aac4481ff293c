/*
 * Base class for touch buttons driven by InputMT's messages. A touch down presses the widget and
 * shrinks it by the touch effect, moving off releases it, and lifting over it releases it and
 * calls Touch. Touch runs the subclass's DoTouch unless canExecute is off or DoBreakTouch vetoes
 * it, which by default means the shared widget lock is set. A static counter holds the number of
 * pressed widgets.
 */
global using ButtonWidgetStd = ButtonWidget;
using UnityEngine;

public class ButtonWidget : MonoBehaviour {
	[System.Serializable]
	public class TouchEffect {
		public bool enabled = true;
		public Vector3 selectedScale = new Vector3(0.9f, 0.9f, 1f);
	}

	[System.Serializable]
	public class WidgetSettings {
		public bool canExecute = true;
		public bool parentalGate = false;
		public TouchEffect touchEffect = new TouchEffect();
	}

	public static int countTouchInProcess = 0;

	public WidgetSettings widgetSettings = new WidgetSettings();

	public bool isWidgetTouch { get; private set; }

	private Vector3 _normalScale;

	public void RefreshWidgetScale() {
		_normalScale = transform.localScale;
	}

	public void Touch() {
		if (!widgetSettings.canExecute || DoBreakTouch()) {
			return;
		}
		DoTouch();
	}

	protected virtual void DoAwake() {}
	protected virtual void DoDestroy() {}
	protected virtual bool DoBreakTouch() {
		return AppState.Instance.lockWidgets;
	}
	protected virtual void DoTouch() {}

	/// <summary>
	/// Repeated states are ignored, so the counter and scale change once per press; e.g. a normal
	/// scale of (2,2,1) becomes (1.8,1.8,1) when pressed.
	/// </summary>
	private void Press(bool pressed) {
		if (isWidgetTouch == pressed) {
			return;
		}
		isWidgetTouch = pressed;
		countTouchInProcess += pressed ? 1 : -1;
		if (widgetSettings.touchEffect.enabled) {
			transform.localScale = pressed ? Vector3.Scale(_normalScale, widgetSettings.touchEffect.selectedScale) : _normalScale;
		}
	}

	private void OnMouseDownMT() {
		RefreshWidgetScale();
		Press(true);
	}

	private void OnMouseExitMT() {
		Press(false);
	}

	private void OnMouseUpAsButtonMT() {
		Press(false);
		Touch();
	}

	private void Awake() {
		GlobalSingletonBehaviourStd<InputMT>.Run();
		RefreshWidgetScale();
		DoAwake();
	}

	private void OnDestroy() {
		// A widget destroyed while pressed takes itself off the shared count.
		if (isWidgetTouch) {
			countTouchInProcess--;
		}
		DoDestroy();
	}
}
