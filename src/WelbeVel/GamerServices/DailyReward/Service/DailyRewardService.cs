/*
 * Persists the streak day and last reward time through an ILoadSave under two fixed keys. LoadSave
 * must be assigned before any load or save. Times are written as text in the en-GB culture and
 * parsed back with the same culture, so the day and month order match on every device. It also
 * gives the device time and offers a connectivity check that fetches a page and looks for a marker
 * near its start.
 */
using System;
using System.Globalization;
using System.IO;
using System.Net;
using WelbeVel.Utility;

namespace WelbeVel.GamerServices.DailyReward.Service
{
    [System.Serializable]
    public class DailyRewardService : IDailyRewardService
    {
        #region constants
        private const string REWARDED_DAY_PREFIX = "REWARDED_DAY_PREFIX";
        private const string LAST_REWARDED_TIME_PREFIX = "LAST_REWARDED_TIME_PREFIX";
        #endregion

        // The page fetched by CheckInternetConnectivity; a test points it at a local address.
        public static string ConnectivityCheckUrl = "http://google.com";

        #region private fields
        private ILoadSave loadSave;
        #endregion

        #region dailyrewardservice properties
        public ILoadSave LoadSave
        {
            get { return loadSave; }
            set { loadSave = value; }
        }
        #endregion

        #region dailyrewardservice methodes
        /// <summary>
        /// Returns 0 when no day has been stored.
        /// </summary>
        public int LoadCurrentDay()
        {
            return loadSave.GetInt(REWARDED_DAY_PREFIX, 0);
        }

        public DateTime LoadLastRewardedDay()
        {
            CultureInfo myCultureInfo = CultureInfo.CreateSpecificCulture("en-GB");

            // When nothing is stored, the default text is DateTime.MinValue formatted in the
            // current culture before en-GB parsing applies.
            return DateTime.Parse(loadSave.GetString(LAST_REWARDED_TIME_PREFIX, DateTime.MinValue.ToString()), myCultureInfo);
        }

        public void SaveCurrentDay(int day)
        {
            loadSave.SetInt(REWARDED_DAY_PREFIX, day);
        }

        public void SaveLastRewardedDay(DateTime time)
        {
            CultureInfo myCultureInfo = CultureInfo.CreateSpecificCulture("en-GB");

            // The default en-GB format keeps seconds but drops fractions, so a loaded time can
            // differ by less than a second; the controller compares only dates.
            loadSave.SetString(LAST_REWARDED_TIME_PREFIX, time.ToString(myCultureInfo));
        }

        public DateTime GetSecureTime()
        {
            return DateTime.Now;
        }

        /// <summary>
        /// False when the fetch returned an empty string, for any failure, or when the marker text
        /// is absent from the characters read.
        /// </summary>
        public bool CheckInternetConnectivity()
        {
            string html = GetHtmlFromUrl(ConnectivityCheckUrl);

            if (html == string.Empty)
                return false;

            if (!html.Contains("schema.org/WebPage"))
                return false;

            return true;
        }

        /// <summary>
        /// Both timeouts are 4500 ms. A status code from 200 to 298 is read. The reply is read with
        /// a single Read into an 80-character buffer, and all 80 slots are appended, so unfilled
        /// slots add '\0' characters. Any other status returns the empty string, and any exception
        /// returns "".
        /// </summary>
        private string GetHtmlFromUrl(string resource)
        {
            string html = string.Empty;
            HttpWebRequest req = (HttpWebRequest)WebRequest.Create(resource);
            req.Timeout = 4500; // 1500 = 1,5 second / 3000 = 3 seconds / 4500 = 4,5 seconds
            req.ReadWriteTimeout = 4500;

            try
            {
                using (HttpWebResponse resp = (HttpWebResponse)req.GetResponse())
                {
                    bool isSuccess = (int)resp.StatusCode < 299 && (int)resp.StatusCode >= 200;
                    if (isSuccess)
                    {
                        using (StreamReader reader = new StreamReader(resp.GetResponseStream()))
                        {
                            //We are limiting the array to 80 so we don't have
                            //to parse the entire html document feel free to 
                            //adjust (probably stay under 300)
                            char[] cs = new char[80];
                            reader.Read(cs, 0, cs.Length);
                            foreach (char ch in cs)
                            {
                                html += ch;
                            }
                        }
                    }
                }
            }
            catch
            {
                return "";
            }

            return html;
        }
        #endregion
    }
}
