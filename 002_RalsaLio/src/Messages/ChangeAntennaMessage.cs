/*
 * Wraps one Antenna value in a message object, exposed through Antenna.
 */
using FenneMex.Models;

namespace RalsaLio.Messages;

public class ChangeAntennaMessage(Antenna antenna)
{
    public Antenna Antenna { get; private set; } = antenna;
}
