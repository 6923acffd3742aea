/// <summary>
/// This is a const, so its value is compiled into each place that reads it.
/// </summary>
public static class BuildSequenceNum
{
    // 빌드 번호
    public const int sequence = 1;
}
