/// <summary>
/// Keys and paths the game is built with. The analytics keys are placeholders, set per build.
/// </summary>
public class Constant
{
    public const string ReYunKey = "REYUN_KEY_PLACEHOLDER";
    public const string TalkingDataKey = "TALKINGDATA_KEY_PLACEHOLDER";
    // Channel the build is published on.
    public const string F = "default";
    // Folder under Resources that holds the tips prefab.
    public const string TIPS_PATH = "Prefabs/";
}
