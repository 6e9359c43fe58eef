/*
 * Reports which features this build supports; every answer is a fixed value except USB transfer,
 * which depends on whether the operating system is 64-bit.
 */
using RenveLor.Core.Services;

namespace RenveLor.Wpf.Services
{
	/// <summary>
	/// サポート機能サービス
	/// </summary>
	/// <see cref="RenveLor.Core.Services.ISupportFunctionService"/>
	public class SupportFunctionService : ISupportFunctionService
	{
		public bool IsEITSupported()
		{
			return true;
		}

		public bool IsEmbossSupported()
		{
			return true;
		}

		public bool IsFoilSupported()
		{
			return true;
		}

		public bool IsImageImportSupported()
		{
			return true;
		}

		public bool IsRhinestoneSupported()
		{
			return true;
		}

		public bool IsRollFeederSupported()
		{
			return true;
		}

		public bool IsStampSupported()
		{
			return true;
		}

		public bool IsContentsCatalogSupported()
		{
			// Contents catalog, landscape art board and ScanNCut link are the features reported as
			// unsupported.
			return false;
		}

		public bool IsPerforatingSupported()
		{
			return true;
		}

		public bool IsPrintToCutSupported()
		{
			return true;
		}

		public bool IsArtBoardLandscapeSupported()
		{
			return false;
		}

		public bool IsScanNCutLinkSupported()
		{
			return false;
		}

		public bool IsVinylBladeSupported()
		{
			return true;
		}

		public bool IsTransferUsbSupported()
		{
			// USB transfer is offered only on a 64-bit operating system, whatever the process
			// bitness.
			return System.Environment.Is64BitOperatingSystem;
		}
	}
}
