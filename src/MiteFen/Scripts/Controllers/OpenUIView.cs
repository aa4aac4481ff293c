using UnityEngine;

public class OpenUIView : ButtonWidget {
	public GameObject uiView;
	public MageAppUIViewMode viewMode = MageAppUIViewMode.DummyView;

	protected override bool DoBreakTouch() {
		return base.DoBreakTouch() || AppState.Instance.IsShowUIView || uiView == null;
	}

	// the view is made from its template in the UI container, under the name UIViewRecognizer looks for
	protected override void DoTouch() {
		GameObject view = Instantiate(uiView, AppState.Instance.UIContainer.transform);
		view.name = uiView.name;
		view.SetActive(true);
		AppState.Instance.UIViewMode |= viewMode;
	}
}
