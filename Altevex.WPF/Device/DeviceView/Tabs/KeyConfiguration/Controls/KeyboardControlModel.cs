/*
 * Holds the bindable state of an on-screen keyboard: its visibility, key button models, selected
 * key, images, and the commands the view fires on click and on assignment. Scale is the rendered
 * DisplayWidth divided by the layout Width. Changing either width re-raises Scale and Keys, so
 * bindings read Keys again and its getter writes the current scale onto each key. Keyboard moves
 * are passed on, with that scale, to an optional 3D view controller.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using Altevex.SharedCore.Entities.KeyAssignment;
using Altevex.WPF.Wpf3d;
using Altevex.WPF.Wpf3d.Events;
using Prism.Commands;
using Prism.Mvvm;

namespace Altevex.WPF.Device.DeviceView.Tabs.KeyConfiguration.Controls
{
    public class KeyboardControlModel : BindableBase
    {
        private bool _isVisible;

        private int _width;
        private int _height;

        private List<KeyboardKeyButtonModel> _keys;
        private KeyboardKeyLayerModel _selectedKey;
        private DelegateCommand<KeyboardKeyButtonModel> _keyClickedCommand;

        private string _wireframeImage;
        private string _baseImage;

        private DelegateCommand<Tuple<int, IKeyAssignment>> _keyAssignedCommand;

        private double _displayWidth;

        private IDevice3DViewController _device3DViewController;

        /// <summary>
        /// Shared hidden instance with no 3D controller, so OnKeyboardPositionChanged on it sends
        /// nothing. Because it is static, a change to its properties is seen by every user of it.
        /// </summary>
        public static KeyboardControlModel Invisible { get; } = new KeyboardControlModel(null) { IsVisible = false };

        public bool IsVisible
        {
            get { return _isVisible; }
            set { SetProperty(ref _isVisible, value); }
        }

        public int Width
        {
            get => _width;
            set
            {
                SetProperty(ref _width, value);
                // These are raised even when SetProperty found the value unchanged. A Keys binding
                // then reads the list again and each key picks up the new scale.
                RaisePropertyChanged(nameof(Scale));
                RaisePropertyChanged(nameof(Keys));
            }
        }

        public int Height
        {
            get => _height;
            set => SetProperty(ref _height, value);
        }

        public List<KeyboardKeyButtonModel> Keys
        {
            get
            {
                // Each read writes the current Scale into both axes of every key. A null list is
                // returned as null without error.
                _keys?.ForEach(key =>
                {
                    key.ScaleX = Scale;
                    key.ScaleY = Scale;
                });
                return _keys;
            }
            set => SetProperty(ref _keys, value);
        }

        public KeyboardKeyLayerModel SelectedKey
        {
            get => _selectedKey;
            set => SetProperty(ref _selectedKey, value);
        }

        public DelegateCommand<KeyboardKeyButtonModel> KeyClickedCommand
        {
            get => _keyClickedCommand;
            set => SetProperty(ref _keyClickedCommand, value);
        }

        public string WireframeImage
        {
            get => _wireframeImage;
            set => SetProperty(ref _wireframeImage, value);
        }

        public string BaseImage
        {
            get => _baseImage;
            set => SetProperty(ref _baseImage, value);
        }

        public DelegateCommand<Tuple<int, IKeyAssignment>> KeyAssignedCommand
        {
            get => _keyAssignedCommand;
            set => SetProperty(ref _keyAssignedCommand, value);
        }

        public double DisplayWidth
        {
            get
            {
                // A zero or negative display width falls back to the layout width, which keeps
                // Scale at 1 until a positive display width is set.
                if (_displayWidth <= 0)
                {
                    return _width;
                }
                return _displayWidth;
            }
            set
            {
                SetProperty(ref _displayWidth, value);
                RaisePropertyChanged(nameof(Scale));
                RaisePropertyChanged(nameof(Keys));
            }
        }

        public double Scale
        {
            get
            {
                // Example: Width 800 and DisplayWidth 400 give 0.5. Width 0 gives 1.0, so the
                // division never runs with a zero divisor.
                if (Width > 0 && DisplayWidth >= 0)
                {
                    return DisplayWidth / Width;
                }
                return 1.0D;
            }
        }

        public IDevice3DViewController Device3DViewController { get { return _device3DViewController; } }

        public KeyboardControlModel(
            IDevice3DViewController device3DViewController)
        {
            _device3DViewController = device3DViewController;
        }

        public void OnKeyboardPositionChanged(Point keyboardPosition)
        {
            // The position is truncated toward zero, so 12.7 becomes 12, and the scale is narrowed
            // to float. With no controller, nothing is sent.
            _device3DViewController?.SetKeyboardTransform(new KeyboardTransformUpdateEventArgs
            {
                PosX = (int)keyboardPosition.X,
                PosY = (int)keyboardPosition.Y,
                Scale = (float)Scale
            });
        }
    }
}
