namespace RenveLor.Core.Services
{
    /// <summary>
    /// Base for windows that can be closed from a view model.
    /// </summary>
    public interface IWindowService
    {
        /// <summary>
        /// Window를 닫는다.
        /// </summary>
        void Dismiss();
    }
}
