/*
 * Dialog view model for news: it takes the news page address from URLUtil and, on OK, hands the
 * user's do-not-show-again choice to the shared NewsDataManager.
 */
using MvvmCross.ViewModels;
using RenveLor.Core.Services;
using RenveLor.Resources.Strings;
using RenveLor.Core.Models;
using RenveLor.Core.Utils;

namespace RenveLor.Core.ViewModels
{
    public class NewsDialogViewModel : GeneralWebViewModel
    {
        public string NewsUrl = "";

        public NewsDialogViewModel()
        {
            this.NewsUrl = URLUtil.GetNewsViewURL();
        }

        /// <summary>
        /// Starts from the value stored in NewsDataManager when this view model is built; the OK
        /// command writes it back.
        /// </summary>
        public bool NextNotDisplay
        {
            get;
            set;
        
        } = RenveLor.Core.Models.NewsDataManager.Instance.NextNotDisplay;


        private PropertyBindableCommand okCommand;
        public PropertyBindableCommand OKCommand
        {
            get
            {
                return okCommand ?? (okCommand = new PropertyBindableCommand(() => {
                    RenveLor.Core.Models.NewsDataManager.Instance.UpdateReadIdList(this.NextNotDisplay);
                }));
            }
        }


    }
}
