/*
 * Bindable state of one status icon on an update page; every setter raises change notification
 * through SetProperty, so bound views update when a workflow changes State, label, icon or
 * Progress.
 */
using System;
using System.Windows.Media;
using Altevex.Controls.Molecules;
using Prism.Mvvm;

namespace Altevex.WPF.GlobalPages.DriverInstallation.Models
{
    public class UpdateStatusIconModel : BindableBase
    {
        UpdateStatusIconState _state;
        public UpdateStatusIconState State
        {
            get { return _state; }
            set { SetProperty(ref _state, value); }
        }

        string _statusLabel;
        public string StatusLabel
        {
            get { return _statusLabel; }
            set { SetProperty(ref _statusLabel, value); }
        }

        int _idleIcon;
        public int IdleIcon
        {
            get { return _idleIcon; }
            set { SetProperty(ref _idleIcon, value); }
        }

        Color _idleIconColor;
        public Color IdleIconColor
        {
            get { return _idleIconColor; }
            set { SetProperty(ref _idleIconColor, value); }
        }

        int _progress;
        public int Progress
        {
            get { return _progress; }
            // Values are clamped to 0–100 before being stored: 150 becomes 100 and -5 becomes 0.
            set { SetProperty(ref _progress, Math.Clamp(value, 0, 100)); }
        }


        /// <summary>
        /// New icons start Pending, drawn in white, with the given icon code and an optional label
        /// that defaults to null.
        /// </summary>
        public static UpdateStatusIconModel CreateStatusIconModel(int iconCode, string? label = null)
        {
            return new UpdateStatusIconModel
            {
                IdleIcon = iconCode,
                StatusLabel = label,
                State = UpdateStatusIconState.Pending,
                IdleIconColor = Colors.White
            };
        }
    }
}
