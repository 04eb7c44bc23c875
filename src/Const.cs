/// <summary>
/// Constants shared by the scripts. JAVA_CLASS is the Android class that holds the app's native
/// calls (jni_GetReadmeTag, jniOpenPrivaPolicy); it is called only on Android.
/// </summary>
public class Const {
    private static Const _instance;
    public readonly string JAVA_CLASS = "com.unity3d.player.UnityPlayerActivity";

    public static Const Instance
    {
        get
        {
            if (_instance == null)
                _instance = new Const();
            return _instance;
        }
    }
}
