/// <summary>
/// 자동 플레이 : 켜 두면 Mode, Ready 씬의 버튼을 btnDelay 뒤에 스스로 누른다.
/// </summary>
public class AutoClick
{
    public static AutoClick autoClick = new AutoClick();

    public bool     skipModeScene = false;
    public bool     skipReadyScene = false;
    public float    btnDelay = 1.0f;
}
