/*
 * Gives one lazily created instance per service type. RegisterClass chooses the implementation and
 * drops any earlier instance, so the next Instance read builds a new one.
 */
using System;

public static class MgSvcFactory<TService> where TService : class {
    private static Func<TService> _create;
    private static TService _instance;

    public static void RegisterClass<TImpl>() where TImpl : TService, new() {
        _create = () => new TImpl();
        _instance = null;
    }

    public static TService Instance {
        get {
            // Instance stays null until a class is registered.
            if(_instance == null && _create != null) {
                _instance = _create();
            }
            return _instance;
        }
    }
}
