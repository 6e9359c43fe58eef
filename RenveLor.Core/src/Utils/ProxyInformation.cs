namespace RenveLor.Core.Utils
{
  /// <summary>
  /// プロキシ情報
  /// </summary>
  public class ProxyInformation
  {
    /// <summary>
    /// プロキシモード
    /// </summary>
    public ProxyMode Mode { get; set; }

    /// <summary>
    /// アドレス
    /// </summary>
    public string Address { get; set; }

    /// <summary>
    /// ポート
    /// </summary>
    public int Port { get; set; }

    /// <summary>
    /// ユーザー名
    /// </summary>
    public string User { get; set; }

    /// <summary>
    /// パスワード
    /// </summary>
    public string Password { get; set; }

    /// <summary>
    /// ドメイン
    /// </summary>
    public string Domain { get; set; }
  }
}
