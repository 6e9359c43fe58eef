namespace RenveLor.Core.Models
{
    /// <summary>
    /// 返却値クラス
    /// </summary>
    public class ReturnValue
    {
        /// <summary>
        /// 成否
        /// </summary>
        public bool Success;

        /// <summary>
        /// エラー番号
        /// </summary>
        public ErrorCode? ErrorCode;

        /// <summary>
        /// A new success value without an error code.
        /// </summary>
        public static ReturnValue True => new ReturnValue(true);

        /// <summary>
        /// コンストラクタ
        /// </summary>
        /// <param name="value"></param>
        public ReturnValue(bool value)
        {
            // A ReturnValue built from a bool never carries an error code, even when the bool is
            // false.
            this.Success = value;
            this.ErrorCode = null;
        }

        /// <summary>
        /// コンストラクタ
        /// </summary>
        /// <param name="error"></param>
        public ReturnValue(ErrorCode error)
        {
            // Building from an error code always means failure.
            this.Success = false;
            this.ErrorCode = error;
        }

        #region operator bool
        /// <summary>
        /// 変換演算子
        /// </summary>
        /// <param name="value"></param>
        public static implicit operator ReturnValue(bool value)
        {
            // Lets methods return true, false or an ErrorCode directly as a ReturnValue.
            return new ReturnValue(value);
        }

        /// <summary>
        /// 変換演算子
        /// </summary>
        /// <param name="error"></param>
        public static implicit operator ReturnValue(ErrorCode error)
        {
            return new ReturnValue(error);
        }
        
        /// <summary>
        /// 変換演算子
        /// </summary>
        /// <param name="ret"></param>
        public static implicit operator bool(ReturnValue ret)
        {
            // Lets a ReturnValue be tested in an if directly. A null ReturnValue throws
            // NullReferenceException here.
            return ret.Success;
        }
        #endregion
    }
}
