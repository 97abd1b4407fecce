/*
 * WPF control whose static constructor sets its default style key to its own type.
 */
#nullable disable

using System.Windows;
using System.Windows.Controls;

namespace OffRoadModel
{
    public class CustomControl1 : Control
    {
        static CustomControl1()
        {
            DefaultStyleKeyProperty.OverrideMetadata(typeof(CustomControl1), new FrameworkPropertyMetadata(typeof(CustomControl1)));
        }
    }
}
