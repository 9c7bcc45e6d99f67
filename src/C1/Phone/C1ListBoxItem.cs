using System;
using System.Globalization;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Ink;
using System.Windows.Media.Animation;

namespace C1.Phone
{
	/// <summary>
	/// Represents an item in a C1ListBox.
	/// </summary>
	[TemplateVisualState(Name = "Disabled", GroupName = "CommonStates")]
	[TemplateVisualState(Name = "Normal", GroupName = "CommonStates")]
	[TemplateVisualState(Name = "Preview", GroupName = "PreviewStates")]
	[TemplateVisualState(Name = "Full", GroupName = "PreviewStates")]
	public class C1ListBoxItem : ContentControl
	{
		/// <summary>
		/// Identifies the <see cref="State"/> dependency property.
		/// </summary>
		public static readonly DependencyProperty StateProperty =
			DependencyProperty.Register(
			"State",
			typeof(C1ListBoxItemState),
			typeof(C1ListBoxItem),
			new PropertyMetadata(C1ListBoxItemState.Full, OnStatePropertyChanged));


		/// <summary>
		/// Identifies the <see cref="PreviewContent"/> dependency property.
		/// </summary>
		public static readonly DependencyProperty PreviewContentProperty =
			DependencyProperty.Register("PreviewContent", typeof(object), typeof(C1ListBoxItem), null);

		/// <summary>
		/// Identifies the <see cref="PreviewContentTemplate"/> dependency property.
		/// </summary>
		public static readonly DependencyProperty PreviewContentTemplateProperty =
			DependencyProperty.Register(
			"PreviewContentTemplate", typeof(DataTemplate), typeof(C1ListBoxItem), null);

		internal bool _isLoaded;

		#region public
		internal bool IsPrepared { get; set; }
		/// <summary>
		/// Changes the Preview state
		/// </summary>
		/// <param name="useTransitions">Whether to use transitions.</param>
		protected void ChangeVisualStatePreview(bool useTransitions)
		{
			// Only Preview and Full map to visual states; any other State value leaves the
			// PreviewStates group unchanged.
			if (State == C1ListBoxItemState.Preview)
				VisualStateHelper.GoToState(this, "Preview", useTransitions);
			if (State == C1ListBoxItemState.Full)
				VisualStateHelper.GoToState(this, "Full", useTransitions);
		}
		/// <summary>
		/// Changes the Common state
		/// </summary>
		/// <param name="useTransitions">Whether to use transitions.</param>
		protected void ChangeVisualStateCommon(bool useTransitions)
		{				
			// Exactly one CommonStates state is chosen, and IsEnabled alone decides which.
			if (IsEnabled) VisualStateHelper.GoToState(this, "Normal", useTransitions);
			if (!IsEnabled) 
				VisualStateHelper.GoToState(this, "Disabled", useTransitions);
		}

		/// <summary>
		/// Gets or sets the state of the item.
		/// </summary>
		public C1ListBoxItemState State
		{
			get { return (C1ListBoxItemState)GetValue(StateProperty); }
			set { SetValue(StateProperty, value); }
		}

		private static void OnStatePropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
			var o = d as C1ListBoxItem;
			// State changes animate, and only the PreviewStates group is updated; the CommonStates
			// group is left as it is.
			o.ChangeVisualStatePreview(true);
		}

		/// <summary>
		/// Gets or sets the content of the preview state.
		/// </summary>
		public object PreviewContent
		{
			get { return GetValue(PreviewContentProperty); }
			set { SetValue(PreviewContentProperty, value); }
		}

		/// <summary>
		/// Gets or sets the DataTemplate for the preview content.
		/// </summary>
		public DataTemplate PreviewContentTemplate
		{
			get { return (DataTemplate)GetValue(PreviewContentTemplateProperty); }
			set { SetValue(PreviewContentTemplateProperty, value); }
		}
		/// <summary>
		/// Creates a new instance of the C1ListBoxItem class.
		/// </summary>
		public C1ListBoxItem()
		{
			DefaultStyleKey = typeof(C1ListBoxItem);
			// Loaded sets both state groups without transitions, so the item first appears in its
			// current state instead of animating into it.
			Loaded += (a, b) =>
			{
				ChangeVisualStatePreview(false);
				ChangeVisualStateCommon(false);
			};
			// Enabled changes animate, and only the CommonStates group is updated.
			IsEnabledChanged += (s, a) => ChangeVisualStateCommon(true);
		}
		/// <summary>
		/// Applies the control's template.
		/// </summary>
		public override void OnApplyTemplate()
		{

			string uninitializedParts = String.Empty;
			base.OnApplyTemplate();
			// This marks the template as applied; it goes back to false whenever
			// uninitializedParts lists any part names.
			_isLoaded = true;
			if (!String.IsNullOrEmpty(uninitializedParts))
			{
				_isLoaded = false;
				if (Template == null)
					return;
				// Outside design mode, a template with listed parts throws. In the designer the
				// method returns quietly so the item can still render.
				if (!PlatformIndependent.IsInDesignMode(this))
					throw new InvalidOperationException(string.Format(CultureInfo.InvariantCulture, "Template cannot be applied to C1ListBoxItem.\nDetails: {0}", uninitializedParts));
				return;
			}
			// States are set without transitions here, because a freshly applied template has no
			// earlier state to animate from.
			ChangeVisualStatePreview(false);
			ChangeVisualStateCommon(false);
		}
		#endregion
	}
}
