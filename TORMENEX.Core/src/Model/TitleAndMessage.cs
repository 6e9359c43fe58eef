/*
 * Pairs a title with a message text; both are set by the constructor and can be changed later.
 */
namespace TORMENEX.Core.Model
{
    public class TitleAndMessage
    {
        public string Title { get; set; }
        public string Message { get; set; }

        public TitleAndMessage(string title, string message)
        {
            Title = title;
            Message = message;
        }
    }
}
