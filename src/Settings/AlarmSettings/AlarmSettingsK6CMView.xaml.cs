/*
 * Filters typing in two text boxes. The shared TextChanged handler trims the last character when
 * the shaft diameter goes over 1000, or when the rotation or drive value reaches a limit chosen by
 * the selected item of a sibling combo box. It clears either box on zero, negative or non-integer
 * text. On focus loss the diameter is checked again with a tighter limit.
 */
using System.Linq;
using System.Windows;
using System.Windows.Controls;

namespace DDTool.UI.Settings.AlarmSettings
{
    /// <summary>
    /// AlarmSettingsK6CMView.xaml の相互作用ロジック
    /// </summary>
    public partial class AlarmSettingsK6CMView : UserControl
    {
        public AlarmSettingsK6CMView()
        {
            InitializeComponent();
        }

        private void TextBox_TextChanged(object sender, TextChangedEventArgs e)
        {
            TextBox text = ((TextBox)sender);
            int inputValue = 0;

            if (text.Name == "txtMotorShaftDiameter")
            {
                if (int.TryParse(text.Text, out inputValue) == true)
                {
                    if (inputValue > 1000 || inputValue < 0)
                    {
                        // A one-character entry is never trimmed. Example: "-5" is trimmed to "-",
                        // and the check below then clears the box because -5 is not positive.
                        if (text.Text.Length > 1)
                        {
                            text.Text = text.Text.Substring(0, text.Text.Length - 1);
                            text.SelectionStart = text.Text.Length;
                        }
                    }
                    // This uses the value parsed before any trim, so a zero or negative entry
                    // always ends empty.
                    if (inputValue <= 0)
                    {
                        text.Text = "";
                    }
                }
                else
                {
                    text.Text = "";
                }
                // Marks the routed event handled so it does not bubble further.
                e.Handled = true;
            }
            else if (text.Name == "txtRotationAndDrive")
            {
                // The box must sit directly in a Grid that holds a ComboBox with this name; the
                // cast or First throws otherwise.
                ComboBox cmb = ((Grid)text.Parent).Children
                    .OfType<ComboBox>().First(i => i.Name == "cbRotataionOrDrive");

                if (int.TryParse(text.Text, out inputValue) == true)
                {
                    // The selected item's text is compared with resource strings. With frequency
                    // selected, "999" becomes "99". With rotation selected, "60000" becomes
                    // "6000". Any other selection only applies the non-positive check.
                    if ((cmb?.SelectedItem?.ToString() ?? "") == DDTool.Application.Properties.Resources.VBThComboFrequency)
                    {
                        if (inputValue >= 999)
                        {
                            if (text.Text.Length > 1)
                            {
                                text.Text = text.Text.Substring(0, text.Text.Length - 1);
                                text.SelectionStart = text.Text.Length;
                            }
                        }
                    }
                    else if ((cmb?.SelectedItem?.ToString() ?? "") == DDTool.Application.Properties.Resources.VBThComboRoTation)
                    {
                        if (inputValue >= 60000)
                        {
                            if (text.Text.Length > 1)
                            {
                                text.Text = text.Text.Substring(0, text.Text.Length - 1);
                                text.SelectionStart = text.Text.Length;
                            }
                        }
                    }
                    if (inputValue <= 0)
                    {
                        text.Text = "";
                    }
                }
                else
                {
                    text.Text = "";
                }
                e.Handled = true;
            }

        }

        private void txtMotorShaftDiameter_LostFocus(object sender, RoutedEventArgs e)
        {
            TextBox text = ((TextBox)sender);
            int inputValue = 0;

            // The name check makes this handler do nothing for any other box.
            if (text.Name == "txtMotorShaftDiameter")
            {
                if (int.TryParse(text.Text, out inputValue) == true)
                {
                    // The limit is stricter than while typing: "1000" passes the TextChanged check
                    // but is cleared here, so only 1 to 999 remain.
                    if (inputValue <= 0 || inputValue >= 1000)
                    {
                        text.Text = "";
                    }
                }
                else
                {
                    text.Text = "";
                }
            }

            return;
        }
    }
}
