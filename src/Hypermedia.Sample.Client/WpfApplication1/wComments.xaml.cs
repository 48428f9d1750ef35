/*
 * A WPF window whose constructor accepts a list of scores and loads its XAML-declared layout.
 */
using System.Collections.Generic;
using System.Windows;
using Hypermedia.Sample.Resources;

namespace WpfApplication1
{
    /// <summary>
    /// wComments
    /// </summary>
    public partial class wComments : Window
    {
        public wComments(IReadOnlyList<ScoreResource> scores)
        {
            // Builds the controls declared in the matching XAML; named elements are unavailable
            // until this runs.
            InitializeComponent();
        }
    }
}
