/*
 * Wraps message text as Base64 of its UTF-8 bytes and unwraps it again, leaving any text that is
 * not Base64 unchanged.
 */
using System;
using System.Text;

namespace RenveLor.Core.ViewModels.Web
{
    public static class GeneralWebCommunicationUtil 
    {
        /// <summary>
        /// Returns an empty array instead of throwing, so the caller can detect invalid Base64 by
        /// its length.
        /// </summary>
        private static byte[] GetValidBase64StringBytes(this string sourceString)
        {
            try
            {
                return Convert.FromBase64String(sourceString);
            }
            catch
            {
                return new byte[] { };
            }
        }
        
        /// <summary>
        /// Decodes the Communication between WebApp and CraftCenter.
        /// </summary>
        public static string DecodeCommunicationString(string content)
        {
            var bytes = GetValidBase64StringBytes(content);
            // An empty input also decodes to zero bytes and is returned unchanged by the else
            // branch.
            if(bytes != null && bytes.Length > 0)
            {
                // Any input that parses as Base64 is decoded, even when it was plain text.
                return Encoding.UTF8.GetString(bytes);
            }
            else
            {
                return content;
            }
        }

        /// <summary>
        /// Encodes the Communication between WebApp and CraftCenter.
        /// </summary>
        public static string EncodeCommunicationString(string content)
        {
            // Round-trips with DecodeCommunicationString: "ab" encodes to "YWI=", which decodes
            // back to "ab".
            return Convert.ToBase64String(Encoding.UTF8.GetBytes(content));
        }
    }

}
