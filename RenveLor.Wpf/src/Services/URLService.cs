/*
 * Supplies the URLs for the news feed and for each online help page. The news URL can be
 * overridden by an environment variable, while the help URLs come from the string resources.
 */
using RenveLor.Core.Services;
using ResStrings = RenveLor.Resources.Strings.Resources;

namespace RenveLor.Wpf.Services
{
	/// <summary>
	/// url取得
	/// <see cref="IURLService"/>参照
	/// </summary>
	internal class URLService : IURLService
	{
		/// <summary>
		/// Starts at 0 and is only read in the code shown.
		/// </summary>
		private static int ServerNo = 0;
		/// <summary>
		/// The variable is read on each access; a value of "X" gives "X/cwsinfo/", and without it
		/// the built-in address is used.
		/// </summary>
		static private string URLforNews => Environment.GetEnvironmentVariable("RENVELOR_SERVER_URL") is string url ? url + "/cwsinfo/" : "https://news.example/cwsinfo/";

		public string GetURLForNews()
		{
			return URLforNews;
		}

		public string GetURLForQRG()
		{
			return ResStrings.URL_QRG;
		}

		public string GetURLForHelpRhinestone()
		{
			return ResStrings.URL_ONLINE_HELP_RHINESTONE;
		}

		public string GetURLForHelpSticker()
		{
			return ResStrings.URL_ONLINE_HELP_STICKER;
		}

			public string GetURLForHelpEIT()
		{
			return ResStrings.URL_ONLINE_HELP_EIT;
		}
		public string GetURLForHelpRollFeeder()
		{
			return ResStrings.URL_ONLINE_HELP_ROLLFEEDER;
		}

		public string GetURLForHelpPerforating()
		{
			return ResStrings.URL_ONLINE_HELP_PERFORATING;
		}

		public string GetURLForHelpPrintToCut()
		{
			return ResStrings.URL_ONLINE_HELP_PRINTTOCUT;
		}

		public string GetURLForHelpVBK()
		{
			return ResStrings.URL_ONLINE_HELP_VBK;
		}

		public int GetServerNo()
		{
			return ServerNo;
		}
	}
}
