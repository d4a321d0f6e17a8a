using System;
using System.Globalization;
using System.Windows;
using System.Windows.Data;

namespace App
{
    /// <summary>
    /// IMultiValueConverter to transform inputs for ConnectorShape
    /// </summary>
    public class PointOffsetConverter : IMultiValueConverter
    {
        #region Interface implementations

        // Public Interface methods.

        /// <summary>
        /// Converts source values to a value for the binding target.
        /// </summary>
        /// <param name="values">The array of values that the source bindings in the MultiBinding produces.</param>
        /// <param name="targetType">The type of the binding target property.</param>
        /// <param name="parameter">The converter parameter to use.</param>
        /// <param name="culture">The culture to use in the converter.</param>
        /// <returns>A converted value.If the method returns null, the valid null value is used.</returns>
        public object Convert(
            object[] values,
            Type targetType,
            object parameter,
            CultureInfo culture)
        {
            // Only values[4] through values[7] are read, so the MultiBinding must supply at least
            // eight values. Each of these four must be a boxed double, or the cast throws. For
            // example, 100, 50, 40 and 20 give the point (120, 60).
            double leftBounds = (Double)values[4];
            double topBounds = (Double)values[5];
            double RectHeight = (Double)values[6];
            double RectWidth = (Double)values[7];
            
            return new Point(leftBounds + RectHeight / 2, topBounds + RectWidth / 2);
        }

        /// <summary>
        /// Converts a binding target value to the source binding values.
        /// </summary>
        /// <param name="value">The value that the binding target produces.</param>
        /// <param name="targetTypes">The array of types to convert to. The array length indicates the number and types of values that are suggested for the method to return.</param>
        /// <param name="parameter">The converter parameter to use.</param>
        /// <param name="culture">The culture to use in the converter.</param>
        /// <returns>An array of values that have been converted from the target value back to the source values.</returns>
        public object[] ConvertBack(
            object value,
            Type[] targetTypes,
            object parameter,
            CultureInfo culture)
        {
            // The converter is one-way only, so binding back to the sources always throws.
            throw new NotSupportedException();
        }

        #endregion
    }
}
