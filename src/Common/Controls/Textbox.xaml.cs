/*
 * Wraps a text box with optional input filters chosen by flags for digits, hexadecimal and
 * letters. PreviewTextInput checks each typed fragment, while TextChanged and LostFocus check the
 * whole text with the same IsMatch. When that check fails, the text reverts to previousText, the
 * last text that passed, and isInAdjusting keeps the revert from re-entering the check. With no
 * flag set nothing is filtered, and Enter runs EnterKeyCommand.
 */
using System.Text.RegularExpressions;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace DDTool.UI.Common.Controls;

/// <summary>
/// Interaction logic for Textbox.xaml
/// </summary>
public partial class Textbox : UserControl
{
    public static readonly DependencyProperty TextProperty =
        DependencyProperty.Register(nameof(Text), typeof(string), typeof(Textbox), new PropertyMetadata(string.Empty));

    public string Text
    {
        get => (string)GetValue(TextProperty);
        set => SetValue(TextProperty, value);
    }

    public static readonly DependencyProperty AlertTextProperty =
        DependencyProperty.Register(nameof(AlertText), typeof(string), typeof(Textbox), new PropertyMetadata(string.Empty));

    public string AlertText
    {
        get => (string)GetValue(AlertTextProperty);
        set => SetValue(AlertTextProperty, value);
    }

    public static readonly DependencyProperty ShowAlertTextProperty =
        DependencyProperty.Register(nameof(ShowAlertText), typeof(bool), typeof(Textbox), new PropertyMetadata(false));

    public bool ShowAlertText
    {
        get => (bool)GetValue(ShowAlertTextProperty);
        set => SetValue(ShowAlertTextProperty, value);
    }

    public static readonly DependencyProperty WaterMarkProperty =
        DependencyProperty.Register(nameof(WaterMark), typeof(string), typeof(Textbox), new PropertyMetadata(string.Empty));

    public string WaterMark
    {
        get => (string)GetValue(WaterMarkProperty);
        set => SetValue(WaterMarkProperty, value);
    }

    public static readonly DependencyProperty EnterKeyCommandProperty =
        DependencyProperty.Register(nameof(EnterKeyCommand), typeof(ICommand), typeof(Textbox), new PropertyMetadata(null));

    public ICommand EnterKeyCommand
    {
        get => (ICommand)GetValue(EnterKeyCommandProperty);
        set => SetValue(EnterKeyCommandProperty, value);
    }

    public static readonly DependencyProperty IsForNumericProperty =
        DependencyProperty.Register(nameof(IsForNumeric), typeof(bool), typeof(Textbox), new PropertyMetadata(false));

    public bool IsForNumeric
    {
        get => (bool)GetValue(IsForNumericProperty);
        set => SetValue(IsForNumericProperty, value);
    }

    public static readonly DependencyProperty IsForHexadecimalProperty =
        DependencyProperty.Register(nameof(IsForHexadecimal), typeof(bool), typeof(Textbox), new PropertyMetadata(false));

    public bool IsForHexadecimal
    {
        get => (bool)GetValue(IsForHexadecimalProperty);
        set => SetValue(IsForHexadecimalProperty, value);
    }

    public static readonly DependencyProperty IsForAlphabetProperty =
        DependencyProperty.Register(nameof(IsForAlphabet), typeof(bool), typeof(Textbox), new PropertyMetadata(false));

    public bool IsForAlphabet
    {
        get => (bool)GetValue(IsForAlphabetProperty);
        set => SetValue(IsForAlphabetProperty, value);
    }

    public static readonly DependencyProperty MaxLengthProperty =
        DependencyProperty.Register(nameof(MaxLength), typeof(int?), typeof(Textbox), new PropertyMetadata(null));

    public int? MaxLength
    {
        get => (int?)GetValue(MaxLengthProperty);
        set => SetValue(MaxLengthProperty, value);
    }

    private string previousText = "";
    private bool isInAdjusting = false;
    public Textbox()
    {
        InitializeComponent();
    }

    /// <summary>
    /// Paste is blocked only when a filter is active, since WPF raises no PreviewTextInput for
    /// pasted text.
    /// </summary>
    private void TextBox_PreviewExecuted(object sender, ExecutedRoutedEventArgs e)
    {
        if (e.Command == ApplicationCommands.Paste)
        {
            if (IsForAlphabet || IsForHexadecimal || IsForNumeric)
            {
                e.Handled = true;
            }
        }
    }
    /// <summary>
    /// Enter is always swallowed, so the box never takes a newline. The command runs with a null
    /// parameter only when it reports that it can execute.
    /// </summary>
    private void BodyTextBox_PreviewKeyDown(object sender, KeyEventArgs e)
    {
        if (e.Key == Key.Return)
        {
            if (EnterKeyCommand != null && EnterKeyCommand.CanExecute(null))
            {
                EnterKeyCommand?.Execute(null);
            }

            e.Handled = true;
        }
    }

    /// <summary>
    /// Each typed fragment must match on its own. With no flags, IsMatch returns true and
    /// everything passes.
    /// </summary>
    private void BodyTextBox_PreviewTextInput(object sender, TextCompositionEventArgs e)
    {
        e.Handled = !IsMatch(e.Text);
    }

    private void BodyTextBox_TextChanged(object sender, TextChangedEventArgs e)
    {
        if (!IsForAlphabet && !IsForHexadecimal && !IsForNumeric)
        {
            return;
        }

        if (isInAdjusting)
        {
            return;
        }

        // Empty text is allowed and becomes the new previousText, so a cleared box stays cleared.
        // Other failing text, such as "12a" in numeric mode, is replaced by previousText, and the
        // TextChanged this raises returns early on isInAdjusting.
        if (body.Text != string.Empty && !IsMatch(body.Text))
        {
            isInAdjusting = true;
            body.Text = previousText;
            isInAdjusting = false;
        }
        else
        {
            previousText = body.Text;
        }
    }

    private void BodyTextBox_LostFocus(object sender, RoutedEventArgs e)
    {
        if (!IsForAlphabet && !IsForHexadecimal && !IsForNumeric)
        {
            return;
        }

        if (isInAdjusting)
        {
            return;
        }

        // Empty text fails every pattern here, but it is replaced by previousText, which
        // TextChanged already set to empty when the box was cleared.
        if (!IsMatch(body.Text))
        {
            isInAdjusting = true;
            body.Text = previousText;
            isInAdjusting = false;
        }
        else
        {
            previousText = Text;
        }
    }

    /// <summary>
    /// Numeric with alphabet accepts letters and digits whatever the hexadecimal flag, numeric
    /// alone accepts digits, and alphabet alone accepts letters. The fallback returns true unless
    /// hexadecimal is set without alphabet, in which case only hex digits pass, so numeric plus
    /// hexadecimal accepts "1F". Each regex here needs at least one character.
    /// </summary>
    private bool IsMatch(string text)
    {
        if (IsForNumeric && IsForAlphabet)
        {
            return Regex.IsMatch(text, "^[0-9a-zA-Z]+$");
        }
        else if (IsForNumeric && !IsForHexadecimal && !IsForAlphabet)
        {
            return Regex.IsMatch(text, "^[0-9]+$");
        }
        else if (!IsForNumeric && !IsForHexadecimal && IsForAlphabet)
        {
            return Regex.IsMatch(text, "^[a-zA-Z]+$");
        }
        else
        {
            return !IsForHexadecimal || IsForAlphabet || Regex.IsMatch(text, "^[0-9a-fA-F]+$");
        }
    }
}
