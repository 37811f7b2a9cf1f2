using System;
using System.Windows;

using Intel.EVLEVIA.Common.UI.Controls;

namespace DayTimePickerExample
{
    public static class Program
    {
        /// <summary>
        /// Opens the picker on Monday at 21:30 and, after Done, shows what it reads back.
        /// </summary>
        [STAThread]
        public static void Main()
        {
            var picker = new DayTimePickerView("Backup", "Monday", new TimeSpan(21, 30, 0))
            {
                MinuteIncrement = 15,
                AutoUpdate = true
            };

            if (picker.ShowDialog() == true)
            {
                MessageBox.Show(picker.Schedule + Environment.NewLine + picker.DateTime, "Picked");
            }
        }
    }
}
