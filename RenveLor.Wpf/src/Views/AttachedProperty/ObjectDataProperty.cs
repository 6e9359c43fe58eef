/*
 * Attaches an ObjectData to a content control and fills that control with a thumbnail drawn from
 * the data. When the value changes, the build is queued on the dispatcher at Loaded priority. The
 * object's category then decides the result: either a stretched Path built from its path markup
 * and colors, or a Rectangle filled with a Drawing made from a vector image file or from parsed
 * SVG path data. Drawings are cached per ObjectData in a static dictionary, so each object is
 * converted once and later thumbnails wrap the cached drawing in a new brush.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Shapes;
using System.Windows.Threading;

using TORMENEX.CustomControls;

using RenveLor.Core.DisplayObjects;

using ScanCanvas;
using ScanCanvas.Figure.Svg;
using ScanCanvas.Geometry;

namespace RenveLor.Wpf.Views.AttachedProperty
{

	public class ObjectDataProperty
	{
		public static readonly DependencyProperty ObjectDataPropertyProperty =
			DependencyProperty.RegisterAttached(nameof(ObjectDataProperty), typeof(ObjectData), typeof(ObjectDataProperty), new PropertyMetadata(null, new PropertyChangedCallback(PropertyChanged)));

		/// <summary>
		/// Static and shared by every control; entries are only added here, so a drawing built once
		/// is reused for the same ObjectData key.
		/// </summary>
		private static Dictionary<ObjectData, Drawing> ObjectDataThumbnailDrawingMap = new Dictionary<ObjectData, Drawing>();
		[AttachedPropertyBrowsableForType(typeof(Border))]
		public static ObjectData GetObjectDataProperty(DependencyObject obj)
		{
			return (ObjectData)obj.GetValue(ObjectDataPropertyProperty);
		}

		[AttachedPropertyBrowsableForType(typeof(Border))]
		public static void SetObjectDataProperty(DependencyObject obj, ObjectData value)
		{
			obj.SetValue(ObjectDataPropertyProperty, value);
		}

#region 参考コード①
		/// <summary>
		/// Line, rectangle, ellipse and polygon become a Path. Vector images and virtual boards
		/// come from the thumbnail file. Borders and T/I stamps use SvgData with the object's own
		/// colors, and circle stamps use the colors inside the SVG. Bitmap stamps use the file when
		/// a thumbnail path exists and SvgData otherwise. Any other category returns null, which
		/// leaves the control empty.
		/// </summary>
		private static FrameworkElement GetThumbnail(ObjectData objectData)
		{
			switch(objectData.ObjectCategoryId)
			{
				case (int)ObjectCategoryID.Line:
				case (int)ObjectCategoryID.Rectangle:
				case (int)ObjectCategoryID.Ellipse:
				case (int)ObjectCategoryID.Polygon:
					return CreateSinglePathContent(objectData);
				case (int)ObjectCategoryID.VectorImage:
				case (int)ObjectCategoryID.VirtualBoard:
					return GetThumbnail(objectData, CreateVectorImageDrawing);
				case (int)ObjectCategoryID.Border:
				case (int)ObjectCategoryID.StampT:
				case (int)ObjectCategoryID.StampI:
					return GetThumbnail(objectData, o => CreateMultiPathDrawing(o));
				case (int)ObjectCategoryID.StampCircle:
					return GetThumbnail(objectData, o => CreateMultiPathDrawing(o, true));
				case (int)ObjectCategoryID.BitmapStamp:
					if(string.IsNullOrEmpty(objectData.ThumbnailFilePath))
					{
						return GetThumbnail(objectData, o => CreateMultiPathDrawing(o));
					}
					return GetThumbnail(objectData, CreateVectorImageDrawing);
			}
			return null;
		}

		private static void PropertyChanged(DependencyObject s, DependencyPropertyChangedEventArgs e)
		{
			var control = s as ContentControl;
			var objectData = e.NewValue as ObjectData;
			//canvasの座標系と合わせるため,一度bindしておいたdataを読み直す必要がある.dispatcherで次のサイクルに処理を回すとどうにかなる
			Dispatcher.CurrentDispatcher.BeginInvoke(DispatcherPriority.Loaded, new Action(() =>
			{
				// A null value clears the content; otherwise the thumbnail is built from the value
				// captured when the change happened.
				control.Content = objectData == null ? null : GetThumbnail(objectData);
			}));
		}

		/// <summary>
		/// The Uniform stretch keeps the aspect ratio, so a 200×100 drawing in a 50×50 rectangle
		/// fills 50×25.
		/// </summary>
		private static FrameworkElement GetThumbnail(ObjectData objectData, Func<ObjectData, Drawing> f)
		{
			if(!ObjectDataThumbnailDrawingMap.ContainsKey(objectData))
			{
				ObjectDataThumbnailDrawingMap[objectData] = f(objectData);
			}
			// A new brush on each call lets several controls show the same cached drawing at their
			// own sizes.
			var brush = new DrawingBrush(ObjectDataThumbnailDrawingMap[objectData])
			{
				Stretch = Stretch.Uniform,
			};
			return new Rectangle()
			{
				Width = objectData.ThumbnailWidth,
				Height = objectData.ThumbnailHeight,
				Fill = brush,
			};
		}

		/// <summary>
		/// VectorImage loads the file, its content is taken as a Viewbox, and that visual tree is
		/// flattened into a Drawing.
		/// </summary>
		private static Drawing CreateVectorImageDrawing(ObjectData objectData)
		{
			var visual = new VectorImage()
			{
				Source = objectData.ThumbnailFilePath
			}
			.Content as Viewbox;
			return ConvertVisualToDrawing(visual);
		}

		//主にVectorImage用
		private static Drawing ConvertVisualToDrawing(Visual visual)
		{
			// Unwraps the Viewbox so that the canvas or path inside it is converted.
			if(visual is Viewbox viewbox)
			{
				visual = viewbox.Child;
			}
			// Each canvas child is converted recursively into one DrawingGroup, so nested canvases
			// give nested groups.
			if(visual is Canvas canvas)
			{
				return new DrawingGroup()
				{
					Children = new DrawingCollection(canvas.Children.OfType<UIElement>().Select(v => ConvertVisualToDrawing(v))),
				};
			}
			// Copies the fill and every stroke setting onto the drawing's pen; a missing fill
			// becomes transparent.
			if(visual is Path path)
			{
				return new GeometryDrawing()
				{
					Geometry = path.Data,
					Brush = path.Fill ?? Brushes.Transparent,
					Pen = new Pen()
					{
						Brush = path.Stroke,
						Thickness = path.StrokeThickness,
						StartLineCap = path.StrokeStartLineCap,
						EndLineCap = path.StrokeEndLineCap,
						DashCap = path.StrokeDashCap,
						DashStyle = new DashStyle(path.StrokeDashArray, path.StrokeDashOffset),
						LineJoin = path.StrokeLineJoin,
						MiterLimit = path.StrokeMiterLimit,
					}
				};
			}
			// Any other element adds an empty drawing that shows nothing.
			return new GeometryDrawing();
		}

#endregion

#region 参考コード②(Line,Rectangle,Ellipse,Polygon用)
		//Line,Rectangle,Ellipse,Polygon用
		private static FrameworkElement CreateSinglePathContent(ObjectData objectData)
		{
			// Geometry.Parse reads path markup from Data. Colors are strings such as "#FF0000" or
			// "Red", and a null color leaves that fill or stroke unset.
			var path = new Path()
			{
				Width = objectData.ThumbnailWidth,
				Height = objectData.ThumbnailHeight,
				Data = Geometry.Parse(objectData.Data),
				Fill = objectData.Fill == null ? null : new SolidColorBrush((Color)ColorConverter.ConvertFromString(objectData.Fill)),
				Stretch = Stretch.Uniform,
				Stroke = objectData.Stroke == null ? null : new SolidColorBrush((Color)ColorConverter.ConvertFromString(objectData.Stroke)),
				StrokeThickness = objectData.StrokeWidth,
			};
			return path;
		}
#endregion

#region 参考コード③(Border,Stamp用)
		//Border,Stamp用
		private static Drawing CreateMultiPathDrawing(ObjectData objectData, bool shouldUseSVGProperty = false)
		{
			// Parses the SVG and flattens its groups, then builds one GeometryDrawing per path,
			// all collected in a single group.
			var svg = SvgParser.ParseXml(objectData.SvgData).PathDataList.Ungroup();
			var drawingGroup = new DrawingGroup();
			// The join style is converted once and shared by every path.
			var lineJoin = objectData.StrokeLineJoin.ToEnum<PenLineJoin>();
			foreach(var e in svg)
			{
				var svgData = (SvgPathData)e;
				var drawing = new GeometryDrawing();
				Brush strokeBrush;
				// Circle stamps keep each path's own SVG fill and stroke; the other categories
				// paint every path with the object's colors.
				if(shouldUseSVGProperty)
				{
					drawing.Brush = svgData.Fill.Color.ToBrush();
					strokeBrush = svgData.Stroke.Color.ToBrush();
				}
				else
				{
					var colorConverter = new ColorConverter();
					drawing.Brush = objectData.Fill == null ? null : new SolidColorBrush((Color)colorConverter.ConvertFrom(objectData.Fill));
					strokeBrush = objectData.Stroke == null ? null : new SolidColorBrush((Color)colorConverter.ConvertFrom(objectData.Stroke));
				}
				drawing.Pen = new Pen()
				{
					Brush = strokeBrush,
					Thickness = objectData.StrokeWidth.SCToPixel()
				};
				// A fixed miter limit of 4 applies whatever the object data says.
				drawing.Pen.MiterLimit = 4;
				drawing.Pen.LineJoin = lineJoin;
				drawing.Geometry = svgData.Segments.ToNativePathGeometry();
				drawingGroup.Children.Add(drawing);
			}
			return drawingGroup;
		}
#endregion
	}
}
