/*
 * An integer spin box. Two buttons step a remembered value up or down, wrapping from one limit to
 * the other. Text handlers let only ASCII digits in, refuse copy and paste, and put back the last
 * accepted value when an edit does not parse or falls outside MinValue..MaxValue. The private
 * _currentValue holds the last accepted number and is shared by all handlers. Each handler writes
 * its result through InputText, which binds two-way by default, so a bound source receives the new
 * text.
 */
using System;
using System.Text.RegularExpressions;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using UserControl = System.Windows.Controls.UserControl;

namespace NorroNix.Controls
{
    /// <summary>
    /// Interaction logic for NumberPicker.xaml.
    /// </summary>
    public partial class NumberPicker : UserControl
    {
        /// <summary>
        /// Last accepted number; it starts at 0 to match InputText's default "0". The buttons step
        /// from it and the text handler falls back to it.
        /// </summary>
        private int _currentValue;

        public NumberPicker() => InitializeComponent();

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

        /// <summary>
        /// Both limits default to 0. Left that way, stepping always gives 0: 0 + 1 exceeds 0 and
        /// wraps to MinValue 0, and 0 - 1 falls below 0 and wraps to MaxValue 0.
        /// </summary>
        public int MaxValue
        {
            get => (int)GetValue(MaxValueProperty);
            set => SetValue(MaxValueProperty, value);
        }

        public int MinValue
        {
            get => (int)GetValue(MinValueProperty);
            set => SetValue(MinValueProperty, value);
        }

        /// <summary>
        /// Matches only strings made wholly of ASCII digits 0-9, so an empty string, signs and
        /// letters all fail.
        /// </summary>
        private static bool IsTextNumeric(string text)
        {
            return NumericRegex.IsMatch(text);
        }

        private void DecrementButton_Click(object sender, RoutedEventArgs e)
        {
            _currentValue--;
            // Wraps below the minimum to the maximum: with limits 0..59, 0 steps to -1 and becomes
            // 59.
            if (_currentValue < MinValue)
            {
                _currentValue = MaxValue;
            }

            InputText = _currentValue.ToString();
        }

        private void IncrementButton_Click(object sender, RoutedEventArgs e)
        {
            _currentValue++;
            // Wraps above the maximum to the minimum: with limits 0..59, 59 steps to 60 and
            // becomes 0.
            if (_currentValue > MaxValue)
            {
                _currentValue = MinValue;
            }

            InputText = _currentValue.ToString();
        }

        private void Input_OnPreviewCanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            // Pasted text does not pass through PreviewTextInput, so blocking the paste command
            // keeps the digit filter from being bypassed. Copy is refused as well.
            if (e.Command == ApplicationCommands.Copy || e.Command == ApplicationCommands.Paste)
            {
                e.CanExecute = false;
                e.Handled = true;
            }
        }

        private void Input_OnPreviewTextInput(object sender, TextCompositionEventArgs e)
        {
            // Marking the event handled drops the typed text, so only digit input reaches the box.
            e.Handled = !IsTextNumeric(e.Text);
        }

        private void Input_OnTextChanged(object sender, TextChangedEventArgs e)
        {
            InputText = InputText?.Trim();

            // Cleared or all-whitespace text becomes "0", and the stored value is reset to 0.
            if (string.IsNullOrEmpty(InputText) || InputText.Length <= 0)
            {
                _currentValue = 0;
                InputText = _currentValue.ToString();
                return;
            }

            // Out-of-range or unreadable input, such as an inner space that the space key lets
            // through, reverts to the last accepted value. With limits 0..59 and "57" shown,
            // typing another 7 gives 577, so the box returns to "57".
            var previousValue = _currentValue;
            // TryParse writes into _currentValue even when parsing fails, which is why the old
            // value was saved first.
            if (!int.TryParse(InputText, out _currentValue) || _currentValue < MinValue || _currentValue > MaxValue)
            {
                _currentValue = previousValue;
                InputText = _currentValue.ToString();
            }

            // The text may just have been rewritten, so the caret is moved after the last
            // character and typing goes on at the end.
            Input.CaretIndex = InputText.Length;
        }

        public static readonly DependencyProperty CaretBrushProperty =
                    DependencyProperty.Register(
                        nameof(CaretBrush),
                        typeof(Brush),
                        typeof(NumberPicker));

        public static readonly DependencyProperty InputTextProperty =
                    DependencyProperty.Register(
                        nameof(InputText),
                        typeof(string),
                        typeof(NumberPicker),
                        new FrameworkPropertyMetadata("0") { BindsTwoWayByDefault = true });

        public static readonly DependencyProperty MaxValueProperty =
                    DependencyProperty.Register(
                        nameof(MaxValue),
                        typeof(int),
                        typeof(NumberPicker),
                        new FrameworkPropertyMetadata(0));

        public static readonly DependencyProperty MinValueProperty =
                    DependencyProperty.Register(
                        nameof(MinValue),
                        typeof(int),
                        typeof(NumberPicker),
                        new FrameworkPropertyMetadata(0));

        private static readonly Regex NumericRegex = new(@"^[0-9]+$");
    }
}
