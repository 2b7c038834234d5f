/*
 * Tracks which of four views of a device is shown, and which view titles sit in the left, main and
 * right slots around it. Right steps the state MainView → SubViewTwo → SubViewThree → SubViewOne →
 * MainView, and left steps the same ring backwards. Each assignment to State rearranges the slot
 * texts and visibility flags from four stored titles, then runs the rotate command supplied by the
 * caller with the new state. The titles come from display data entries whose identifier matches a
 * state name. The main and left titles are then overridden with fixed text.
 */
using Altevex.AltevexApplication.DeviceMetadata.Models;
using Prism.Mvvm;
using Prism.Commands;
using System.Collections.Generic;
using System.Linq;
using Altevex.Controls.Models.Enums;
using System;

namespace Altevex.WPF.Device.DeviceView.Tabs.KeyConfiguration.Controls
{
    public class DeviceViewRotationControlModel : BindableBase
    {
        private string _leftSideTitle;
        private string _mainTitle;
        private string _rightSideTitle;
        private string _bottomTitle;

        private string _leftSideText;

        public DeviceViewRotationControlModel(DelegateCommand<Altevex.Controls.Models.Enums.RotationState?> rotateDeviceCommand, IEnumerable<DisplayData> displayData)
        {
            LeftSideCommand = new DelegateCommand(LeftSelected);
            RightSideCommand = new DelegateCommand(RightSelected);

            RotateDeviceCommand = rotateDeviceCommand;
            // Visibility here depends only on whether a matching entry exists. After any rotation,
            // it is recomputed from the stored titles in StateChanged.
            LeftIsVisible = displayData.Any(d => d.Identifier == Altevex.Controls.Models.Enums.RotationState.SubViewOne.ToString());
            RightIsVisible = displayData.Any(d => d.Identifier == Altevex.Controls.Models.Enums.RotationState.SubViewTwo.ToString());
            // The stored title is the matching entry's identifier itself, so it equals the state
            // name. An absent entry gives an empty string, which later marks that slot as hidden.
            LeftSideText = _leftSideTitle = displayData
                .FirstOrDefault(d => d.Identifier == Altevex.Controls.Models.Enums.RotationState.SubViewOne.ToString())?.Identifier
                ?? string.Empty;

            MainText = _mainTitle = displayData
                .FirstOrDefault(d => d.Identifier == Altevex.Controls.Models.Enums.RotationState.MainView.ToString())?.Identifier
                ?? string.Empty;

            RightSideText = _rightSideTitle = displayData
                .FirstOrDefault(d => d.Identifier == Altevex.Controls.Models.Enums.RotationState.SubViewTwo.ToString())?.Identifier
                ?? string.Empty;
            // The bottom title has no slot in the initial layout. It only shows once a rotation
            // moves it into a left, main or right slot.
            _bottomTitle = displayData
                .FirstOrDefault(d => d.Identifier == Altevex.Controls.Models.Enums.RotationState.SubViewThree.ToString())?.Identifier
                ?? string.Empty;

            // These fixed titles replace the values read above for the main slot and, when it is
            // present, the left slot. The right and bottom titles still come from the display data.
            LeftSideText = _leftSideTitle = string.IsNullOrWhiteSpace(_leftSideTitle) ? string.Empty : "Side View";
            MainText = _mainTitle = "Top View";
        }

        /// <summary>
        /// Each slot text is uppercased on read, while the stored value keeps its case. SetProperty
        /// compares the stored value, so change notification follows the raw string.
        /// </summary>
        public string LeftSideText { get => _leftSideText.ToUpper(); set => SetProperty(ref _leftSideText, value); }
        
        private string _MainText;
        public string MainText { get => _MainText.ToUpper(); set => SetProperty(ref _MainText, value); }
        private string _rightSideText;
        public string RightSideText { get => _rightSideText.ToUpper(); set => SetProperty(ref _rightSideText, value); }

        public DelegateCommand LeftSideCommand { get; private set; }
        public DelegateCommand RightSideCommand { get; private set; }
        public DelegateCommand<Altevex.Controls.Models.Enums.RotationState?> RotateDeviceCommand { get; private set; }


        private bool _leftIsVisible;
        public bool LeftIsVisible { get => _leftIsVisible; set => SetProperty(ref _leftIsVisible, value); }


        private bool _rightIsVisible;
        public bool RightIsVisible { get => _rightIsVisible; set => SetProperty(ref _rightIsVisible, value); }

        private Altevex.Controls.Models.Enums.RotationState _state;
        /// <summary>
        /// StateChanged runs after every assignment, even when the value is unchanged. Reassigning
        /// the current state therefore re-executes the rotate command. The constructor never sets
        /// State, so the command does not run until the first assignment.
        /// </summary>
        public Altevex.Controls.Models.Enums.RotationState State { get => _state; set { SetProperty(ref _state, value); StateChanged(); } }

         /// <summary>
         /// Each case places the neighbours of the new main view in the ring on the left and right.
         /// For example, moving from MainView to SubViewTwo puts "Top View" on the left, the right
         /// title in the main slot and the bottom title on the right. A slot whose title is blank
         /// is hidden. A state outside the four cases changes nothing and runs no command.
         /// </summary>
         private void StateChanged()
        {
            switch(_state)
            {
                case Altevex.Controls.Models.Enums.RotationState.SubViewOne:
                    LeftSideText = _bottomTitle;
                    MainText = _leftSideTitle;
                    RightSideText = _mainTitle;
                    // The right slot is shown without a check because it holds the main title,
                    // which the constructor always sets to non-empty text. The same reasoning
                    // makes the left slot visible for SubViewTwo.
                    LeftIsVisible = !string.IsNullOrWhiteSpace(_bottomTitle);
                    RightIsVisible = true;
                    RotateDeviceCommand?.Execute(Altevex.Controls.Models.Enums.RotationState.SubViewOne);
                    break;
                case Altevex.Controls.Models.Enums.RotationState.MainView:
                    LeftSideText = _leftSideTitle;
                    MainText = _mainTitle;
                    RightSideText = _rightSideTitle;
                    LeftIsVisible = !string.IsNullOrWhiteSpace(_leftSideTitle);
                    RightIsVisible = !string.IsNullOrWhiteSpace(_rightSideTitle);
                    RotateDeviceCommand?.Execute(Altevex.Controls.Models.Enums.RotationState.MainView);
                    break;
                case Altevex.Controls.Models.Enums.RotationState.SubViewTwo:
                    LeftSideText = _mainTitle;
                    MainText = _rightSideTitle;
                    RightSideText = _bottomTitle;
                    LeftIsVisible = true;
                    RightIsVisible = !string.IsNullOrWhiteSpace(_bottomTitle);
                    RotateDeviceCommand?.Execute(Altevex.Controls.Models.Enums.RotationState.SubViewTwo);
                    break;
                case Altevex.Controls.Models.Enums.RotationState.SubViewThree:
                    LeftSideText = _rightSideTitle;
                    MainText = _bottomTitle;
                    RightSideText = _leftSideTitle;
                    LeftIsVisible = !string.IsNullOrWhiteSpace(_rightSideTitle);
                    RightIsVisible = !string.IsNullOrWhiteSpace(_leftSideTitle);
                    RotateDeviceCommand?.Execute(Altevex.Controls.Models.Enums.RotationState.SubViewThree);
                    break;
            }
        }

        /// <summary>
        /// Steps one place back around the ring, so four presses return to the starting state. The
        /// command has no can-execute check, so it acts even when LeftIsVisible is false. Any state
        /// outside the four known values throws ArgumentException.
        /// </summary>
        private void LeftSelected()
        {
            switch (State)
            {
                case Altevex.Controls.Models.Enums.RotationState.SubViewOne:
                    State =  Altevex.Controls.Models.Enums.RotationState.SubViewThree;
                    break;
                case Altevex.Controls.Models.Enums.RotationState.MainView:
                    State =  Altevex.Controls.Models.Enums.RotationState.SubViewOne;
                    break;
                case Altevex.Controls.Models.Enums.RotationState.SubViewTwo:
                    State =  Altevex.Controls.Models.Enums.RotationState.MainView;
                    break;
                case Altevex.Controls.Models.Enums.RotationState.SubViewThree:
                    State =  Altevex.Controls.Models.Enums.RotationState.SubViewTwo;
                    break;
                default:
                    throw new ArgumentException("Invalid RotationState on LeftSelected");
            }
        }
        /// <summary>
        /// This is the inverse of LeftSelected: one right step undoes one left step. It throws in
        /// the same way for any unknown state.
        /// </summary>
        private void RightSelected()
        {
            switch (State)
            {
                case Altevex.Controls.Models.Enums.RotationState.SubViewOne:
                    State =  Altevex.Controls.Models.Enums.RotationState.MainView;
                    break;
                case Altevex.Controls.Models.Enums.RotationState.MainView:
                    State =  Altevex.Controls.Models.Enums.RotationState.SubViewTwo;
                    break;
                case Altevex.Controls.Models.Enums.RotationState.SubViewTwo:
                    State =  Altevex.Controls.Models.Enums.RotationState.SubViewThree;
                    break;
                case Altevex.Controls.Models.Enums.RotationState.SubViewThree:
                    State =  Altevex.Controls.Models.Enums.RotationState.SubViewOne;
                    break;
                default:
                    throw new ArgumentException("Invalid RotationState on RightSelected");
            }
        }
    }
}
