
/// <summary>
/// Durations in seconds, so a minute is 60, an hour 3600 and a day 86400, plus two "infinite"
/// sentinels.
/// </summary>
public static class TimePeriod
{
    public const int Minute = 60;
    public const int Hour = Minute * 60;
    public const int Day = Hour * 24;
    public const float Infinite = 100000000.0f;
    public static Fixed32 InfiniteFixed32 = Fixed32.MaxValue;
}
