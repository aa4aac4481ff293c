namespace MageAppInfo { }
