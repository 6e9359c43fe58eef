/*
 * Reads and writes objects as XML files with XmlSerializer. The file work runs on a thread-pool
 * thread so callers can await it.
 */
using System.IO;
using RenveLor.Core.Services;
using System.Xml;
using System.Xml.Serialization;
using System.Threading.Tasks;

namespace RenveLor.Wpf.Services
{
    /// <summary>
    /// クラスのシリアライズ・デシリアライズを行うサービス
    /// WPFのみで使用できるXmlSerializer部分の処理
    /// </summary>
    public class XmlSerializeService : IXmlSerializeService
    {
        /// <summary>
        /// デシリアライズ
        /// </summary>
        /// <typeparam name="T">対象インスタンスのクラス</typeparam>
        /// <param name="filePath">ファイルパス</param>
        /// <returns>対象インスタンス</returns>
        public async Task<T> DeserializeAsync<T>(string filePath) where T : class
        {
            return await Task.Run(() =>
            {
                T instance = default(T);

                XmlSerializer deserializer = new XmlSerializer(typeof(T));

                // A missing file raises a FileNotFoundException, which surfaces when the returned
                // task is awaited.
                if (!File.Exists(filePath))
                {
                    throw new FileNotFoundException();
                }

                // The file is opened for reading and is closed before the instance is returned.
                using (FileStream reader = new FileStream(filePath, FileMode.Open))
                {
                    instance = deserializer.Deserialize(reader) as T;
                }

                return instance;
            }).ConfigureAwait(false);
        }
        
        /// <summary>
        /// シリアライズ
        /// </summary>
        /// <typeparam name="T">対象インスタンスのクラス</typeparam>
        /// <param name="filePath">ファイルパス</param>
        /// <param name="obj">シリアライズ対象インスタンス</param>
        /// <returns>なし</returns>
        public async Task SerializeAsync<T>(string filePath, T obj)
        {
            await Task.Run(() =>
            {
                XmlSerializer serializer = new XmlSerializer(typeof(T));
                XmlWriterSettings settings = new XmlWriterSettings()
                {
                    OmitXmlDeclaration = false
                };
                // XmlWriter.Create creates the file or overwrites an existing one. The XML
                // declaration is written because OmitXmlDeclaration is false.
                using (XmlWriter writer = XmlWriter.Create(filePath, settings))
                {
                    serializer.Serialize(writer, obj);
                }
            }).ConfigureAwait(false);
        }
        
    }
}
