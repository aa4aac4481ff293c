using UnityEngine;

public class OpenUIView : ButtonWidget {
	public GameObject uiView;
	public MageAppUIViewMode viewMode = MageAppUIViewMode.DummyView;

	protected override bool DoBreakTouch() {
		return base.DoBreakTouch() || AppState.Instance.IsShowUIView || uiView == null;
	}

	protected override void DoTouch() {
		uiView.SetActive(true);
		AppState.Instance.UIViewMode |= viewMode;
	}
}
