/*
 * Keeps a process-wide static list of image strings, whose positions serve as cache IDs, and a
 * dictionary of arbitrary objects keyed by those same IDs. GetImage maps a string to an ID.
 * GetBase64Image maps an ID back either to the stored string or, while UseCache has turned on the
 * static CacheMode, to the ID's own decimal text, which GetImage turns back into the same ID.
 * Clear empties both stores, so IDs handed out earlier then refer to whatever is stored next.
 */
using System;
using System.Collections.Generic;

namespace ScanCanvas
{
    /// <summary>
    /// 画像格納管理機能を提供する静的クラスです。
    /// </summary>
    public class ImageCacheManager
    {
        static readonly List<string> images;
        static readonly Dictionary<int, object> imageObjs;
        static ImageCacheManager()
        {
            images = new List<string>();
            imageObjs = new Dictionary<int, object>();
        }

        private class ImageCacheHelper : IDisposable
        {
            public ImageCacheHelper(bool cache)
            {
                // Dispose always sets CacheMode to false, not back to the value it had before
                // UseCache was called.
                ImageCacheManager.CacheMode = cache;
            }
            public void Dispose()
            {
                ImageCacheManager.CacheMode = false;
            }
        }

        /// <summary>
        /// 指定されたBase64の画像をキャッシュ及びキャッシュIDを取得します。
        /// </summary>
        /// <param name="base64Image">画像のBase64</param>
        /// <returns>キャッシュの場所を示すIndex</returns>
        public static int GetImage(string base64Image)
        {
            // Canonical integer text is treated as an existing ID and nothing is stored: "7"
            // returns 7, but "07" fails the round-trip check and is cached as a new string.
            if (int.TryParse(base64Image, out int i) && i.ToString() == base64Image)
            {
                return i;
            }

            // Duplicate strings share the index at which they were first stored.
            var idx = images.IndexOf(base64Image);
            if (idx >= 0)
            {
                return idx;
            }

            // A new string is appended, so on an empty cache it gets ID 0, the next one ID 1.
            images.Add(base64Image);
            return (images.Count - 1);
        }

        /// <summary>
        /// 以前キャッシュされた画像をBase64で取得します。
        /// </summary>
        /// <param name="index">画像が格納されているキャッシュのIndex</param>
        /// <returns>キャッシュされたBase64の画像。</returns>
        public static string GetBase64Image(int index)
        {
            // With CacheMode off the list indexer is used, so an ID that was never handed out
            // throws ArgumentOutOfRangeException.
            if (!CacheMode)
            {
                return images[index];
            }
            return index.ToString();
        }

        /// <summary>
        /// 指定したIndexの画像に紐付オブジェクトをキャッシュします。
        /// </summary>
        /// <param name="index">キャッシュする画像のIndex</param>
        /// <param name="obj">キャッシュするオブジェクト</param>
        public static void SetImageObject(int index, object obj)
        {
            imageObjs[index] = obj;
        }

        /// <summary>
        /// 指定したIndexにキャッシュされた画像に紐付オブジェクトを取得します。
        /// </summary>
        /// <param name="index">キャッシュされた画像のIndex</param>
        /// <returns>キャッシュされたオブジェクト。</returns>
        public static object GetImageObject(int index)
        {
            return imageObjs.Get(index);
        }

        /// <summary>
        /// キャッシュされた画像とオブジェクトを削除します。
        /// </summary>
        public static void Clear()
        {
            images.Clear();
            imageObjs.Clear();
        }

        static bool CacheMode;

        /// <summary>
        /// キャッシュを利用可能な状態に設定し、
        /// 戻り値のIDisposableを破棄した時にキャッシュを無効化する状態に設定します。
        /// </summary>
        /// <param name="cache">キャッシュを利用可能にする場合はtrue。無効化する場合はfalse。</param>
        /// <returns>IDisposable</returns>
        public static IDisposable UseCache(bool cache)
        {
            return new ImageCacheHelper(cache);
        }
    }
}
