namespace RenveLor.Core.Services
{
    /// <summary>
    /// 보안이 요구되는 데이터 타입
    /// </summary>

    public enum ProtectedDataType
    {
        /// <summary>
        /// 프록시 비밀번호
        /// </summary>
        KIND_PROXY_PASSWORD = 0,

        /// <summary>
        /// 마지막 인증 날짜
        /// </summary>
        KIND_LAST_AUTH_DATE,

        /// <summary>
        /// 인증번호
        /// </summary>
        KIND_ACCESS_CODE,

        /// <summary>
        /// 액티베이트 정보 (로컬 전용)
        /// </summary>
        KIND_ACCTIVATE_INFO
    };

    /// <summary>
    /// 보안이 요구되는 데이터 서비스 - 암호화/복호화
    /// </summary>
    public interface IProtectedDataService
    {
        /// <summary>
        /// Encrypted form of data for the given kind and user; read it back with GetDecryptedString
        /// using the same kind and user.
        /// </summary>
        string GetEncryptedString(ProtectedDataType type, string data, string user);

        /// <summary>
        /// Reverses GetEncryptedString; the type and user must match those used to encrypt.
        /// </summary>
        string GetDecryptedString(ProtectedDataType type, string data, string user);
    }
}   
