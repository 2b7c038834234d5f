/*
 * Builds a Wpf3DDevice from a DeviceOverview by turning each of its display-data entries into a
 * family-specific view and registering that view under the entry's identifier. CreateWpf3DDevice
 * picks the builder by device family. Each builder makes its own image pool and fetches one
 * reference image from it to get the pixel width and height. It then copies layer names into a
 * render model and maps the LED layers, plus button layers for every family except keyboards. A
 * null model yields a single zero-size placeholder view, and in both paths the device is switched
 * to its main view only after all views are added.
 */
using System.Linq;
using System.Windows.Controls;
using System.Windows.Media.Imaging;
using Altevex.AltevexApplication.DeviceMetadata.Models.DeviceDisplay;
using Altevex.AltevexApplication.QueryDevices;
using Altevex.SharedCore.Entities;
using Altevex.WPF.Wpf3d.Model;
using Altevex.WPF.Wpf3d.RenderDevice;

namespace Altevex.WPF.Wpf3d.Factories
{
    static class Wpf3DDeviceFactory
    {
        /// <summary>
        /// SetToMainDeviceView is called last on both paths, so every view has already been
        /// registered with AddView when the switch happens.
        /// </summary>
        internal static Wpf3DDevice CreateWpf3DDevice(DeviceOverview deviceModel, Viewport3D viewport)
        {
            var wpf3dDevice = new Wpf3DDevice();

            //Just a placeholder to use in the Designer
            if (deviceModel == null)
            {
                // The placeholder identifier is set before AddView and SetToMainDeviceView, so the
                // single dummy view is stored under the same key the device then switches to.
                wpf3dDevice.MainDeviceViewIdentifier = "Main";
                wpf3dDevice.AddView("Main", CreateDummyDeviceView(viewport));
                wpf3dDevice.SetToMainDeviceView();

                return wpf3dDevice;
            }

            // Device-level fields come straight from the model; MainDisplayData is dereferenced
            // without a null check, so a non-null model must carry it.
            wpf3dDevice.DeviceId = deviceModel.Id;
            wpf3dDevice.MainDeviceViewIdentifier = deviceModel.MainDisplayData.Identifier;
            wpf3dDevice.YPositionSelected = deviceModel.MainDisplayData.YPositionSelected;
            wpf3dDevice.DeviceFamily = deviceModel.DeviceFamily;

            // Only the five families listed get views; any other family value adds nothing and
            // still reaches SetToMainDeviceView with no views registered. Duplicate identifiers in
            // DeviceDisplayData are passed to AddView as they are, so AddView decides how they are
            // handled.
            switch (deviceModel.DeviceFamily)
            {
                case DeviceFamily.Keyboard:
                    foreach (var displayData in deviceModel.DeviceDisplayData)
                        wpf3dDevice.AddView(displayData.Identifier, CreateKeyboardDeviceView(deviceModel.DeviceAssetsPath, displayData, viewport));
                    break;
                case DeviceFamily.Headset:
                    foreach (var displayData in deviceModel.DeviceDisplayData)
                        wpf3dDevice.AddView(displayData.Identifier, CreateHeadsetDeviceView(deviceModel.DeviceAssetsPath, displayData, viewport));
                    break;
                case DeviceFamily.Mouse:
                    foreach (var displayData in deviceModel.DeviceDisplayData)
                        wpf3dDevice.AddView(displayData.Identifier, CreateMouseDeviceView(deviceModel.DeviceAssetsPath, displayData, viewport));
                    break;
                case DeviceFamily.Mousepad:
                    foreach (var displayData in deviceModel.DeviceDisplayData)
                        wpf3dDevice.AddView(displayData.Identifier, CreateMousepadDeviceView(deviceModel.DeviceAssetsPath, displayData, viewport));
                    break;
                case DeviceFamily.Microphone:
                    foreach (var displayData in deviceModel.DeviceDisplayData)
                        wpf3dDevice.AddView(displayData.Identifier, CreateMicrophoneDeviceView(deviceModel.DeviceAssetsPath, displayData, viewport));
                    break;
            }

            wpf3dDevice.SetToMainDeviceView();
            return wpf3dDevice;
        }

        /// <summary>
        /// Zero width and height with no layers gives the designer a view that has nothing to draw;
        /// every other render-model member keeps its default.
        /// </summary>
        private static Wpf3DDeviceViewBase CreateDummyDeviceView(Viewport3D viewport)
        {
            //Just a placeholder to use in the Designer
            var renderModel = new Device3DRenderModelBase
            {
                Width = 0,
                Height = 0,
            };

            return new Wpf3DDeviceViewBase(renderModel, viewport);
        }

        private static Wpf3DKeyboardDeviceView CreateKeyboardDeviceView(System.Uri deviceAssetsPath, AltevexApplication.DeviceMetadata.Models.DisplayData displayDataModel, Viewport3D viewport)
        {
            // The pool that measures the base layer here is the same instance passed to the view's
            // constructor below.
            var pool = new Wpf3DDeviceImagePool();
            // The base layer image sets the render model's pixel size. A null assets path reaches
            // FetchEntity as null through ?., and the returned entity's BitmapImage is read
            // without a check, so FetchEntity must return an entity with a loaded bitmap.
            var collection = pool.FetchEntity(deviceAssetsPath?.OriginalString, displayDataModel.BaseLayer);
            var width = collection.BitmapImage.PixelWidth;
            var height = collection.BitmapImage.PixelHeight;

            // Keyboard mapping: the base layer becomes BackgroundLayer, the unlit device layer
            // becomes BackgroundLayerLightKeyCaps, and the key assignment layer becomes
            // KeyboardOverlayLayer. Keyboards get no button layers.
            var renderModel = new Device3DKeyboardDeviceRenderModel
            {
                BackgroundLayer = displayDataModel.BaseLayer,
                BackgroundLayerLightKeyCaps = displayDataModel.UnlitDeviceLayer,
                KeyboardOverlayLayer = displayDataModel.KeyAssignmentLayer,
                Width = width,
                Height = height,
                BasePath = deviceAssetsPath?.OriginalString
            };

            // Each LED layer is copied as ID, layer name and X/Y offset; Select is lazy, but
            // AddRange enumerates it straight away, so the copies are made here.
            var leds = displayDataModel.LedLayers.Select(x => new Device3DLEDLayer { ID = x.Id, Layer = x.Name, PosX = x.PosX, PosY = x.PosY });
            renderModel.LEDLayers.AddRange(leds);

            return new Wpf3DKeyboardDeviceView(pool, renderModel, viewport);
        }

        private static Wpf3DMouseDeviceView CreateMouseDeviceView(System.Uri deviceAssetsPath, AltevexApplication.DeviceMetadata.Models.DisplayData displayDataModel, Viewport3D viewport)
        {
            var pool = new Wpf3DDeviceImagePool();
            var collection = pool.FetchEntity(deviceAssetsPath?.OriginalString, displayDataModel.BaseLayer);
            var width = collection.BitmapImage.PixelWidth;
            var height = collection.BitmapImage.PixelHeight;

            // The mouse mapping differs from the keyboard's: the unlit layer becomes
            // MonochromeLayer and the key assignment layer becomes KeyAssignmentOutline.
            var renderModel = new Device3DMouseDeviceRenderModel
            {
                BaseLayer = displayDataModel.BaseLayer,
                KeyAssignmentOutline = displayDataModel.KeyAssignmentLayer,
                MonochromeLayer = displayDataModel.UnlitDeviceLayer,
                Width = width,
                Height = height,
                BasePath = deviceAssetsPath?.OriginalString
            };

            var leds = displayDataModel.LedLayers.Select(x => new Device3DLEDLayer { ID = x.Id, Layer = x.Name, PosX = x.PosX, PosY = x.PosY });
            renderModel.LEDLayers.AddRange(leds);

            // Button layers keep their ID and position and use the layer name as the single
            // outline. The filled outline is taken only when the entry is a ButtonLayer. For
            // example, an entry of another type yields FilledOutline null while SingleOutline
            // still holds its name.
            var buttons = displayDataModel.ButtonLayers.Select(x => new Device3DButtonLayer
            {
                ID = x.Id,
                PosX = x.PosX,
                PosY = x.PosY,
                SingleOutline = x.Name,
                FilledOutline = (x as ButtonLayer)?.AlternativeButtonOutline
            });
            renderModel.ButtonLayers.AddRange(buttons);

            return new Wpf3DMouseDeviceView(pool, renderModel, viewport);
        }

        private static Wpf3DMousepadDeviceView CreateMousepadDeviceView(System.Uri deviceAssetsPath, AltevexApplication.DeviceMetadata.Models.DisplayData displayDataModel, Viewport3D viewport)
        {
            var pool = new Wpf3DDeviceImagePool();
            var collection = pool.FetchEntity(deviceAssetsPath?.OriginalString, displayDataModel.BaseLayer);
            var width = collection.BitmapImage.PixelWidth;
            var height = collection.BitmapImage.PixelHeight;

            // The mousepad mapping matches the mouse builder's field for field; only the render
            // model and view types differ.
            var renderModel = new Device3DMousepadDeviceRenderModel
            {
                BaseLayer = displayDataModel.BaseLayer,
                KeyAssignmentOutline = displayDataModel.KeyAssignmentLayer,
                MonochromeLayer = displayDataModel.UnlitDeviceLayer,
                Width = width,
                Height = height,
                BasePath = deviceAssetsPath?.OriginalString
            };

            var leds = displayDataModel.LedLayers.Select(x => new Device3DLEDLayer { ID = x.Id, Layer = x.Name, PosX = x.PosX, PosY = x.PosY });
            renderModel.LEDLayers.AddRange(leds);

            var buttons = displayDataModel.ButtonLayers.Select(x => new Device3DButtonLayer
            {
                ID = x.Id,
                PosX = x.PosX,
                PosY = x.PosY,
                SingleOutline = x.Name,
                FilledOutline = (x as ButtonLayer)?.AlternativeButtonOutline
            });
            renderModel.ButtonLayers.AddRange(buttons);

            return new Wpf3DMousepadDeviceView(pool, renderModel, viewport);
        }

        /// <summary>
        /// The result is a Wpf3DMouseDeviceView returned through the base type, so microphone
        /// display data goes through the mouse field mapping, including button layers.
        /// </summary>
        private static Wpf3DDeviceViewBase CreateMicrophoneDeviceView(System.Uri deviceAssetsPath, AltevexApplication.DeviceMetadata.Models.DisplayData displayData, Viewport3D viewport)
        {
            //We don't yet have a different microphone render device.
            //Instead, we can just use the mouse's one
            return CreateMouseDeviceView(deviceAssetsPath, displayData, viewport);
        }

        private static Wpf3DHeadsetDeviceView CreateHeadsetDeviceView(System.Uri deviceAssetsPath, AltevexApplication.DeviceMetadata.Models.DisplayData displayDataModel, Viewport3D viewport)
        {
            var pool = new Wpf3DDeviceImagePool();
            // Headset size comes from the OnWheel layer image rather than the base layer, so that
            // image's pixel dimensions set Width and Height.
            var collection = pool.FetchEntity(deviceAssetsPath?.OriginalString, displayDataModel.OnWheelLayer);
            var width = collection.BitmapImage.PixelWidth;
            var height = collection.BitmapImage.PixelHeight;

            var renderModel = new Device3DHeadsetDeviceRenderModel
            {
                BaseLayer = displayDataModel.BaseLayer,
                OnWheelLayer = displayDataModel.OnWheelLayer,
                WireframeLayer = displayDataModel.WireframeLayer,
                Width = width,
                Height = height,
                BasePath = deviceAssetsPath?.OriginalString
            };

            var leds = displayDataModel.LedLayers.Select(x => new Device3DLEDLayer { ID = x.Id, Layer = x.Name, PosX = x.PosX, PosY = x.PosY });
            renderModel.LEDLayers.AddRange(leds);

            var buttons = displayDataModel.ButtonLayers.Select(x => new Device3DButtonLayer
            {
                ID = x.Id,
                PosX = x.PosX,
                PosY = x.PosY,
                SingleOutline = x.Name,
                FilledOutline = (x as ButtonLayer)?.AlternativeButtonOutline
            });
            renderModel.ButtonLayers.AddRange(buttons);

            // The display data's sprite sheet is stored as RotateAnimation; no other builder here
            // copies it.
            renderModel.RotateAnimation = displayDataModel.SpriteSheet;

            return new Wpf3DHeadsetDeviceView(pool, renderModel, viewport);
        }
    }
}
