/*
 * Wraps one notification string in a message, exposed through Notification.
 */
namespace RalsaLio.Messages;

public class NotificationMessage(string notification)
{
    public string Notification { get; private set; } = notification;
}
