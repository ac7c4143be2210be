/*
 * Keeps visited addresses as a stack whose top is the current page, so going back needs at least
 * two entries.
 */
using System.Collections.Generic;

namespace Soccer_News
{
    public class BrowserHistory
    {
        Stack<string> History { get;set;}

        public BrowserHistory()
        {
            History = new Stack<string>();
        }

        public bool CanGoBack()
        {
            return History.Count > 1;
        }

        public string GoBack()
        {
            return History.Pop();
        }

        public void NewPageVistited(string url)
        {
            History.Push(url);
        }
    }
}
