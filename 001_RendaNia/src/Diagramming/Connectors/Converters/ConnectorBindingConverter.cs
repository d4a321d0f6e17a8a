/*
 * Turns a shape's position and size into its centre point, so a connector end can be bound to it
 * in one direction.
 */
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Data;

namespace RendaNia.Diagramming.Connectors.Converters
{
    public class ConnectorBindingConverter : IMultiValueConverter
    {
        /// <summary>
        /// Expects left, top, width and height in that order; for example, 10, 20, 100, 40 gives
        /// (10 + 50, 20 + 20) = (60, 40).
        /// </summary>
        public object Convert(object[] values, System.Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            double x1 = System.Convert.ToDouble(values[0]);
            double y1 = System.Convert.ToDouble(values[1]);

            double width = System.Convert.ToDouble(values[2]);
            double height = System.Convert.ToDouble(values[3]);

            return new Point((x1 + width / 2), (y1 + height / 2));
        }

        /// <summary>
        /// Converting back throws, so bindings using this converter must be one-way.
        /// </summary>
        public object[] ConvertBack(object value, System.Type[] targetTypes, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }

}
