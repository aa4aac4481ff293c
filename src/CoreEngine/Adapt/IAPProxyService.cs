public class IAPProxyService : GlobalSingletonBehaviourStd<IAPProxyService> {
}
