/*
 * Button that destroys its assigned view and clears that view's mode bit, doing nothing once the
 * view is gone.
 */
using UnityEngine;

public class CloseUIView : ButtonWidget {
	public GameObject uiView;
	public MageAppUIViewMode viewMode = MageAppUIViewMode.DummyView;

	protected override bool DoBreakTouch() {
		return base.DoBreakTouch() || uiView == null;
	}

	protected override void DoTouch() {
		AppState.Instance.UIViewMode &= ~viewMode;
		Destroy(uiView);
	}
}
