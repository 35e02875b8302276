/*
 * Text entry user control whose dependency properties expose border, caret and text brushes, font
 * size, watermark and the entered text, which binds two-way by default. Handlers on the inner
 * Input box filter typing and pasting. MaxStringLength caps the length when it is above zero, and
 * IsNumeric restricts entry to ASCII digits. Space key presses are swallowed and the text is
 * trimmed after every change. Two buttons either clear the text or replace it with clipboard text.
 */
using System;
using System.Text.RegularExpressions;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;

namespace NorroNix.Controls
{
    public partial class InputBox : UserControl
    {
        /// <summary>
        /// The default border brush is parsed from a hex colour string once, when the property is
        /// registered.
        /// </summary>
        public static readonly DependencyProperty BorderColorProperty = DependencyProperty.Register(
            "BorderColor", typeof(Brush), typeof(InputBox),
            new PropertyMetadata(new BrushConverter().ConvertFrom("#dfe0e5") as SolidColorBrush));

        /// <summary>
        /// No metadata is given, so CaretBrush stays null until it is set.
        /// </summary>
        public static readonly DependencyProperty CaretBrushProperty =
            DependencyProperty.Register("CaretBrush", typeof(Brush), typeof(InputBox));

        public static readonly DependencyProperty InputTextColorProperty = DependencyProperty.Register(
            "InputTextColor", typeof(Brush), typeof(InputBox),
            new PropertyMetadata(new SolidColorBrush(Colors.Black)));

        public static readonly DependencyProperty InputTextProperty = DependencyProperty.Register(
            "InputText", typeof(string), typeof(InputBox),
            new FrameworkPropertyMetadata { BindsTwoWayByDefault = true });

        public static readonly DependencyProperty IsNumericProperty =
            DependencyProperty.Register("IsNumeric", typeof(bool), typeof(InputBox),
                new FrameworkPropertyMetadata(false));

        public static readonly DependencyProperty IsPasteTextButtonVisibleProperty =
            DependencyProperty.Register("IsPasteTextButtonVisible", typeof(bool), typeof(InputBox),
                new FrameworkPropertyMetadata(false));

        /// <summary>
        /// The default of zero, or any negative value, disables the length cap, because the
        /// handlers only check the limit when it is above zero.
        /// </summary>
        public static readonly DependencyProperty MaxStringLengthProperty =
            DependencyProperty.Register("MaxStringLength", typeof(int), typeof(InputBox),
                new FrameworkPropertyMetadata(0));

        public static readonly DependencyProperty InputTextSizeProperty =
            DependencyProperty.Register("InputTextSize", typeof(int), typeof(InputBox),
                new FrameworkPropertyMetadata(12));

        public static readonly DependencyProperty WaterMarkTextProperty = DependencyProperty.Register(
            "WaterMarkText", typeof(string), typeof(InputBox),
            new FrameworkPropertyMetadata { BindsTwoWayByDefault = true });

        public InputBox() => InitializeComponent();

        public Brush BorderColor
        {
            get => (Brush)GetValue(BorderColorProperty);
            set => SetValue(BorderColorProperty, value);
        }

        public Brush CaretBrush
        {
            get => (Brush)GetValue(CaretBrushProperty);
            set => SetValue(CaretBrushProperty, value);
        }

        public string InputText
        {
            get => (string)GetValue(InputTextProperty);
            set => SetValue(InputTextProperty, value);
        }

        public bool IsPasteTextButtonVisible
        {
            get => (bool)GetValue(IsPasteTextButtonVisibleProperty);
            set => SetValue(IsPasteTextButtonVisibleProperty, value);
        }

        public Brush InputTextColor
        {
            get => (Brush)GetValue(InputTextColorProperty);
            set => SetValue(InputTextColorProperty, value);
        }

        public bool IsNumeric
        {
            get => (bool)GetValue(IsNumericProperty);
            set => SetValue(IsNumericProperty, value);
        }

        public int MaxStringLength
        {
            get => (int)GetValue(MaxStringLengthProperty);
            set => SetValue(MaxStringLengthProperty, value);
        }

        public int InputTextSize
        {
            get => (int)GetValue(InputTextSizeProperty);
            set => SetValue(InputTextSizeProperty, value);
        }

        public string WaterMarkText
        {
            get => (string)GetValue(WaterMarkTextProperty);
            set => SetValue(WaterMarkTextProperty, value);
        }

        /// <summary>
        /// Accepts only a non-empty run of the ASCII digits 0 to 9, so an empty string, signs,
        /// decimal points and spaces all fail.
        /// </summary>
        private static bool IsTextNumeric(string text)
        {
            var regex = new Regex(@"^[0-9]+$");
            return regex.IsMatch(text);
        }

        /// <summary>
        /// Non-string data is always rejected. Suppose the paste would push the text past
        /// MaxStringLength and the selection is not exactly as long as the pasted text. Then the
        /// paste is cancelled, and a shortened copy is appended to the end of InputText instead.
        /// </summary>
        private void Input_OnPasting(object sender, DataObjectPastingEventArgs e)
        {
            if (e.DataObject.GetDataPresent(typeof(string)))
            {
                var pastedText = (string)e.DataObject.GetData(typeof(string));
                if (MaxStringLength > 0 && (InputText?.Length ?? 0) + pastedText.Length > MaxStringLength &&
                    Input.SelectionLength != pastedText.Length)
                {
                    e.CancelCommand();
                    // Worked example: with a limit of 10 and 5 characters already entered, pasting
                    // "  6789012 " gives 5 characters of room. The trimmed source is "6789012", so
                    // "67890" is appended. When no room is left, nothing is added.
                    var trimTo = MaxStringLength - (InputText?.Length ?? 0);
                    if (trimTo <= 0)
                        return;
                    var trimmedSource = pastedText.Trim();
                    var trimmedText = trimmedSource.Substring(0, Math.Min(trimTo, trimmedSource.Length));
                    // In numeric mode, a shortened fragment containing any non-digit is dropped
                    // entirely rather than filtered.
                    if (IsNumeric && !IsTextNumeric(trimmedText))
                        return;
                    InputText += trimmedText;
                    return;
                }

                // Within the limit, the paste goes ahead normally unless numeric mode finds a
                // non-digit character.
                if (IsNumeric && !IsTextNumeric(pastedText)) e.CancelCommand();
            }
            else
            {
                e.CancelCommand();
            }
        }

        private void Input_OnPreviewKeyDown(object sender, KeyEventArgs e)
        {
            // Space key presses are marked handled before the text box acts on them, so a space
            // cannot be typed.
            if (e.Key == Key.Space)
                e.Handled = true;
        }

        private void Input_OnPreviewTextInput(object sender, TextCompositionEventArgs e)
        {
            // At the limit, typing is blocked unless the selection spans the whole maximum. For
            // example, with a limit of 4 and all four characters selected, the typed character
            // replaces them.
            if (MaxStringLength > 0 && InputText?.Length == MaxStringLength &&
                Input.SelectionLength != MaxStringLength)
                e.Handled = true;
            else
                e.Handled = IsNumeric && !IsTextNumeric(e.Text);
        }

        private void Input_OnTextChanged(object sender, TextChangedEventArgs e)
        {
            // Strips leading and trailing whitespace after every edit; a null text stays null.
            InputText = InputText?.Trim();
        }

        private void ButtonBase_OnClick(object sender, RoutedEventArgs e)
        {
            // Clears the text to null rather than to an empty string, then returns keyboard focus
            // to the text box.
            InputText = null;
            Input.Focus();
        }

        private void ButtonPaste_OnClick(object sender, RoutedEventArgs e)
        {
            // Replaces the whole text with the clipboard text by setting InputText directly, so
            // the checks in Input_OnPasting do not apply here.
            InputText = Clipboard.GetText();
            Input.Focus();
        }
    }
}
