namespace RenveLor.Core.Models.Canvas
{
    /// <summary>
    /// The error of a failed JSON server response: the server's error code (E001, E002, ...).
    /// </summary>
    public class ErrorJson
    {
        public string ErrorCode { get; set; }
    }
}
