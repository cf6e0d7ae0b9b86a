/*
 * Validates a whole section edit for a WPF binding group, and fails at once if the group's first
 * item is not the section view model. Six checks then cover the selected tube, whether any of the
 * node's sections starts at zero, gaps and overlaps between sections, and the interval's length
 * and order. Each failure adds its resource message on its own line, and the rule passes only when
 * no message was added.
 */
namespace RalsaLio.Validation;

public class PhysicalSectionViewModelValidator : ValidationRule
{
    public override ValidationResult Validate(object value, CultureInfo cultureInfo)
    {
        PhysicalSectionViewModel input = ((BindingGroup)value).Items[0] as PhysicalSectionViewModel;

        if (input is not PhysicalSectionViewModel)
        {
            return new(false, "PhysicalSectionViewModel is not the source object");
        }

        StringBuilder errorMessages = new();

        if (!input.Tubes.Contains(input.Tube))
        {
            _ = errorMessages.AppendFormat(Resources.ATubeMustBeSelected + Environment.NewLine);
        }

        if (!input.Node.AnySectionStartsAtZero())
        {
            _ = errorMessages.AppendFormat(Resources.OneSectionMustStartAtZero + Environment.NewLine);
        }

        if (input.Node.AnyIntervalGaps())
        {
            _ = errorMessages.AppendFormat(Resources.AGapExistsBetweenSections + Environment.NewLine);
        }

        if (input.Length.CompareTo(Length.Zero) == 0)
        {
            _ = errorMessages.AppendFormat(Resources.IntervalLengthMustBeGreaterThanZero + Environment.NewLine);
        }

        if (input.Start >= input.End)
        {
            _ = errorMessages.AppendFormat(Resources.IntervalEndMustBeGreaterThanTheStart + Environment.NewLine);
        }

        if (input.Node.SpaceOccupied())
        {
            _ = errorMessages.AppendFormat(Resources.MultipleSectionsMayNotOccupyTheSameArea);
        }

        // Only the overlap message has no trailing newline, so trimming removes the newline left
        // when an earlier check is the last one to fail.
        string error = errorMessages.ToString().TrimEnd(Environment.NewLine.ToCharArray());

        return string.IsNullOrEmpty(error) ? ValidationResult.ValidResult : new(false, error);
    }
}
