/*
 * An empty message type: it carries no data, so only its type is meaningful.
 */
namespace RalsaLio.Messages;

public class RefreshMaterialMessage
{
}
