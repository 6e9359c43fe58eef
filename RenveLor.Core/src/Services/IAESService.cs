namespace RenveLor.Core.Services
{
    /// <summary>
    /// AES encryption of files, bytes and Base64 text; each encrypt method pairs with a decrypt
    /// method of matching form.
    /// </summary>
    public interface IAESService
    {
        /// <summary>
        /// sourceFile을 destFile로 AES encryption 한다.
        /// </summary>
        /// <param name="sourceFile"></param>
        /// <param name="destFile"></param>
        bool EncryptFileWithAES(string sourceFile, string destFile);

        /// <summary>
        /// sourceFile을 destFile로 AES decryption 한다.
        /// </summary>
        /// <param name="sourceFile"></param>
        /// <param name="destFile"></param>
        bool DecryptFileWithAES(string sourceFile, string destFile);

        /// <summary>
        /// Will encrypt sourceText with a strong key.
        /// </summary>
        /// <param name="sourceText"></param>
        byte[] EncryptTextWithAES(string sourceText);

        /// <summary>
        /// Decrypt source bytes with a strong key. Return decrypted clear text. 
        /// </summary>
        /// <param name="source"></param>
        string DecryptToTextWithAES(byte[] source);

        /// <summary>
        /// Takes a string as input, encrypts it with a strong key and returns the output as Base64 encoded string.
        /// </summary>
        /// <param name="sourceText"></param>
        string EncryptTextToTextWithAES(string sourceText);

        /// <summary>
        /// Takes a Base64 encoded string, decrypts it with a strong key, and returns the original string.
        /// </summary>
        string DectyptTextToTextWithAES(string sourceText);
    }
}
