/*
 * Backs an equalizer panel for one headset, identified by the device id given at construction.
 * Band value changes and on/off toggles go to the configurator, and the mouse handlers move and
 * show the shared tooltip model. The tooltip model must be assigned before any mouse handler runs,
 * because those handlers dereference it directly.
 */
using Altevex.AltevexApplication.DeviceConfig.Headset;
using Altevex.SharedCore.Entities.HeadsetConfigurationModels;
using Altevex.WPF.Device.DeviceView.Tabs.GeneralControls;
using Prism.Mvvm;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using System.Windows;

namespace Altevex.WPF.Device.DeviceView.Tabs.EQSettings.Controls
{
    public class EQContainerControlModel : BindableBase
    {
        /// <summary>
        /// Pixel layout constants for the tooltip: the horizontal start, the horizontal step per
        /// slider, and the vertical range the tooltip moves over.
        /// </summary>
        private const double TooltipLeftOffset = 75;
        private const double TooltipEQSliderItemWidth = 57;
        private const double TooltipMaxYPosition = 430d;
        private const double TooltipMinYPosition = 85d;

        private readonly IHeadsetConfigurator _configurator;

        private readonly Guid _deviceId;
        private EQTooltipContainerControlModel _eqTooltipContainerControlModel;

        private DeviceInformationControlModel _deviceInformation;
        private List<EQBandSliderControlModel> _eqBandSliderControlModels;

        public EQContainerControlModel(IHeadsetConfigurator configurator, Guid deviceId)
        {
            _configurator = configurator;
            _deviceId = deviceId;
        }


        public EQTooltipContainerControlModel EQTooltipContainerControlModel
        {
            get => _eqTooltipContainerControlModel;
            set => SetProperty(ref _eqTooltipContainerControlModel, value);
        }

        public DeviceInformationControlModel DeviceInformation
        {
            get => _deviceInformation;
            set => SetProperty(ref _deviceInformation, value);
        }

        public List<EQBandSliderControlModel> EQBandSliderControlModels
        {
            get => _eqBandSliderControlModels;
            set => SetProperty(ref _eqBandSliderControlModels, value);
        }

        /// <summary>
        /// Returns true once the configurator call has finished and false if it throws, so callers
        /// get no exception from this method.
        /// </summary>
        public async Task<bool> ChangeEqBandValue(int bandId, double newValue)
        {
            try
            {
                var eqConfiguration = new OutputEqConfiguration(bandId, newValue);
                await _configurator.ChangeSingleOutputEqConfiguration(_deviceId, eqConfiguration);
                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }

        public void OnEQSliderMouseEnter()
        {
            EQTooltipContainerControlModel.Visible = true;
        }

        public void OnEQSliderMouseLeave()
        {
            EQTooltipContainerControlModel.Visible = false;
        }

        public void OnEQSliderMouseMove(int indexPosition, double relativePosition, double value)
        {
            EQTooltipContainerControlModel.Value = value;
            // Y is interpolated linearly and moves up as relativePosition grows. For example, 0
            // gives 430, 1 gives 85, and 0.5 gives 430 - 345 × 0.5 = 257.5.
            var yPosition = TooltipMaxYPosition - (TooltipMaxYPosition - TooltipMinYPosition) * relativePosition;
            // Each slider index shifts the tooltip right by one slider width. For example, index 2
            // gives 75 + 2 × 57 = 189.
            var xPosition = TooltipLeftOffset + indexPosition * TooltipEQSliderItemWidth;
            EQTooltipContainerControlModel.Position = new Point(xPosition, yPosition);
        }

        public void ToggleEqualizerState(bool desiredEqState)
        {
            try
            {
                // The change is started on the thread pool and not awaited. The method returns
                // before it completes, and errors raised inside the task do not reach the catch
                // below.
                Task.Run(async () => await _configurator.ChangeEqActiveState(_deviceId, desiredEqState));
            }
            catch (Exception)
            {
            }
        }
    }
}
