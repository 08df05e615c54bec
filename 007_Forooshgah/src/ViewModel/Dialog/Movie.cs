/*
 * Plain data holder: a group name and title, an item title and a list of ViewId values, with no
 * behavior.
 */
using System.Collections.Generic;
using Telerik.Windows.Controls;

namespace Forooshgah.ViewModel.Dialog
{
    public class Movie
    {        
        public List<ViewId> ItemName { get; set; }
        public string GroupName { get; set; }                
        public string ItemTitle { get; set; }
        public string GroupTitle { set; get; }
    }
}
