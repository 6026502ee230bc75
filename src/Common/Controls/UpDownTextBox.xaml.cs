/*
 * Implements a numeric text box with up and down stepping, built on a double SourceValue that is
 * shown as Text formatted with DecimalPlace fraction digits. A step from a button or arrow key
 * reads Text and scales it to an integer count of the smallest unit. It then adds or subtracts a
 * step that grows with consecutive clicks, converts back with Int32ToDouble, clamps to Min or Max
 * and writes SourceValue, whose change callback re-renders Text. Typed input is filtered as it
 * arrives and committed only on lost focus, where it is range-checked at the same scale and then
 * either written to SourceValue or reverted. Two commands let the owner react to steps and to text
 * changes.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace DDTool.UI.Common.Controls
{
    public partial class UpDownTextBox : UserControl
    {
        /// <summary>
        /// Fraction digits used by every "N" format in this control and as the scale for stepping;
        /// the default is 0, and Int32ToDouble leaves values unscaled for 0 or less.
        /// </summary>
        public static readonly DependencyProperty DecimalPlaceProperty = DependencyProperty.Register(
            name: nameof(DecimalPlace),
            propertyType: typeof(int),
            ownerType: typeof(UpDownTextBox),
            typeMetadata: new PropertyMetadata(defaultValue: default(int), OnDecimalPlaceChanged)
            );

        public int DecimalPlace
        {
            get => (int)GetValue(DecimalPlaceProperty);
            set => SetValue(DecimalPlaceProperty, value);
        }

        /// <summary>
        /// Re-renders Text at the new precision from SourceValue, e.g. 12.5 with DecimalPlace 2
        /// becomes "12.50", and does nothing while SourceValue is NaN. The flag is raised around
        /// the rewrite so that OnSourceValueChanged and TextBox_LostFocus, which check it, write
        /// neither Text nor SourceValue in that window.
        /// </summary>
        private static void OnDecimalPlaceChanged(DependencyObject obj, DependencyPropertyChangedEventArgs e)
        {
            if (obj is not UpDownTextBox ud)
            {
                return;
            }

            if (double.IsNaN(ud.SourceValue))
            {
                return;
            }

            ud.isInDecimalPlaceChanged = true;
            ud.InitializeText();
            ud.isInDecimalPlaceChanged = false;
        }

        /// <summary>
        /// When true, each button click counts toward acceleration in continuousCount; when false
        /// every button step is one unit. Arrow-key steps never count.
        /// </summary>
        public bool SpeedMode { get; set; }

        /// <summary>↑↓による加算回数カウント</summary>
        private int continuousCount = 0;

        /// <summary>
        /// プロパティ変更による「量の変更」が有効かどうか<br/>
        /// 変更による値の直接書き換えは値の変化が引き起こされているので混乱するので
        /// </summary>
        private bool isInDecimalPlaceChanged = false;

        /// <summary>
        /// Defaults to NaN, meaning no value yet. Stepping and lost-focus commits write it, and
        /// each change outside a DecimalPlace change rewrites Text.
        /// </summary>
        public static readonly DependencyProperty SourceValueProperty = DependencyProperty.Register(
            name: nameof(SourceValue),
            propertyType: typeof(double),
            ownerType: typeof(UpDownTextBox),
            typeMetadata: new PropertyMetadata(defaultValue: double.NaN, OnSourceValueChanged)
            );

        /// <summary>元の値</summary>
        public double SourceValue
        {
            get => (double)GetValue(SourceValueProperty);
            set => SetValue(SourceValueProperty, value);
        }

        /// <summary>
        /// Formats the new value with grouping and DecimalPlace digits in the current culture, e.g.
        /// 1234.5 at 2 places gives "1,234.50" where the comma is the group separator. Steps reach
        /// the display through this path.
        /// </summary>
        private static void OnSourceValueChanged(DependencyObject obj, DependencyPropertyChangedEventArgs e)
        {
            if (obj is UpDownTextBox ud && e.NewValue is double d && !ud.isInDecimalPlaceChanged)
            {
                ud.Text = d.ToString($"N{ud.DecimalPlace}");
            }
        }

        /// <summary>
        /// The NaN default means no lower bound: the clamp in ExecuteDown never triggers against
        /// NaN, because every comparison with NaN is false.
        /// </summary>
        public static readonly DependencyProperty MinProperty = DependencyProperty.Register(
            name: nameof(Min),
            propertyType: typeof(double),
            ownerType: typeof(UpDownTextBox),
            typeMetadata: new PropertyMetadata(defaultValue: double.NaN, OnMinChanged)
            );

        /// <summary>最小値</summary>
        public double Min
        {
            get => (double)GetValue(MinProperty);
            set => SetValue(MinProperty, value);
        }

        /// <summary>
        /// Sets a tooltip such as "0.00 ~ 100.00" only once both bounds are set. It uses
        /// DecimalPlace as it is at that moment and is not refreshed by a later DecimalPlace
        /// change.
        /// </summary>
        private static void OnMinChanged(DependencyObject obj, DependencyPropertyChangedEventArgs e)
        {
            if (obj is not UpDownTextBox ud)
            {
                return;
            }

            if (double.IsNaN(ud.Min))
            {
                return;
            }

            if (double.IsNaN(ud.Max))
            {
                return;
            }

            ud.ToolTip = ud.Min.ToString($"N{ud.DecimalPlace}") + " ~ " + ud.Max.ToString($"N{ud.DecimalPlace}");
        }

        public static readonly DependencyProperty MaxProperty = DependencyProperty.Register(
            name: nameof(Max),
            propertyType: typeof(double),
            ownerType: typeof(UpDownTextBox),
            typeMetadata: new PropertyMetadata(defaultValue: double.NaN, OnMaxChanged)
            );

        /// <summary>最大値</summary>
        public double Max
        {
            get => (double)GetValue(MaxProperty);
            set => SetValue(MaxProperty, value);
        }

        /// <summary>
        /// Same rule as OnMinChanged, so whichever bound is set second produces the tooltip.
        /// </summary>
        private static void OnMaxChanged(DependencyObject obj, DependencyPropertyChangedEventArgs e)
        {
            if (obj is not UpDownTextBox ud)
            {
                return;
            }

            if (double.IsNaN(ud.Min))
            {
                return;
            }

            if (double.IsNaN(ud.Max))
            {
                return;
            }

            ud.ToolTip = ud.Min.ToString($"N{ud.DecimalPlace}") + " ~ " + ud.Max.ToString($"N{ud.DecimalPlace}");
        }

        /// <summary>
        /// The displayed string has no change callback, so each path in this control that changes
        /// the value sets Text itself.
        /// </summary>
        public static readonly DependencyProperty TextProperty = DependencyProperty.Register(
            name: nameof(Text),
            propertyType: typeof(string),
            ownerType: typeof(UpDownTextBox),
            typeMetadata: new PropertyMetadata(defaultValue: string.Empty)
            );

        public string Text
        {
            get => (string)GetValue(TextProperty);
            set => SetValue(TextProperty, value);
        }

        /// <summary>
        /// Invoked with a null parameter, and only after CanExecute(null) returns true, so a
        /// DelegateCommand&lt;T&gt; placed here never runs.
        /// </summary>
        public static readonly DependencyProperty CountUpDownExecutedCommandProperty = DependencyProperty.Register(
            name: nameof(CountUpDownExecutedCommand),
            propertyType: typeof(ICommand),
            ownerType: typeof(UpDownTextBox),
            typeMetadata: new PropertyMetadata(defaultValue: default(ICommand))
            );

        /// <summary>増減ボタンを押したときに呼ばれる</summary>
        public ICommand CountUpDownExecutedCommand
        {
            get => (ICommand)GetValue(CountUpDownExecutedCommandProperty);
            set => SetValue(CountUpDownExecutedCommandProperty, value);
        }

        /// <summary>
        /// Invoked with a null parameter from TextBox_TextChanged, and only while both bounds are
        /// set and the inner box is not focused.
        /// </summary>
        public static readonly DependencyProperty ValueChangedCommandProperty = DependencyProperty.Register(
            name: nameof(ValueChangedCommand),
            propertyType: typeof(ICommand),
            ownerType: typeof(UpDownTextBox),
            typeMetadata: new PropertyMetadata(defaultValue: default(ICommand))
            );

        /// <summary>テキストが編集されたときに呼ばれる</summary>
        public ICommand ValueChangedCommand
        {
            get => (ICommand)GetValue(ValueChangedCommandProperty);
            set => SetValue(ValueChangedCommandProperty, value);
        }

        public static readonly DependencyProperty LimitTextProperty = DependencyProperty.Register(
            name: nameof(LimitText),
            propertyType: typeof(string),
            ownerType: typeof(UpDownTextBox),
            typeMetadata: new PropertyMetadata(defaultValue: string.Empty)
            );

        public string LimitText
        {
            get => (string)GetValue(LimitTextProperty);
            set => SetValue(LimitTextProperty, value);
        }

        private string previousText = string.Empty;

        /// <summary>
        /// True only while ExecuteUp or ExecuteDown writes SourceValue, so TextBox_TextChanged can
        /// tell a text change caused by a step from other changes.
        /// </summary>
        private bool isUpDownExecuting = false;

        /// <summary>
        /// Read once from the current culture at construction. Stripping them turns a formatted
        /// value into a digit string, e.g. "1,234.50" into "123450", which int.Parse reads as a
        /// count of hundredths.
        /// </summary>
        private readonly string decimalSeparator = System.Globalization.CultureInfo.CurrentCulture.NumberFormat.NumberDecimalSeparator;
        private readonly string thousandsSeparator = System.Globalization.CultureInfo.CurrentCulture.NumberFormat.NumberGroupSeparator;

        /// <summary>
        /// Click counts for acceleration, applied in GetCountUpDownValue: below 10 a step is 1
        /// unit, from 10 to 29 it is 10 units, and from 30 on it is 100 units.
        /// </summary>
        private readonly int speed2Threshold = 10;

        private readonly int speed3Threshold = 30;

        /// <summary>速度倍率</summary>
        private readonly int spee2Coefficient = 10;

        /// <summary>速度倍率</summary>
        private readonly int spee3Coefficient = 100;

        public UpDownTextBox()
        {
            InitializeComponent();

            // SourceValue is still NaN at this point, so Text starts as the culture's NaN symbol
            // until a value arrives.
            InitializeText();
        }

        /// <summary>
        /// Textを初期化
        /// </summary>
        private void InitializeText()
        {
            Text = SourceValue.ToString($"N{DecimalPlace}");
        }

        /// <summary>
        /// 値を増加させる
        /// </summary>
        private void ExecuteUp()
        {
            // Text is parsed with the current culture; text that cannot be parsed leaves the value
            // unchanged and fires no command.
            if (!double.TryParse(Text, out double value))
            {
                return;
            }
            if (double.IsNaN(value))
            {
                return;
            }

            // Raised before SourceValue is written, so the text change that the write causes is
            // seen as part of a step.
            isUpDownExecuting = true;

            // The value is treated as an integer count of the smallest unit. For example, "12.34"
            // with 2 places becomes 1234, plus 1 gives 1235, which is 12.35.
            double nextValue = Int32ToDouble(int.Parse(value.ToString($"N{DecimalPlace}").Replace(decimalSeparator, "").Replace(thousandsSeparator, "")) + GetCountUpDownValue(), DecimalPlace);

            if (nextValue == 1.001)
            {
                nextValue += 0.0001;
            }

            // Clamps only at Max, and a NaN Max never compares greater, so then there is no upper
            // limit. The scaled count above must fit in an int, or int.Parse throws.
            SourceValue = nextValue > Max ? Max : nextValue;
            isUpDownExecuting = false;

            // Runs after the flag is cleared, when SourceValue, and through its callback Text,
            // already hold the new value.
            OnCountUpDownExecuted();
        }

        /// <summary>
        /// 値を減少させる
        /// </summary>
        private void ExecuteDown()
        {
            if (!double.TryParse(Text, out double value))
            {
                return;
            }
            if (double.IsNaN(value))
            {
                return;
            }

            isUpDownExecuting = true;
            // Mirrors ExecuteUp with the step subtracted, e.g. "0.05" at 2 places is 5, minus 1 is
            // 4, giving 0.04.
            double nextValue = Int32ToDouble(int.Parse(value.ToString($"N{DecimalPlace}").Replace(decimalSeparator, "").Replace(thousandsSeparator, "")) - GetCountUpDownValue(), DecimalPlace);
            // Clamps only at Min; with Min NaN the value can fall without limit.
            SourceValue = nextValue < Min ? Min : nextValue;
            isUpDownExecuting = false;

            OnCountUpDownExecuted();
        }

        /// <summary>
        /// Example: with SpeedMode on, the 11th consecutive click sees continuousCount 10 and steps
        /// 10 units, which is 0.10 at 2 places; the 31st click steps 100 units.
        /// </summary>
        private int GetCountUpDownValue()
        {
            int countUpDown = 1;

            if (continuousCount >= speed2Threshold && continuousCount < speed3Threshold)
            {
                countUpDown = spee2Coefficient;
            }
            else if (continuousCount >= speed3Threshold)
            {
                countUpDown = spee3Coefficient;
            }

            return countUpDown;
        }

        /// <summary>
        /// 増減ボタンを押した時に動作が走る
        /// </summary>
        private void OnCountUpDownExecuted()
        {
            if (CountUpDownExecutedCommand != null)
            {
                if (CountUpDownExecutedCommand.CanExecute(null))
                {
                    CountUpDownExecutedCommand.Execute(null);
                }
            }
        }

        /// <summary>
        /// 整数を小数に変換する
        /// </summary>
        /// <param name="value">整数</param>
        /// <param name="decimalPlace">小数点以下の桁数</param>
        /// <returns>成功した場合は変換した値を返す<br/>失敗した場合はNaNを返す</returns>
        public static double Int32ToDouble(int value, int decimalPlace)
        {
            // With 0 or fewer places the integer already is the value, so 7 stays 7.
            if (decimalPlace <= 0)
            {
                return value;
            }

            // Places the point by slicing the digit string rather than by dividing. Trace: 1235 at
            // 2 places pads to "00001235", splits into "000012" and "35", and parses "000012.35"
            // as 12.35. The four padding zeros keep the integer part non-empty as long as
            // DecimalPlace is at most four more than the digit count.
            string valueString = "0000" + value;

            bool isNegative = false;

            if (value < 0)
            {
                // The sign is taken off before padding and restored after parsing, so the zeros go
                // in front of the digits, not in front of a minus sign; -5 at 2 places gives 0.05
                // and then -0.05. Multiplying by -1d, a double, also keeps int.MinValue from
                // overflowing.
                valueString = "0000" + value * -1d;
                isNegative = true;
            }

            string rightString = Right(valueString, decimalPlace);
            string leftString = Left(valueString, valueString.Length - decimalPlace);

            // The invariant culture is used because a literal "." was inserted above, whatever the
            // current decimal separator is.
            if (double.TryParse(leftString + "." + rightString, System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture, out double result))
            {
                if (isNegative)
                {
                    return result * -1;
                }

                return result;
            }

            return double.NaN;
        }

        /// <summary>
        /// 指定された長さを右から抜き取り返す
        /// </summary>
        private static string Right(string str, int length)
        {
            // Returns the last length characters, or the whole string when it is not longer than
            // length; a negative length throws.
            if (length < 0)
            {
                throw new ArgumentOutOfRangeException();
            }

            if (str == null)
            {
                return string.Empty;
            }

            return length < str.Length ? str[^length..] : str;
        }

        /// <summary>
        /// 指定された長さを左から抜き取り返す
        /// </summary>
        private static string Left(string str, int length)
        {
            // Int32ToDouble passes the padded length minus the places, which goes negative and
            // throws once the places exceed that length.
            if (length < 0)
            {
                throw new ArgumentOutOfRangeException();
            }

            if (str == null)
            {
                return string.Empty;
            }

            return length < str.Length ? str[..length] : str;
        }

        /// <summary>
        /// Filters each typed chunk before it enters the box, and setting e.Handled to true drops
        /// it. The count is taken before this input, minus signs included, so a seventh character
        /// is still accepted and only the eighth is refused.
        /// </summary>
        private void TextBox_PreviewTextInput(object sender, TextCompositionEventArgs e)
        {
            // Once more than six characters besides the separators are present, further input is rejected.
            int count = textBox.Text.Replace(decimalSeparator, string.Empty).Replace(thousandsSeparator, string.Empty).Count();

            //PLCの桁数が6のため
            if (count > 6)
            {
                e.Handled = true;
            }
            else if (DecimalPlace == 0)
            {
                // With no fraction digits only digits and minus pass, so a decimal point is
                // refused.
                e.Handled = !System.Text.RegularExpressions.Regex.IsMatch(e.Text, "[-0-9]");
            }
            else if (e.Text == ".")
            {
                // A literal "." passes whenever DecimalPlace is not 0, whatever the culture's
                // separator is, and TextBox_LostFocus later parses it with the current culture.
                e.Handled = false;
            }
            else
            {
                e.Handled = !System.Text.RegularExpressions.Regex.IsMatch(e.Text, "[-0-9]");
            }
        }

        private void TextBox_PreviewExecuted(object sender, ExecutedRoutedEventArgs e)
        {
            // Paste is refused so that text only arrives through the input filter.
            if (e.Command == ApplicationCommands.Paste)
            {
                e.Handled = true;
            }
        }

        private void TextBox_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            // The key is not marked handled, so the inner box still receives it after the step.
            if (e.Key == Key.Up)
            {
                ExecuteUp();
                return;
            }
            if (e.Key == Key.Down)
            {
                ExecuteDown();
            }
        }

        /// <summary>
        /// テキストが変更されたとき
        /// </summary>
        private void TextBox_TextChanged(object sender, TextChangedEventArgs e)
        {
            // Returns early unless both bounds are set and the inner box lacks focus, so
            // ValueChangedCommand fires for text set while unfocused, such as a commit on lost
            // focus, and not for each keystroke.
            if (double.IsNaN(Min))
            {
                return;
            }
            if (double.IsNaN(Max))
            {
                return;
            }

            if (textBox.IsFocused)
            {
                return;
            }

            if (ValueChangedCommand != null)
            {
                if (ValueChangedCommand.CanExecute(null))
                {
                    ValueChangedCommand.Execute(null);
                }
            }

            if (isUpDownExecuting)
            {
                previousText = Text;
                return;
            }
        }

        /// <summary>
        /// カーソルが外されたとき
        /// </summary>
        private void TextBox_LostFocus(object sender, RoutedEventArgs e)
        {
            // Commit path: every invalid outcome (empty, unparsable, NaN, or too large for an int
            // once scaled) puts SourceValue's formatted text back in place of the typed text.
            if (textBox.Text == string.Empty)
            {
                Text = SourceValue.ToString($"N{DecimalPlace}");
                previousText = Text;
                return;
            }

            if (!double.TryParse(Text.Replace(thousandsSeparator, ""), out double doubleValue))
            {
                Text = SourceValue.ToString($"N{DecimalPlace}");
                previousText = Text;
                return;
            }
            if (double.IsNaN(doubleValue))
            {
                Text = SourceValue.ToString($"N{DecimalPlace}");
                previousText = Text;
                return;
            }

            // Scales the typed value to an integer at display precision, e.g. "12.3" at 2 places
            // formats as "12.30" and becomes 1230. Rounding to DecimalPlace digits happens in this
            // format step.
            if (!int.TryParse(doubleValue.ToString($"N{DecimalPlace}").Replace(decimalSeparator, "").Replace(thousandsSeparator, ""), out int value))
            {
                Text = SourceValue.ToString($"N{DecimalPlace}");
                previousText = Text;
                return;
            }
            double nextValue = Int32ToDouble(value, DecimalPlace);

            // Min and Max are scaled the same way, so the range check compares integers at the
            // displayed precision. A NaN Min or Max never limits, as in stepping.
            int min = double.IsNaN(Min) ? int.MinValue : int.Parse(Min.ToString($"N{DecimalPlace}").Replace(decimalSeparator, "").Replace(thousandsSeparator, ""));
            int max = double.IsNaN(Max) ? int.MaxValue : int.Parse(Max.ToString($"N{DecimalPlace}").Replace(decimalSeparator, "").Replace(thousandsSeparator, ""));

            // Input out of range is reverted rather than clamped, e.g. 150 with Max 100 shows
            // SourceValue again.
            if (value < min || value > max)
            {
                Text = SourceValue.ToString($"N{DecimalPlace}");
            }
            else
            {
                // SourceValue is written only when the value differs and not during a DecimalPlace
                // change. Text is rewritten either way, so "5" becomes "5.00" at 2 places.
                if (SourceValue != nextValue)
                {
                    if (!isInDecimalPlaceChanged)
                    {
                        SourceValue = nextValue;
                    }
                }

                Text = SourceValue.ToString($"N{DecimalPlace}");
            }

            previousText = Text;
        }

        private void UpButton_Click(object sender, RoutedEventArgs e)
        {
            // The step runs before the count rises, so the 10th click still steps by 1 and the
            // 11th is the first to step by 10.
            ExecuteUp();

            if (SpeedMode)
            {
                continuousCount++;
            }
        }

        private void DownButton_Click(object sender, RoutedEventArgs e)
        {
            ExecuteDown();

            if (SpeedMode)
            {
                continuousCount++;
            }
        }

        /// <summary>
        /// Releasing the mouse on a step button ends a run of clicks and returns to single-unit
        /// steps.
        /// </summary>
        private void UpDownButton_PreviewMouseUp(object sender, MouseButtonEventArgs e)
        {
            continuousCount = 0;
        }

        /// <summary>
        /// Because the box then holds focus, moving focus elsewhere later raises TextBox_LostFocus,
        /// which commits or reverts any typed text.
        /// </summary>
        private void Grid_MouseDown(object sender, MouseButtonEventArgs e)
        {
            //親のWindowにフォーカスが戻るのでコントが押されたことをこれで知る
            textBox.Focus();
        }
    }
}
