/*
 * Model for the news JSON: a list of items, each with an id and start and end date strings.
 */
using System.Collections.Generic;

namespace RenveLor.Core.Models
{
    public class NewsData
    {
        public List<NewsItem> News { get; set; }

        public class NewsItem
        {
            public string Id { get; set; }
            public string Start { get; set; }
            public string End { get; set; }
        }
    }
}
