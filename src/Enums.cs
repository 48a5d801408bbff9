/// <summary>
/// Result codes of AssetBundlesHelper: 2 host not resolved, 3 other network error (e.g. 404),
/// 4 time out, 6 missing or empty asset.
/// </summary>
public enum AssetBundleStatus
{
    Checking = 0,
    Succeeded = 1,
    NotInternet = 2,
    NotFound = 3,
    TimeOut = 4,
    AssetNull = 6
}

public enum ConnectionStage
{
    IsChecking,
    IsConnected,
    IsDisconnected,
    TimeOut
}

public enum FirebaseStatus
{
    Conecting,
    Initializing,
    Initialized,
    IsCompleted,
    IsFaulted,
    TimeOut
}
