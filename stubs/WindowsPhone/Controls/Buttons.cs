// Stand-in for Silverlight's ButtonBase, Button, ToggleButton, CheckBox and TextBox.
using System;
using System.Windows.Data;
using System.Windows.Input;
using System.Windows.Media;

namespace System.Windows.Controls.Primitives
{
    public abstract partial class ButtonBase : ContentControl
    {
        public event RoutedEventHandler Click;

        protected virtual void OnClick() { if (Click != null) Click(this, new RoutedEventArgs()); }

        // A press takes the focus, so a TextBox being edited loses it first.
        protected override void OnMouseLeftButtonDown(MouseButtonEventArgs e) { if (IsEnabled) Focus(); }

        /// <summary>
        /// Any enabled left-button release clicks here, even with no press before it. Silverlight's
        /// ButtonBase, with its default Release click mode, captures the mouse on the press and
        /// clicks only if the button is still pressed when the button is released.
        /// </summary>
        protected override void OnMouseLeftButtonUp(MouseButtonEventArgs e)
        {
            if (!IsEnabled) return;
            e.Handled = true;
            OnClick();
        }
    }

    public partial class ToggleButton : ButtonBase
    {
        public static readonly DependencyProperty IsCheckedProperty = DependencyProperty.Register("IsChecked", typeof(bool?), typeof(ToggleButton), new PropertyMetadata(false));
        public bool? IsChecked { get { return (bool?)GetValue(IsCheckedProperty); } set { SetValue(IsCheckedProperty, value); } }

        /// <summary>
        /// IsChecked only switches between true and false here, and null becomes true.
        /// Silverlight's ToggleButton turns null into false, and with IsThreeState it turns true
        /// into null.
        /// </summary>
        protected override void OnClick()
        {
            IsChecked = IsChecked != true;
            base.OnClick();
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

        public string Text { get { return (string)GetValue(TextProperty) ?? ""; } set { SetValue(TextProperty, value ?? ""); } }
        public bool IsReadOnly { get { return (bool)GetValue(IsReadOnlyProperty); } set { SetValue(IsReadOnlyProperty, value); } }
        public InputScope InputScope { get { return (InputScope)GetValue(InputScopeProperty); } set { SetValue(InputScopeProperty, value); } }
        public int SelectionStart { get; set; }
        public int SelectionLength { get; set; }
        public event TextChangedEventHandler TextChanged;

        public void SelectAll() { SelectionStart = 0; SelectionLength = Text.Length; }

        void TextUpdated()
        {
            SelectionStart = Math.Min(SelectionStart, Text.Length); SelectionLength = Math.Min(SelectionLength, Text.Length - SelectionStart);
            if (TextChanged != null) TextChanged(this, new TextChangedEventArgs());
        }

        // What the device's keyboard does: replaces the text as typing would (read-only boxes refuse).
        internal bool Type(string text)
        {
            if (IsReadOnly || !IsEnabled) return false;
            Text = text;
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
            return TextBlock.Estimate(Text.Length == 0 ? " " : Text, FontSize, false, availableSize, new Thickness(p.Left + b.Left + 12, p.Top + b.Top + 6, p.Right + b.Right + 12, p.Bottom + b.Bottom + 6));
        }
    }
}
