namespace RalsaLio.Messages;

/// <summary>
/// Describes a RefreshAllMessages.
/// </summary>
public class RefreshAllMessage
{
}
