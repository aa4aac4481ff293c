public class FVTSwitchAppController : GlobalSingletonBehaviourStd<FVTSwitchAppController> {
}
