/*
 * Tab item whose header is a CustomTabView holding the title and click handler, plus a numeric
 * TabId.
 */
using System.Windows;
using System.Windows.Controls;

namespace Forooshgah.CustomControl
{
    public class CloseableTabItem : TabItem
    {
        public int TabId { get; set; }

        public void SetHeader(string header, RoutedEventHandler click,int _tabId = 0)
        {
            TabId = _tabId;
            this.Header = new CustomTabView(click, header);
        }
    }
}
