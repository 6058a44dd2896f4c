/*
 * Shows an image in grey while it is disabled, by overriding the IsEnabled metadata for this type.
 * On disabling, a bitmap source is replaced by a Gray32Float conversion, with the original image
 * as opacity mask so its transparent areas stay transparent. On enabling, the converted bitmap's
 * own Source is put back and the mask is removed.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using static System.Convert;

namespace Melradex.Software.Cad.SheetMetal.DataEditor.ModuleWorkspace.Utility
{
    public class AutoGreyableImage : Image
    {
        static AutoGreyableImage()
        {
            IsEnabledProperty.OverrideMetadata(typeof(AutoGreyableImage), new FrameworkPropertyMetadata(true, OnAutoGreyScaleImageIsEnabledPropertyChanged));
        }

        private static void OnAutoGreyScaleImageIsEnabledPropertyChanged(DependencyObject source, DependencyPropertyChangedEventArgs args)
        {
            var imageControl = source as AutoGreyableImage;
            // The callback fires only for AutoGreyableImage, because the override is registered
            // for this type alone.
            var isEnabled = ToBoolean(args.NewValue);
            if (imageControl != null)
            {
                if (!isEnabled)
                {
                    // Only a bitmap source is greyed; an image without a source stays as it is.
                    var bitmapImage = imageControl.Source as BitmapSource;
                    if (bitmapImage != null)
                    {
                        imageControl.Source = new FormatConvertedBitmap(bitmapImage, PixelFormats.Gray32Float, null, 0);
                        imageControl.OpacityMask = new ImageBrush(bitmapImage);
                    }
                } 
                else
                {
                    // Only a source greyed above is restored; a source set while disabled stays.
                    var greyedImage = imageControl.Source as FormatConvertedBitmap;
                    if (greyedImage != null)
                    {
                        imageControl.Source = greyedImage.Source;
                    }
                    // The mask is removed even when no greyed source was found to restore.
                    imageControl.OpacityMask = null;
                }
            }
        }


    }
}
