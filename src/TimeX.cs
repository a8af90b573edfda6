using System;

public static class TimeX
{
    /// <summary>
    /// Seconds since 1970-01-01 UTC.
    /// </summary>
    public static long GetUnixTimestamp()
    {
        return DateTimeOffset.UtcNow.ToUnixTimeSeconds();
    }
}
