/*
 * Holds an image, a caption and any payload object for one dropdown entry. All three must be set
 * when it is created.
 */
using Microsoft.Maui.Controls;
using Spinner.MAUI;

namespace BradeZo.Example;

/// <summary>Pozycja listy rozwijanej aplikacji.</summary>
public sealed class SpinnerItem : ISpinnerItem
{
    public required ImageSource ImageSource { get; set; }
    public required string Text { get; set; }
    public required object Item { get; set; }
}
