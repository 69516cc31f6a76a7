using System;

/// <summary>
/// Do not rely on these values!
/// </summary>
internal static class GlobalConstants
{
    /// <summary>
    /// Holds DateTime.MaxValue, so any comparison against this date never passes.
    /// </summary>
    public static readonly DateTime DropDeadDate = DateTime.MaxValue;
}
