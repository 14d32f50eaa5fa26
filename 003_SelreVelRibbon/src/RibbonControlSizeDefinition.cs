/*
 * Holds the image size and the image and label visibility for a ribbon control, and raises
 * PropertyChanged only when a setter stores a different value. The instance subscribes to its own
 * PropertyChanged in the constructor. That handler rejects a large image with a hidden label by
 * throwing.
 */
namespace SelreVel.Ribbon {
    using System;
    using System.ComponentModel;

    public class RibbonControlSizeDefinition : INotifyPropertyChanged {
        public RibbonControlSizeDefinition( ) {
            // This handler is subscribed first, so its check runs before any outside handler; when
            // it throws, handlers added later get no notification.
            PropertyChanged += OnPropertyChanged;
        }

        public event PropertyChangedEventHandler PropertyChanged;

        private RibbonImageSize _imageSize;
        public RibbonImageSize ImageSize {
            get { return _imageSize; }
            set {
                if ( value != _imageSize ) {
                    _imageSize = value;
                    NotifyPropertyChanged( "ImageSize" );
                }
            }
        }

        private Boolean _isImageVisible = true;
        public Boolean IsImageVisible {
            get { return _isImageVisible; }
            set {
                if ( value != _isImageVisible ) {
                    _isImageVisible = value;
                    NotifyPropertyChanged( "IsImageVisible" );
                }
            }
        }

        private Boolean _isLabelVisible = true;
        public Boolean IsLabelVisible {
            get { return _isLabelVisible; }
            set {
                if ( value != _isLabelVisible ) {
                    _isLabelVisible = value;
                    NotifyPropertyChanged( "IsLabelVisible" );
                }
            }
        }

        private void OnPropertyChanged( Object sender, PropertyChangedEventArgs e ) {
            // The check runs after the new value is already stored in the field, and changes to
            // IsImageVisible skip it. For example, with ImageSize set to Large, setting
            // IsLabelVisible to false stores false and then throws.
            if ( e.PropertyName == "ImageSize" || e.PropertyName == "IsLabelVisible" ) {
                if ( ImageSize == RibbonImageSize.Large && !IsLabelVisible ) {
                    throw new InvalidOperationException( "Large controls displayed in the Ribbon must contain text labels." );
                }
            }
        }

        private void NotifyPropertyChanged( String info ) {
            if ( PropertyChanged != null ) {
                PropertyChanged( this, new PropertyChangedEventArgs( info ) );
            }
        }
    }
}
