/*
 * Measures text for AppKit fonts: line height comes from a newly created layout manager, and the
 * width of a single string comes from its bounding rectangle when drawn with that font.
 */
using System;
using Foundation;
using CoreGraphics;

namespace ScanCanvas.Canvas.Text
{
    public static class FontUtils
    {
        public static nfloat GetFontHeight(AppKit.NSFont font)
        {
            var layout = new AppKit.NSLayoutManager();

            return layout.DefaultLineHeightForFont(font);
        }

        public static nfloat GetFontWidth(string myString, AppKit.NSFont font)
        {
            NSString cocoaMyString = new NSString(myString);
            // float.MaxValue in both directions leaves the measurement unconstrained, so the width
            // is the string's natural width without wrapping.
            var range = new CoreGraphics.CGSize(float.MaxValue, float.MaxValue);
            var options = NSStringDrawingOptions.UsesLineFragmentOrigin;
            var attributes = new NSMutableDictionary();
            attributes.Add(AppKit.NSStringAttributeKey.Font, font);
            var rect = cocoaMyString.BoundingRectWithSize(range, options, attributes);
            return rect.Width;
        }
    }
}
