using System;
using System.Windows;
using System.Windows.Media.Animation;

namespace Telvozo.MyFamilyTree
{
	/// <summary>
	/// Fades an element in whenever it becomes visible. While IgnoreFirstTime is set, the element
	/// appears at once instead, for instance when it comes back from a view that replaced it.
	/// Setting the property (to either value) turns the fading on for that element.
	/// </summary>
	public static class VisibilityAnimation
	{
		public static readonly DependencyProperty IgnoreFirstTimeProperty = DependencyProperty.RegisterAttached("IgnoreFirstTime", typeof(bool),
			typeof(VisibilityAnimation), new FrameworkPropertyMetadata(false, OnIgnoreFirstTimeChanged));

		private static readonly DependencyProperty IsHookedProperty = DependencyProperty.RegisterAttached("IsHooked", typeof(bool), typeof(VisibilityAnimation));

		public static bool GetIgnoreFirstTime(DependencyObject element)
		{
			return (bool)element.GetValue(IgnoreFirstTimeProperty);
		}

		public static void SetIgnoreFirstTime(DependencyObject element, bool value)
		{
			element.SetValue(IgnoreFirstTimeProperty, value);
			Hook(element as UIElement);
		}

		private static void OnIgnoreFirstTimeChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
			Hook(d as UIElement);
		}

		private static void Hook(UIElement element)
		{
			if (element == null || (bool)element.GetValue(IsHookedProperty))
				return;
			element.SetValue(IsHookedProperty, true);
			element.IsVisibleChanged += Element_IsVisibleChanged;
		}

		private static void Element_IsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
		{
			var element = (UIElement)sender;
			if (!element.IsVisible || GetIgnoreFirstTime(element))
				return;
			element.BeginAnimation(UIElement.OpacityProperty, new DoubleAnimation(0.0, 1.0, TimeSpan.FromMilliseconds(250)));
		}
	}
}
