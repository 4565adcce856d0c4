/*
 * Defines a list view whose look comes from a theme style found by a component resource key, and
 * carries an item container style, an item template and an item width and height for that style to
 * bind to. The four properties reuse the registrations of ItemsControl and WrapPanel through
 * AddOwner, so they share those registrations and their metadata.
 */
using System.Windows;
using System.Windows.Controls;

namespace EvbeZa.ItemPresenters
{
	/// <summary>
	/// This view shows every item in just one wrap panel
	/// </summary>
	public class PlainView : ViewBase
	{
		public Style ItemContainerStyle
		{
			get { return (Style)GetValue(ItemContainerStyleProperty); }
			set { SetValue(ItemContainerStyleProperty, value); }
		}

		public DataTemplate ItemTemplate
		{
			get { return (DataTemplate)GetValue(ItemTemplateProperty); }
			set { SetValue(ItemTemplateProperty, value); }
		}
		public double ItemWidth
		{
			get { return (double)GetValue(ItemWidthProperty); }
			set { SetValue(ItemWidthProperty, value); }
		}

		public double ItemHeight
		{
			get { return (double)GetValue(ItemHeightProperty); }
			set { SetValue(ItemHeightProperty, value); }
		}



		public static readonly DependencyProperty ItemContainerStyleProperty = ItemsControl.ItemContainerStyleProperty.AddOwner(typeof(PlainView));
		public static readonly DependencyProperty ItemTemplateProperty = ItemsControl.ItemTemplateProperty.AddOwner(typeof(PlainView));
		public static readonly DependencyProperty ItemWidthProperty = WrapPanel.ItemWidthProperty.AddOwner(typeof(PlainView));
		public static readonly DependencyProperty ItemHeightProperty = WrapPanel.ItemHeightProperty.AddOwner(typeof(PlainView));

		/// <summary>
		/// The key is built from the runtime type, so a subclass looks up a style under its own
		/// type with the same key name rather than under PlainView.
		/// </summary>
		protected override object DefaultStyleKey
		{
			get { return new System.Windows.ComponentResourceKey(this.GetType(), "PlainViewStyleKey"); }
		}
	}
}
