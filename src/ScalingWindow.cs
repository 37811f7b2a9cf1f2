using System.Windows;

namespace Intel.EVLEVIA.Common.UI.Controls
{
    /// <summary>
    /// The base window of the library's dialogs. The views use only what <see cref="Window"/> gives.
    /// </summary>
    public class ScalingWindow : Window
    {
    }
}
