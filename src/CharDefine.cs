/// <summary>
/// The values 0 to 3 line up with the equipped slot numbers set in Scenes.Equip.
/// </summary>
public class CharDefine
{
    // 장비 슬롯 (등급 순)
    public enum MOUNT_SLOT { C, B, A, S }
}
