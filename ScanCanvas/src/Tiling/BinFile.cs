using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace ScanCanvas.Tiling
{
	/// <summary>
	/// Binary File
	/// </summary>
	public static class BinFile
	{
		/// <summary>
		/// Fileヘッダー
		/// </summary>
		/// <param name="thumbnailData">Thumbnail画像データ</param>
		/// <param name="isRoll">ロールのタイルセット ロール：True カット：False</param>
		/// <returns>バイナリFileヘッダー</returns>
		public static byte[] Create(byte[] thumbnailData, bool isRoll)
		{
			// The header is built in order: signature, 4-byte type, 12 zero bytes, 11 setting
			// bytes, 4-byte preview length, preview bytes, then the config marker; readers rely on
			// these fixed offsets.
			List<byte> header = new List<byte>();

			// 0x0 - 0x7	"#BIN0100"
			header.AddRange(Encoding.UTF8.GetBytes("#BIN0100"));

			//	Thumbnail file type. 1 = Tile Set AS Only Cut, 3 = Tile Set AS Roll
			header.AddRange(BitConverter.GetBytes(isRoll ? 3 : 1));

			//	12 bytes of 0
			header.AddRange(Enumerable.Repeat((byte)0x00, 12));

			//	A, B, C の設定 (各3バイト) と予約領域
			header.AddRange(new byte[] {
				0x01, 0x20, 0x00,
				0x01, 0x20, 0x00,
				0x01, 0x20, 0x00,
				0x00,
				0x00
			});

			//	PREVIEW data length in bytes
			header.AddRange(BitConverter.GetBytes(thumbnailData.Length));

			//	Data of the PREVIEW file in binary
			header.AddRange(thumbnailData);

			//	アプリケーションコンフィギュレーションデータ
			//	1APP
			//	100(4bytes)
			header.AddRange(Encoding.UTF8.GetBytes("1APP"));
			// BitConverter writes in machine byte order, so on little-endian hosts 100 becomes 64
			// 00 00 00; the same applies to the type and length fields.
			header.AddRange(BitConverter.GetBytes(100));

			// Only the header is returned; the caller appends the tile data after the trailing
			// config marker.
			return header.ToArray();
		}
	}
}
