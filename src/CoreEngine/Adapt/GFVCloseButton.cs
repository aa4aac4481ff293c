/// <summary>
/// Button that closes the full-version view shown by GFVController.
/// </summary>
public class GFVCloseButton : ButtonWidget {
    protected override void DoTouch() {
        GlobalSingletonBehaviourStd<GFVController>.Instance.RealaseUIView();
    }
}
