/*
 * Chooses a cell template by reflection. It reads the property named by PropertyToEvaluate from
 * the bound item and returns IndeterminateTemplate when that value's text equals
 * PropertyValueToChange exactly; otherwise, and for a null item, it returns DefaultTemplate.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Reflection;


namespace TFTPServer.UI
{
	public class ProgressCellTemplateSelector : DataTemplateSelector
	{
		public DataTemplate DefaultTemplate { get; set; }
		
		public DataTemplate IndeterminateTemplate { get; set; }
		
		public string PropertyToEvaluate { get; set; }

		public string PropertyValueToChange { get; set; }
		
		public override DataTemplate SelectTemplate(object item, DependencyObject container)
		{
			if (item == null)
			{
				return DefaultTemplate;
			}

			Type type = item.GetType();
			// GetProperty looks up a public instance property by name, so PropertyToEvaluate must
			// name one on every bound item's type.
			PropertyInfo property = type.GetProperty(PropertyToEvaluate);            

			// A property value of null matches no text, so it gets the default template.
			if (property.GetValue(item, null)?.ToString() == PropertyValueToChange)
			{
				return IndeterminateTemplate;
			}
			else
			{
				return DefaultTemplate;
			}
		}
	}
}
