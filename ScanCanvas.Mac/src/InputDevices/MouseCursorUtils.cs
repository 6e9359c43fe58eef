/*
 * Converts between AppKit cursors and CursorTypes values in both directions. Cursors registered in
 * the global UserCursor are checked first. Otherwise a cursor is identified by comparing the raw
 * bitmap bytes of its image with snapshots of the standard AppKit cursors, taken once when the
 * class is initialised.
 */
using AppKit;
using Foundation;
using System;
using ScanCanvas.Global;
using ScanCanvas.Geometry;
using ScanCanvas.Canvas;

namespace ScanCanvas.InputDevices
{
    public static class MouseCursorUtils
    {
        /// <summary>
        /// Snapshots of the standard cursor images, used as comparison keys; any of them is null if
        /// that image has no bitmap representation.
        /// </summary>
        static NSData ArrowImage = ImageAsData(NSCursor.ArrowCursor.Image);

        static NSData CrosshairImage = ImageAsData(NSCursor.CrosshairCursor.Image);

        static NSData IBeamImage = ImageAsData(NSCursor.IBeamCursor.Image);

        static NSData OperationNotAllowedImage = ImageAsData(NSCursor.OperationNotAllowedCursor.Image);

        static NSData ResizeUpDownImage = ImageAsData(NSCursor.ResizeUpDownCursor.Image);

        static NSData ResizeLeftRightImage = ImageAsData(NSCursor.ResizeLeftRightCursor.Image);

        static NSData PointingHandImage = ImageAsData(NSCursor.PointingHandCursor.Image);

        static UserCursor UserCursor => Global.InputDevices.Mouse.UserCursor as UserCursor;

        /// <summary>
        /// Copies the raw bitmap bytes of the first representation, or returns null when the image,
        /// its representations or a bitmap representation is missing.
        /// </summary>
        static NSData ImageAsData(NSImage img)
        {
            if (img == null)
            {
                return null;
            }
            NSImageRep[] rep = img.Representations();
            if (rep == null || rep.Length < 1)
            {
                return null;
            }
            NSBitmapImageRep bmprep = rep[0] as NSBitmapImageRep;
            if (bmprep == null)
            {
                return null;
            }
            // Length is width × height × bits per pixel / 8 from the representation's Size, e.g.
            // 16 × 16 at 32 bits gives 1024 bytes.
            int length = (int)(bmprep.Size.Width * bmprep.Size.Height * bmprep.BitsPerPixel / 8f);
            return NSData.FromBytes(bmprep.BitmapData, (nuint)length);
        }

        static bool ImageIsEqual(NSData src, NSImage img)
        {
            return ImageIsEqual(src, ImageAsData(img));
        }

        static bool ImageIsEqual(NSData d1, NSData d2)
        {
            // A null on either side counts as unequal, so two missing images never match.
            if (d1 == null || d2 == null) { return false; }
            return d1.IsEqual(d2);
        }

        public static CursorTypes CursorToCursorType(NSCursor cursor)
        {
            // A registered user cursor whose name parses as a CursorTypes value wins over the
            // image comparison.
            CursorTypes? type = UserCursor.CursorToCursorType(cursor);
            if (type.HasValue)
            {
                return type.Value;
            }
            NSData img = ImageAsData(cursor?.Image);
            if (img == null)
            {
                return CursorTypes.None;
            }
            else if (ImageIsEqual(img, CrosshairImage))
            {
                return CursorTypes.Crosshair;
            }
            else if (ImageIsEqual(img, IBeamImage))
            {
                return CursorTypes.IBeam;
            }
            else if (ImageIsEqual(img, OperationNotAllowedImage))
            {
                return CursorTypes.OperationNotAllowed;
            }
            else if (ImageIsEqual(img, ResizeUpDownImage))
            {
                return CursorTypes.ResizeUpDown;
            }
            else if (ImageIsEqual(img, ResizeLeftRightImage))
            {
                return CursorTypes.ResizeLeftRight;
            }
            else if (ImageIsEqual(img, ArrowImage))
            {
                return CursorTypes.Arrow;
            }
            else if (ImageIsEqual(img, PointingHandImage))
            {
                return CursorTypes.PointingHand;
            }
            else
            {
                return CursorTypes.None;
            }
        }

        /// <summary>
        /// Registered user cursors for the type come first; None maps to no cursor, and values
        /// without a case fall back to the arrow.
        /// </summary>
        public static NSCursor CursorTypeToCursor(CursorTypes type)
        {
            NSCursor cursor = UserCursor.GetCursor(type) as NSCursor;
            if (cursor != null)
            {
                return cursor;
            }
            switch (type)
            {
                case CursorTypes.None:
                    return null;
                case CursorTypes.Crosshair:
                    return NSCursor.CrosshairCursor;
                case CursorTypes.IBeam:
                    return NSCursor.IBeamCursor;
                case CursorTypes.OperationNotAllowed:
                    return NSCursor.OperationNotAllowedCursor;
                case CursorTypes.ResizeUpDown:
                    return NSCursor.ResizeUpDownCursor;
                case CursorTypes.ResizeLeftRight:
                    return NSCursor.ResizeLeftRightCursor;
                case CursorTypes.PointingHand:
                    return NSCursor.PointingHandCursor;
                default:
                    return NSCursor.ArrowCursor;
            }
        }
    }
}
