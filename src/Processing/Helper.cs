/*
 * Parses doubles with NumberStyles.Any and the invariant culture, so '.' is the decimal point. The
 * TextBox overload also colors the text white on success and red on failure to show whether the
 * input is valid.
 */
using System;
using System.Linq;
using System.Windows.Controls;
using System.Globalization;
using System.Windows.Media;

namespace ComplexAlloysVisualisation
{
    public static class Helper
    {
        public static bool TryParseDouble(this TextBox textbox, out double value)
        {
            if(Double.TryParse(textbox.Text, NumberStyles.Any,CultureInfo.InvariantCulture ,out value))
            {
                textbox.Foreground = Brushes.White;
                return true;
            } else 
            {
                textbox.Foreground = Brushes.Red;
                return false;
            }
        }

        /// <summary>
        /// Same parsing as the TextBox overload, without changing any control.
        /// </summary>
        public static bool TryParseDouble(this String text, out double value)
        {
            if (Double.TryParse(text, NumberStyles.Any, CultureInfo.InvariantCulture, out value))
            {
                return true;
            }
            else
            {
                return false;
            }
        }
    }
}
