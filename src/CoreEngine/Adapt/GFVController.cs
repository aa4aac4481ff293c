public class GFVController : GlobalSingletonBehaviourStd<GFVController> {
    public void RealaseUIView() {
    }
}
