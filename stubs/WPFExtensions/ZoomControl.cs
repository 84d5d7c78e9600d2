// Stand-in for the WPFExtensions library's ZoomControl, which NuGet does not serve here.
// Only what MainWindow uses: a Zoom factor, 1 at the start, that scales the content about its centre.
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace WPFExtensions.Controls
{
    public class ZoomControl : ContentControl
    {
        readonly ScaleTransform scale = new ScaleTransform(1, 1);

        public double Zoom
        {
            get { return scale.ScaleX; }
            set
            {
                scale.ScaleX = value;
                scale.ScaleY = value;
            }
        }

        protected override void OnContentChanged(object oldContent, object newContent)
        {
            base.OnContentChanged(oldContent, newContent);
            var element = newContent as UIElement;
            if (element != null)
            {
                element.RenderTransformOrigin = new Point(0.5, 0.5);
                element.RenderTransform = scale;
            }
        }
    }
}
