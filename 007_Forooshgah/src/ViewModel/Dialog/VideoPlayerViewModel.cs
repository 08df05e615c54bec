/*
 * Reads the help video list from Help/Movies.json under the application folder and keeps the
 * videos linked to the current screen, or all of them when none is. It selects the first one, and
 * VideoSource follows SelectedMovie.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Newtonsoft.Json;

namespace Forooshgah.ViewModel.Dialog
{
    /// <summary>
    /// Help videos of the screen on show. Help/Movies.json lists the videos (Movie) with the
    /// screens they explain; a video is the file Help/GroupName/ItemTitle.mp4.
    /// </summary>
    public class VideoPlayerViewModel : ViewModel
    {
        public static string HelpFolder => Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Help");

        public VideoPlayerViewModel(ViewId currentViewId)
        {
            var file = Path.Combine(HelpFolder, "Movies.json");
            // A missing file or a JSON null yields an empty list, which leaves SelectedMovie and
            // VideoSource null.
            var all = File.Exists(file) ? JsonConvert.DeserializeObject<List<Movie>>(File.ReadAllText(file)) ?? new List<Movie>() : new List<Movie>();
            var forView = all.Where(m => m.ItemName != null && m.ItemName.Contains(currentViewId)).ToList();
            MovieList = forView.Count > 0 ? forView : all;
            SelectedMovie = MovieList.FirstOrDefault();
        }

        public List<Movie> MovieList { get; }

        Movie _selectedMovie;
        public Movie SelectedMovie
        {
            get => _selectedMovie;
            set
            {
                Set(ref _selectedMovie, value);
                RaisePropertyChanged(nameof(VideoSource));
            }
        }

        /// <summary>
        /// A null GroupName is replaced by an empty string, so the file is looked up directly in
        /// Help.
        /// </summary>
        public Uri VideoSource => SelectedMovie == null ? null : new Uri(Path.Combine(HelpFolder, SelectedMovie.GroupName ?? "", SelectedMovie.ItemTitle + ".mp4"));
    }
}
