// Stand-in for Silverlight's ButtonBase, Button, ToggleButton, CheckBox and TextBox.
using System;
using System.Windows.Data;
using System.Windows.Input;
using System.Windows.Media;

namespace System.Windows.Controls.Primitives
{
    public abstract partial class ButtonBase : ContentControl
    {
        public static readonly DependencyProperty ClickModeProperty = DependencyProperty.Register("ClickMode", typeof(ClickMode), typeof(ButtonBase), null);
        public ClickMode ClickMode { get { return (ClickMode)GetValue(ClickModeProperty); } set { SetValue(ClickModeProperty, value); } }
        public bool IsPressed { get; private set; }
        public event RoutedEventHandler Click;

        protected virtual void OnClick() { if (Click != null) Click(this, new RoutedEventArgs { OriginalSource = this }); }

        protected override void OnMouseLeftButtonDown(MouseButtonEventArgs e)
        {
            if (!IsEnabled) return;
            e.Handled = true; IsPressed = true;
            if (ClickMode == ClickMode.Press) OnClick();
        }

        protected override void OnMouseLeftButtonUp(MouseButtonEventArgs e)
        {
            if (!IsEnabled) return;
            e.Handled = true;
            bool was = IsPressed; IsPressed = false;
            if (ClickMode == ClickMode.Release && was) OnClick();
        }
    }

    public partial class ToggleButton : ButtonBase
    {
        public static readonly DependencyProperty IsCheckedProperty = DependencyProperty.Register("IsChecked", typeof(bool?), typeof(ToggleButton), new PropertyMetadata(false, (d, e) => ((ToggleButton)d).CheckedChanged((bool?)e.NewValue)));
        public static readonly DependencyProperty IsThreeStateProperty = DependencyProperty.Register("IsThreeState", typeof(bool), typeof(ToggleButton), null);
        public bool? IsChecked { get { return (bool?)GetValue(IsCheckedProperty); } set { SetValue(IsCheckedProperty, value); } }
        public bool IsThreeState { get { return (bool)GetValue(IsThreeStateProperty); } set { SetValue(IsThreeStateProperty, value); } }
        public event RoutedEventHandler Checked, Unchecked, Indeterminate;

        void CheckedChanged(bool? v)
        {
            var h = v == true ? Checked : v == false ? Unchecked : Indeterminate;
            if (h != null) h(this, new RoutedEventArgs { OriginalSource = this });
        }

        protected override void OnClick()
        {
            OnToggle();
            base.OnClick();
        }

        protected internal virtual void OnToggle()
        {
            bool? v = IsChecked;
            IsChecked = v == true ? (IsThreeState ? (bool?)null : false) : v == false;
        }
    }
}

namespace System.Windows.Controls
{
    using System.Windows.Controls.Primitives;

    public partial class Button : ButtonBase { }
    public partial class CheckBox : ToggleButton { }

    public delegate void TextChangedEventHandler(object sender, TextChangedEventArgs e);
    public sealed class TextChangedEventArgs : RoutedEventArgs { }

    public partial class TextBox : Control
    {
        public static readonly DependencyProperty TextProperty = DependencyProperty.Register("Text", typeof(string), typeof(TextBox), new PropertyMetadata("", (d, e) => ((TextBox)d).TextUpdated()));
        public static readonly DependencyProperty IsReadOnlyProperty = DependencyProperty.Register("IsReadOnly", typeof(bool), typeof(TextBox), null);
        public static readonly DependencyProperty InputScopeProperty = DependencyProperty.Register("InputScope", typeof(InputScope), typeof(TextBox), null);
        public static readonly DependencyProperty MaxLengthProperty = DependencyProperty.Register("MaxLength", typeof(int), typeof(TextBox), null);
        public static readonly DependencyProperty AcceptsReturnProperty = DependencyProperty.Register("AcceptsReturn", typeof(bool), typeof(TextBox), null);
        public static readonly DependencyProperty TextWrappingProperty = DependencyProperty.Register("TextWrapping", typeof(TextWrapping), typeof(TextBox), new PropertyMetadata(TextWrapping.NoWrap));
        public static readonly DependencyProperty TextAlignmentProperty = DependencyProperty.Register("TextAlignment", typeof(TextAlignment), typeof(TextBox), new PropertyMetadata(TextAlignment.Left));
        public static readonly DependencyProperty SelectionForegroundProperty = DependencyProperty.Register("SelectionForeground", typeof(Brush), typeof(TextBox), null);
        public static readonly DependencyProperty SelectionBackgroundProperty = DependencyProperty.Register("SelectionBackground", typeof(Brush), typeof(TextBox), null);

        public string Text { get { return (string)GetValue(TextProperty); } set { SetValue(TextProperty, value ?? ""); } }
        public bool IsReadOnly { get { return (bool)GetValue(IsReadOnlyProperty); } set { SetValue(IsReadOnlyProperty, value); } }
        public InputScope InputScope { get { return (InputScope)GetValue(InputScopeProperty); } set { SetValue(InputScopeProperty, value); } }
        public int MaxLength { get { return (int)GetValue(MaxLengthProperty); } set { SetValue(MaxLengthProperty, value); } }
        public bool AcceptsReturn { get { return (bool)GetValue(AcceptsReturnProperty); } set { SetValue(AcceptsReturnProperty, value); } }
        public TextWrapping TextWrapping { get { return (TextWrapping)GetValue(TextWrappingProperty); } set { SetValue(TextWrappingProperty, value); } }
        public TextAlignment TextAlignment { get { return (TextAlignment)GetValue(TextAlignmentProperty); } set { SetValue(TextAlignmentProperty, value); } }
        public Brush SelectionForeground { get { return (Brush)GetValue(SelectionForegroundProperty); } set { SetValue(SelectionForegroundProperty, value); } }
        public Brush SelectionBackground { get { return (Brush)GetValue(SelectionBackgroundProperty); } set { SetValue(SelectionBackgroundProperty, value); } }
        public int SelectionStart { get; set; }
        public int SelectionLength { get; set; }
        public string SelectedText { get { return Text.Substring(Math.Min(SelectionStart, Text.Length), Math.Min(SelectionLength, Math.Max(0, Text.Length - SelectionStart))); } }
        public event TextChangedEventHandler TextChanged;
        public event RoutedEventHandler SelectionChanged;

        public void SelectAll() { Select(0, Text.Length); }

        public void Select(int start, int length)
        {
            SelectionStart = Math.Min(start, Text.Length); SelectionLength = Math.Min(length, Text.Length - SelectionStart);
            if (SelectionChanged != null) SelectionChanged(this, new RoutedEventArgs { OriginalSource = this });
        }

        void TextUpdated()
        {
            SelectionStart = Math.Min(SelectionStart, Text.Length); SelectionLength = Math.Min(SelectionLength, Text.Length - SelectionStart);
            if (TextChanged != null) TextChanged(this, new TextChangedEventArgs { OriginalSource = this });
        }

        // What the device's keyboard does: replaces the text as typing would (read-only boxes refuse).
        internal bool Type(string text)
        {
            if (IsReadOnly || !IsEnabled) return false;
            Text = MaxLength > 0 && text.Length > MaxLength ? text.Substring(0, MaxLength) : text;
            SelectionStart = Text.Length; SelectionLength = 0;
            return true;
        }

        protected override void OnLostFocus(RoutedEventArgs e)
        {
            var be = GetBindingExpression(TextProperty);
            if (be != null) be.LostFocus();
            base.OnLostFocus(e);
        }

        protected override void OnMouseLeftButtonUp(MouseButtonEventArgs e) { Focus(); }

        protected override Size MeasureOverride(Size availableSize)
        {
            var s = base.MeasureOverride(availableSize);
            if (TemplateRoot != null) return s;
            var p = Padding; var b = BorderThickness;
            return TextBlock.Estimate(Text.Length == 0 ? " " : Text, FontSize, TextWrapping == TextWrapping.Wrap, availableSize, new Thickness(p.Left + b.Left + 12, p.Top + b.Top + 6, p.Right + b.Right + 12, p.Bottom + b.Bottom + 6));
        }
    }
}
