/*
 * A templated control for a progress dialog: it exposes text, visibility and range properties for
 * its template to bind to, and raises CancelClick when the template's cancel button is clicked.
 * The static constructor points the default style key at this type, so a theme style for
 * ProgressDialogView has to supply the template. Setting SubLabelText also drives
 * SubLabelVisibile, and OnApplyTemplate requires a button part named PART_ButtonCancel.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;

namespace EvbeZa.Progress
{
	public class ProgressDialogView : Control
	{
		#region Dependency Properties

		/// <summary>
		/// With the empty default no change callback runs, and the false default of
		/// SubLabelVisibile already matches an empty text.
		/// </summary>
		public static readonly DependencyProperty SubLabelTextProperty = DependencyProperty.Register(nameof(SubLabelText), typeof(string), typeof(ProgressDialogView),
			new PropertyMetadata("", OnSubLabelTextChanged));

		public static readonly DependencyProperty TitleLabelTextProperty = DependencyProperty.Register(nameof(TitleLabelText), typeof(string), typeof(ProgressDialogView),
			new PropertyMetadata(""));
		
		public static readonly DependencyProperty SubLabelVisibileProperty = DependencyProperty.Register(nameof(SubLabelVisibile), typeof(bool), typeof(ProgressDialogView),
			new PropertyMetadata(false));

		public static readonly DependencyProperty CancelButtonVisibileProperty = DependencyProperty.Register(nameof(CancelButtonVisibile), typeof(bool), typeof(ProgressDialogView),
			new PropertyMetadata(false));

		public static readonly DependencyProperty CancelButtonActiveProperty = DependencyProperty.Register(nameof(CancelButtonActive), typeof(bool), typeof(ProgressDialogView),
			new PropertyMetadata(true));

		/// <summary>
		/// Minimum 0, Maximum 100 and value 0 by default; the three are not coerced against each
		/// other here.
		/// </summary>
		public static readonly DependencyProperty MinimumProperty = DependencyProperty.Register(nameof(Minimum), typeof(double), typeof(ProgressDialogView),
			new PropertyMetadata(0.0));

		public static readonly DependencyProperty MaximumProperty = DependencyProperty.Register(nameof(Maximum), typeof(double), typeof(ProgressDialogView),
			new PropertyMetadata(100.0));

		public static readonly DependencyProperty ProgressValueProperty = DependencyProperty.Register(nameof(ProgressValue), typeof(double), typeof(ProgressDialogView),
			new PropertyMetadata(0.0));

		public static readonly DependencyProperty IsIndeterminateProperty = DependencyProperty.Register(nameof(IsIndeterminate), typeof(bool), typeof(ProgressDialogView),
			new PropertyMetadata(false));
		#endregion

		/// <summary>
		/// Raised from the template's cancel button click, with this control as sender and empty
		/// event args.
		/// </summary>
		public event EventHandler CancelClick;

		public string SubLabelText
		{
			get { return (string)GetValue(SubLabelTextProperty); }
			set { SetValue(SubLabelTextProperty, value); }
		}
		/// <summary>
		/// Shows the sub label only for a non-empty text: "Copying" sets it true, while "" or null
		/// sets it false. A direct set of SubLabelVisibile holds until the text changes again.
		/// </summary>
		private static void OnSubLabelTextChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
			d.SetValue(SubLabelVisibileProperty, !String.IsNullOrEmpty((string)e.NewValue));
		}

		public string TitleLabelText
		{
			get { return (string)GetValue(TitleLabelTextProperty); }
			set { SetValue(TitleLabelTextProperty, value); }
		}

		public bool SubLabelVisibile
		{
			get { return (bool)GetValue(SubLabelVisibileProperty); }
			set { SetValue(SubLabelVisibileProperty, value); }
		}

		public bool CancelButtonVisibile
		{
			get { return (bool)GetValue(CancelButtonVisibileProperty); }
			set { SetValue(CancelButtonVisibileProperty, value); }
		}

		public bool CancelButtonActive
		{
			get { return (bool)GetValue(CancelButtonActiveProperty); }
			set { SetValue(CancelButtonActiveProperty, value); }
		}

		public double Minimum
		{
			get { return (double)GetValue(MinimumProperty); }
			set { SetValue(MinimumProperty, value); }
		}

		public double Maximum
		{
			get { return (double)GetValue(MaximumProperty); }
			set { SetValue(MaximumProperty, value); }
		}

		public double ProgressValue
		{
			get { return (double)GetValue(ProgressValueProperty); }
			set { SetValue(ProgressValueProperty, value); }
		}

		public bool IsIndeterminate
		{
			get { return (bool)GetValue(IsIndeterminateProperty); }
			set { SetValue(IsIndeterminateProperty, value); }
		}

		static ProgressDialogView()
		{
			FrameworkElement.DefaultStyleKeyProperty.OverrideMetadata(typeof(ProgressDialogView), new FrameworkPropertyMetadata(typeof(ProgressDialogView)));
		}

		public override void OnApplyTemplate()
		{
			base.OnApplyTemplate();
			// FindName gives null when no element has that name, which leads to the exception
			// below; an element of another type makes the cast throw instead.
			ButtonBase cancelButton = (ButtonBase)Template.FindName("PART_ButtonCancel", this);
			if(cancelButton == null)
			{
				throw new NullReferenceException("Cancel Button is null, make sure the template contains a Button with the Name PART_ButtonCancel");
			}
			// Subscribed on each template application, so the button of a newly applied template
			// is wired as well.
			cancelButton.Click += CancelButton_Click;
		}

		private void CancelButton_Click(object sender, RoutedEventArgs e)
		{
			CancelClick?.Invoke(this, new EventArgs());
		}
	}
}
