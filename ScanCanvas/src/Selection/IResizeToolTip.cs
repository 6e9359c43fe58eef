/*
 * Resize tooltip whose text is added as Func<string> delegates rather than fixed strings.
 * Visibility and colors are settable, and Clear, Show, Update and Remove manage it.
 */
namespace ScanCanvas.Selection
{
    using System;

    public interface IResizeToolTip
    {
        bool IsVisible { get; set; }

        long Background { get; set; }

        long Foreground { get; set; }

        void AddText(Func<string> text);

        void Clear();

        void Show();

        void Update();

        void Remove();
    }
}
