/*
 * Static helpers that convert between XML and objects with XmlSerializer, working from a string or
 * from and to a file; the file versions run on the thread pool through Task.Run.
 */
using RenveLor.Core.Models;
using RenveLor.Core.Services;
using System;
using System.IO;
using System.Threading.Tasks;

namespace RenveLor.Core.Utils
{
    public class XmlSerializeUtil
    {
        /// <summary>
        /// Xml文字列から目的のクラスにデシリアライズする
        /// </summary>
        /// <typeparam name="T">戻り値クラス</typeparam>
        /// <param name="xml">Xml文字列</param>
        /// <returns>Xml文字列の内容を含んだ対象クラスのインスタンス</returns>
        public static T LoadFromString<T>(string xml) where T : class
        {
            try
            {
                // Null input, malformed XML and a root that is not T all give null, because errors
                // are caught and the cast uses as.
                if (xml == null) return null;

                using (StringReader reader = new StringReader(xml))
                {
                    return new System.Xml.Serialization.XmlSerializer(typeof(T)).Deserialize(reader) as T;
                }
            }
            catch (Exception)
            {
                return null;
            }
        }

        /// <summary>
        /// デシリアライズ(目的のクラスに変換する)
        /// </summary>
        /// <typeparam name="T">戻り値クラス</typeparam>
        /// <param name="filePath">Xmlファイルパス</param>
        /// <returns>Xmlファイル内容を含んだ対象クラスのインスタンス</returns>
        public static async Task<T> DeserializeAsync<T>(string filePath) where T : class
        {
            // ConfigureAwait(false) lets the continuation run off the caller's synchronization
            // context; exceptions, including the FileNotFoundException below, surface when the
            // task is awaited.
            return await Task.Run<T>(() =>
            {
                var xs = new System.Xml.Serialization.XmlSerializer(typeof(T));

                if (!System.IO.File.Exists(filePath)) throw new System.IO.FileNotFoundException();

                // FileMode.Open still fails if the file is removed between the existence check and
                // this line.
                using (var fileStream = new System.IO.FileStream(filePath, System.IO.FileMode.Open))
                {
                    return xs.Deserialize(fileStream) as T;
                }
            }).ConfigureAwait(false);
        }

        /// <summary>
        /// オブジェクト情報を指定したファイルパスにシリアライズ化
        /// </summary>
        /// <typeparam name="T">シリアライズ化対象</typeparam>
        /// <param name="filePath">保存先ファイルパス</param>
        /// <param name="obj">オブジェクト</param>
        /// <returns>非同期処理オブジェクト</returns>
        public static async Task SerializeAsync<T>(string filePath, T obj)
        {
            await Task.Run(() =>
            {
                var xs = new System.Xml.Serialization.XmlSerializer(typeof(T));
                System.Xml.XmlWriterSettings settings = new System.Xml.XmlWriterSettings();
                settings.OmitXmlDeclaration = false;
                // XmlWriter.Create creates the file or overwrites an existing one; the writer is
                // disposed, closing the file, before the task completes.
                using (System.Xml.XmlWriter xw = System.Xml.XmlWriter.Create(filePath, settings))
                {
                    xs.Serialize(xw, obj);
                }
            }).ConfigureAwait(false);
        }
    }
}
