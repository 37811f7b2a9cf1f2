namespace Intel.EVLEVIA.Common.UI.ViewModels
{
    /// <summary>
    /// The DataContext of <see cref="Controls.DayTimePickerView"/>. The view binds to none of its members.
    /// </summary>
    public class DayTimePickerViewModel
    {
    }
}
