/*
 * A lazily created singleton that downloads the news JSON and keeps the ids of items whose
 * Start–End window contains the current UTC time. It then picks which id to display, using the ids
 * already stored as read in application settings. UpdateNewsData must complete before
 * ShowNewsDialog or UpdateReadIdList, because NewsList and CurrentDisplayId stay null until
 * AnalysisData runs.
 */
using RenveLor.Core.Services;
using RenveLor.Core.Utils;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using MvvmCross;

namespace RenveLor.Core.Models
{
    public class NewsDataManager
    {
        private static NewsDataManager instance;

        public NewsData NewsData { get; private set; }
        public string CurrentDisplayId { get; private set; }
        public List<string> NewsList { get; private set; }
        public bool NeedShowNews { get; private set; }
        public bool NextNotDisplay { get; private set; }

        public static NewsDataManager Instance
        {
            get
            {
                return instance ?? (instance = new NewsDataManager());
            }
        }

        private NewsDataManager()
        {
        }

        public async Task UpdateNewsData()
        {
            // Errors are swallowed, including a null News list and unparsable dates. A failure
            // inside AnalysisData leaves the new NewsData in place, while NewsList and
            // CurrentDisplayId keep their earlier values.
            var result = await HttpClientService.Instance.GetString(URLUtil.GetNewsDataURL());
            if (result.Item1 == HttpErrorKind.HEK_SUCCESS)
            {
                try
                {
                    NewsData = JsonConvert.DeserializeObject<NewsData>(result.Item2);
                    AnalysisData();
                }
                catch { }
            }
        }

        public void TryShowNewsDialog()
        {
            // The dialog is shown at most once per analysis because the flag is cleared right
            // after it.
            if (Instance.NeedShowNews)
            {
                CDI.Resolve<ILoginService>().ShowNewsDialog();
                Instance.NeedShowNews = false;
            }
        }

        public void ShowNewsDialog()
        {
            // True when every active id is already in the read list.
            NextNotDisplay = !NewsList.Except(ApplicationSettingManager.Instance.Setting.ReadNewsIds).Any();
            CDI.Resolve<ILoginService>().ShowNewsDialog();
        }

        private void AnalysisData()
        {
            DateTime now = DateTime.UtcNow;

            // Both ends of the window are inclusive. The string dates are parsed with
            // Convert.ToDateTime and compared to UtcNow.
            NewsList = NewsData.News
                .Where(news => Convert.ToDateTime(news.Start) <= now && Convert.ToDateTime(news.End) >= now)
                .Select(news => news.Id)
                .ToList();

            // Picks the greatest unread id in string order. For example, active ids a1, a3 and a2
            // with a3 read give a2. If everything is read, nothing needs showing, and the last
            // active id in list order is displayed instead.
            CurrentDisplayId = NewsList.Except(ApplicationSettingManager.Instance.Setting.ReadNewsIds)
                .OrderBy(i => i)
                .LastOrDefault();
            NeedShowNews = CurrentDisplayId != null;

            if (CurrentDisplayId == null)
            {
                CurrentDisplayId = NewsList.LastOrDefault();
            }
        }

        public void UpdateReadIdList(bool read)
        {
            // The intersection drops read ids that are no longer active. The current id is then
            // added or removed, and the save runs on a background task that isn't awaited.
            var readIds = ApplicationSettingManager.Instance.Setting.ReadNewsIds.Intersect(NewsList).ToHashSet();
            if (read)
            {
                readIds.Add(CurrentDisplayId);
            }
            else
            {
                readIds.Remove(CurrentDisplayId);
            }
            ApplicationSettingManager.Instance.Setting.ReadNewsIds = readIds.ToList();

            Task.Run(async () =>
            {
                await ApplicationSettingManager.Instance.SaveSettingAsync();
            });
        }
    }
}
