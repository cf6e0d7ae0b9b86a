namespace FenneMex.Models
{
    /// <summary>
    /// Runs the action only when the value is true.
    /// </summary>
    internal static class BooleanExtensions
    {
        internal static void Switch(this bool value, Action performAction)
        {
            if (value)
            {
                performAction();
            }
        }

    }
}
