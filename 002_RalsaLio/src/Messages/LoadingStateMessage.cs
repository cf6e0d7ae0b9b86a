namespace RalsaLio.Messages;

/// <summary>
/// Message that can be sent to show/hide a loading overlay.
/// </summary>
public class LoadingStateMessage
{
    /// <summary>
    /// message null becomes an empty string.
    /// </summary>
    public LoadingStateMessage(bool isLoading, string message = "", double progress = -1)
    {
        IsLoading = isLoading;
        Message = message ?? string.Empty;
        // Progress < 0 => indeterminate spinner; 0..100 => determinate percentage
        Progress = progress;
    }

    public bool IsLoading { get; }
    public string Message { get; }
    public double Progress { get; }
    /// <summary>
    /// Any negative value, −1 by default, means no percentage is known.
    /// </summary>
    public bool IsIndeterminate => Progress < 0;
}
