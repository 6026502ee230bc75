/*
 * Edits an IPv4 address as four text boxes kept in step with a four-byte AddressBytes array.
 * Values set from outside fill the boxes through OnAddressBytesChanged and SetBytesText. Typing
 * runs ByteTextChanged, which strips spaces, range-checks the octet by ModelType and ControlType,
 * and then either writes a new array back or restores the box's last accepted text. The four
 * previous* fields hold that last accepted text, and isUserInputting stops the user's own write
 * from being echoed back into the boxes.
 */
using System.Text.RegularExpressions;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace DDTool.UI.Common.Controls;

/// <summary>
/// Interaction logic for IpAddressTextBox.xaml
/// </summary>
public partial class IpAddressTextBox : UserControl
{
    /// <summary>
    /// When true, SetBytesText leaves all four boxes empty instead of showing the bound bytes, so a
    /// rejected entry reverts to an empty box.
    /// </summary>
    public static readonly DependencyProperty IsSetDefaultProperty =
        DependencyProperty.Register(nameof(IsSetDefault), typeof(bool), typeof(IpAddressTextBox));

    public bool IsSetDefault
    {
        get => (bool)GetValue(IsSetDefaultProperty);
        set => SetValue(IsSetDefaultProperty, value);
    }

    public static readonly DependencyProperty ControlTypeProperty =
            DependencyProperty.Register("ControlType", typeof(string), typeof(IpAddressTextBox));

    public string ControlType
    {
        get => (string)GetValue(ControlTypeProperty);
        set => SetValue(ControlTypeProperty, value);
    }

    public static readonly DependencyProperty ModelTypeProperty =
            DependencyProperty.Register("ModelType", typeof(string), typeof(IpAddressTextBox));

    public string ModelType
    {
        get => (string)GetValue(ModelTypeProperty);
        set => SetValue(ModelTypeProperty, value);
    }

    /// <summary>
    /// Each edit assigns a new array rather than changing an element in place, so the property sees
    /// a new value and raises OnAddressBytesChanged.
    /// </summary>
    public static readonly DependencyProperty AddressBytesProperty =
        DependencyProperty.Register("AddressBytes", typeof(byte[]), typeof(IpAddressTextBox), new PropertyMetadata(null, OnAddressBytesChanged));

    public byte[] AddressBytes
    {
        get => (byte[])GetValue(AddressBytesProperty);
        set => SetValue(AddressBytesProperty, value);
    }

    /// <summary>
    /// Refreshes the boxes only for outside changes, so the user's typed text is not overwritten
    /// during an edit. Non-array values such as null are ignored and leave the boxes as they are.
    /// </summary>
    private static void OnAddressBytesChanged(DependencyObject obj, DependencyPropertyChangedEventArgs e)
    {
        if (obj is IpAddressTextBox ipAddress && e.NewValue is byte[] bytes && !ipAddress.isUserInputting)
        {
            ipAddress.SetBytesText(bytes);
        }
    }

    private bool isUserInputting = false;
    /// <summary>
    /// Last accepted text of each box, which ResetByteText restores when an entry is rejected or
    /// left empty.
    /// </summary>
    private string previousFirstByte = string.Empty;
    private string previousSecondByte = string.Empty;
    private string previousThirdByte = string.Empty;
    private string previousFourthByte = string.Empty;
    public IpAddressTextBox()
    {
        InitializeComponent();
    }
    /// <summary>
    /// An array that is not exactly four bytes long leaves the boxes and the remembered texts
    /// untouched. Otherwise each byte is shown in decimal, so 192 becomes "192", and the remembered
    /// texts are reset to match the display.
    /// </summary>
    private void SetBytesText(byte[] bytes)
    {
        if (bytes.Length != 4)
        {
            return;
        }

        firstByte.Text = string.Empty;
        secondByte.Text = string.Empty;
        thirdByte.Text = string.Empty;
        forthByte.Text = string.Empty;

        if (!IsSetDefault)
        {
            firstByte.Text = bytes[0].ToString();
            secondByte.Text = bytes[1].ToString();
            thirdByte.Text = bytes[2].ToString();
            forthByte.Text = bytes[3].ToString();
            previousFirstByte = firstByte.Text;
            previousSecondByte = secondByte.Text;
            previousThirdByte = thirdByte.Text;
            previousFourthByte = forthByte.Text;
        }
        else
        {
            // The boxes were just cleared, so the remembered texts become empty too.
            previousFirstByte = firstByte.Text;
            previousSecondByte = secondByte.Text;
            previousThirdByte = thirdByte.Text;
            previousFourthByte = forthByte.Text;
        }
    }

    public static readonly DependencyProperty AlertTextProperty =
        DependencyProperty.Register(nameof(AlertText), typeof(string), typeof(IpAddressTextBox), new PropertyMetadata(string.Empty));

    public string AlertText
    {
        get => (string)GetValue(AlertTextProperty);
        set => SetValue(AlertTextProperty, value);
    }

    public static readonly DependencyProperty ShowAlertTextProperty =
        DependencyProperty.Register(nameof(ShowAlertText), typeof(bool), typeof(IpAddressTextBox), new PropertyMetadata(false));
    public bool ShowAlertText
    {
        get => (bool)GetValue(ShowAlertTextProperty);
        set => SetValue(ShowAlertTextProperty, value);
    }

    /// <summary>
    /// Blank input is rejected outright, and other composed text is let through when it contains a
    /// digit. Whole-value range checks happen later in UpdateText.
    /// </summary>
    private void TextBoxPreviewTextInput(object sender, TextCompositionEventArgs e)
    {
        if (string.IsNullOrWhiteSpace(e.Text) || string.IsNullOrEmpty(e.Text))
        {
            e.Handled = true;
        }
        else
        {
            e.Handled = !new Regex("[0-9]").IsMatch(e.Text);
        }
    }

    /// <summary>
    /// Pasting is blocked, so text reaches the boxes only through typed input.
    /// </summary>
    private void TextBoxPreviewExecuted(object sender, ExecutedRoutedEventArgs e)
    {
        if (e.Command == ApplicationCommands.Paste)
        {
            e.Handled = true;
        }
    }

    private void ByteTextChanged(object sender, TextChangedEventArgs e)
    {
        // Marks this as user editing so that the AddressBytes write in UpdateText does not push
        // text back into the boxes. A nested call (UpdateText assigns Text) restores the flag it found.
        var wasUserInputting = isUserInputting;
        isUserInputting = true;

        var source = e.Source as TextBox;
        UpdateText(source);

        isUserInputting = wasUserInputting;
    }

    /// <summary>
    /// An emptied box gets its last accepted value back when focus leaves, because UpdateText
    /// ignores empty text while typing.
    /// </summary>
    private void TextBoxLostFocus(object sender, RoutedEventArgs e)
    {
        var source = e.Source as TextBox;
        var text = source?.Text;

        if (source != null && text == string.Empty)
        {
            ResetByteText(source);
        }
    }

    /// <summary>
    /// Runs on each text change of a box. Empty text returns early, which lets the user clear a box
    /// while typing.
    /// </summary>
    private void UpdateText(TextBox? source)
    {
        var text = source?.Text;
        if (source == null || string.IsNullOrEmpty(text))
            return;

        // If removing spaces changes the text, this assignment raises TextChanged again and
        // re-enters through ByteTextChanged before the rest of this call runs.
        source.Text = source.Text.Replace(" ", "");

        // Unparsable or out-of-range text, such as "256" in any box, is replaced by that box's
        // last accepted value.
        if (!IsValidByteText(source))
        {
            ResetByteText(source);
            return;
        }

        // With no bound array, or one of another length, a valid value is not written anywhere and
        // the remembered text stays as it was.
        if (AddressBytes?.Length != 4)
            return;

        // The sender is matched by its XAML name, and only its element is replaced. For example,
        // typing 10 in the second box with {192,168,1,5} yields a new {192,10,1,5}.
        if (source.Name == nameof(firstByte))
        {
            AddressBytes = [byte.Parse(firstByte.Text), AddressBytes[1], AddressBytes[2], AddressBytes[3]];
            previousFirstByte = text;
        }
        else if (source.Name == nameof(secondByte))
        {
            AddressBytes = [AddressBytes[0], byte.Parse(secondByte.Text), AddressBytes[2], AddressBytes[3]];
            previousSecondByte = text;
        }
        else if (source.Name == nameof(thirdByte))
        {
            AddressBytes = [AddressBytes[0], AddressBytes[1], byte.Parse(thirdByte.Text), AddressBytes[3]];
            previousThirdByte = text;
        }
        else if (source.Name == nameof(forthByte))
        {
            AddressBytes = [AddressBytes[0], AddressBytes[1], AddressBytes[2], byte.Parse(forthByte.Text)];
            previousFourthByte = text;
        }
    }

    /// <summary>
    /// Octets other than the first always allow 0–255. The first octet allows 1–223 for the first
    /// model type and 0–223 for the next two, as well as for unlisted models. For the four-model
    /// group, the control type decides: the address value gives 1–223, the gateway value gives
    /// 0–223, and any other value lets the first octet span 0–255.
    /// </summary>
    private bool IsValidByteText(TextBox source)
    {
        if (!int.TryParse(source.Text, out int parsedValue))
            return false;

        if (ModelType == "K7DD-PQ")
        {
            if (source.Name == "firstByte")
            {
                if (parsedValue < 1 || parsedValue > 223)
                    return false;
            }
            else
            {
                if (parsedValue < 0 || parsedValue > 255)
                    return false;
            }
        }
        else if (ModelType == "K7GE-MG" || ModelType == "K7TM-A2")
        {
            if (source.Name == "firstByte")
            {
                if (parsedValue < 0 || parsedValue > 223)
                    return false;
            }
            else
            {
                if (parsedValue < 0 || parsedValue > 255)
                    return false;
            }
        }
        else if (ModelType == "K6CM-CI2" || ModelType == "K6CM-VB" || ModelType == "K6CM-IS" || ModelType == "K6PM-TH")
        {
            if (ControlType == "IpAdress")
            {
                if (source.Name == "firstByte")
                {
                    if (parsedValue < 1 || parsedValue > 223)
                        return false;
                }
                else
                {
                    if (parsedValue < 0 || parsedValue > 255)
                        return false;
                }
            }
            else if (ControlType == "DefaultGateway")
            {
                if (source.Name == "firstByte")
                {
                    if (parsedValue < 0 || parsedValue > 223)
                        return false;
                }
                else
                {
                    if (parsedValue < 0 || parsedValue > 255)
                        return false;
                }
            }
            else
            {
                if (parsedValue < 0 || parsedValue > 255)
                    return false;
            }
        }
        else
        {
            if (source.Name == "firstByte")
            {
                if (parsedValue < 0 || parsedValue > 223)
                    return false;
            }
            else
            {
                if (parsedValue < 0 || parsedValue > 255)
                    return false;
            }
        }

        return true;
    }

    /// <summary>
    /// Assigning Text re-raises TextChanged, so the restored value passes through UpdateText again,
    /// and an empty remembered value stops there early.
    /// </summary>
    private void ResetByteText(TextBox source)
    {
        if (source.Name == "firstByte")
        {
            firstByte.Text = previousFirstByte;
        }
        else if (source.Name == "secondByte")
        {
            secondByte.Text = previousSecondByte;
        }
        else if (source.Name == "thirdByte")
        {
            thirdByte.Text = previousThirdByte;
        }
        else if (source.Name == "forthByte")
        {
            forthByte.Text = previousFourthByte;
        }
    }

    private void TextBoxGotFocus(object sender, RoutedEventArgs e)
    {
        var source = sender as TextBox;
        if (source == null)
            return;

        source.SelectAll();
    }

    /// <summary>
    /// The first click takes focus and swallows the mouse-down, so the caret is not placed and the
    /// SelectAll from TextBoxGotFocus stays in effect. Clicks on a box that already has focus
    /// behave normally.
    /// </summary>
    private void TextBoxPreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
    {
        var source = sender as TextBox;
        if (source == null)
            return;

        if (!source.IsFocused)
        {
            source.Focus();
            e.Handled = true;
        }
    }
}
