/*
 * An empty message type with no data; only its type carries meaning.
 */
namespace RalsaLio.Messages;

public class RefreshTubingMessage
{
}
