/*
 * Builds the drawing data shown for a free form in the project list: its original fill and stroke
 * colours as strings, its path converted to a native geometry, and a fixed thin stroke width for
 * thumbnails.
 */
using TORMENEX.Core.Model;
using RenveLor.Core.Services;
using ScanCanvas;
using ScanCanvas.Misc;
using System.Windows.Media;
using Color = ScanCanvas.Misc.Color;

namespace RenveLor.Wpf.Services
{
	/// <summary>
	/// ScanCanvasの情報からプロジェクトリストで使用するパスデータを取得
	/// </summary>
	internal class PathDataService : IPathDataService
	{
		/// <summary>
		/// サムネイル用の塗りの線の太さ
		/// </summary>
		private const double ThumbnailStrokeWidth = 0.4;

		/// <summary>
		/// 指定したフリーフォームからプロジェクトリストで使用するパスデータを取得
		/// </summary>
		/// <param name="freeform"></param>
		/// <returns></returns>
		public DrawingPath GetPathData(IFreeForm freeform)
		{
			//塗りの色を取得
			var fillColor = Color.FromInt(freeform.OriginalFillColor).ToString();

			//線の色を取得
			var strokeColor = Color.FromInt(freeform.OriginalStrokeColor).ToString();

			// The free form's path data is converted into a native path geometry for the
			// thumbnail.
			var path = Util.ToNativePathGeometry(freeform.GetPathData());

			return new DrawingPath(fillColor, strokeColor, ThumbnailStrokeWidth, path);
		}
	}
}
