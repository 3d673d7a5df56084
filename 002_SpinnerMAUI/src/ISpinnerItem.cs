/*
 * Defines an interface that pairs an image source and display text with an arbitrary object.
 */
using Microsoft.Maui.Controls;

namespace Spinner.MAUI
{
    public interface ISpinnerItem
    {
        ImageSource ImageSource { set; get; }
        string Text { set; get; }
        object Item { get; set; }
    }
}
