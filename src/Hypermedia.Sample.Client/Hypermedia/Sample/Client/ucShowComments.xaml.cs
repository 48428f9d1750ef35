using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using Hypermedia.Sample.Resources;

namespace Hypermedia.Sample.Client
{
    /// <summary>
    /// Interaction logic for ucShowComments.xaml
    /// </summary>
    public partial class ucShowComments : UserControl
    {
        /// <summary>
        /// Shows no comments.
        /// </summary>
        public ucShowComments()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Lists the product's scores in their order: user name, date, the rank as read-only stars
        /// and the comment. Only the first count scores are shown, or all of them for 0.
        /// </summary>
        public ucShowComments(ProductResource product, ucProduct parent, int count)
        {
            InitializeComponent();
            IEnumerable<ScoreResource> scores = count == 0 ? product.scores : product.scores.Take(count);
            foreach (ScoreResource score in scores)
            {
                StackPanel stkTitle = new StackPanel { Orientation = Orientation.Horizontal };
                stkTitle.Children.Add(new TextBlock { Text = score.user_name, FontWeight = FontWeights.Bold, VerticalAlignment = VerticalAlignment.Center });
                stkTitle.Children.Add(new TextBlock { Text = score.date, Margin = new Thickness(10, 0, 10, 0), VerticalAlignment = VerticalAlignment.Center });
                stkTitle.Children.Add(new ucRating((int)Math.Round(score.rank), parent, false, null));

                StackPanel stkComment = new StackPanel { Margin = new Thickness(0, 5, 0, 5) };
                stkComment.Children.Add(stkTitle);
                stkComment.Children.Add(new TextBlock { Text = score.comment, TextWrapping = TextWrapping.Wrap });
                stkComments.Children.Add(stkComment);
            }
        }
    }
}
