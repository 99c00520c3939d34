/*
 * Holds one grid column's key, display name, tooltip and hide permission, plus a visibility flag
 * that can change. Each real change calls RaisePropertyChanged and then passes this option to the
 * callback given at construction.
 */
using System;

namespace Quoter.ClientView {
    public sealed class ClientGridColumnOption : ViewModel {
        private readonly Action<ClientGridColumnOption> _visibilityChanged;
        private bool _isVisible;

        /// <summary>
        /// The callback may be null, in which case a change only calls RaisePropertyChanged.
        /// </summary>
        internal ClientGridColumnOption(string key, string displayName, bool isVisible, bool canHide, string toolTip, Action<ClientGridColumnOption> visibilityChanged) {
            Key = key;
            DisplayName = displayName;
            _isVisible = isVisible;
            CanHide = canHide;
            ToolTip = toolTip;
            _visibilityChanged = visibilityChanged;
        }

        public string Key { get; }

        public string DisplayName { get; }

        public bool CanHide { get; }

        public string ToolTip { get; }

        public bool IsVisible {
            get => _isVisible;
            set {
                // Assigning the current value returns here, so it triggers neither the
                // notification nor the callback.
                if (_isVisible == value) return;
                _isVisible = value;
                RaisePropertyChanged(nameof(IsVisible));
                // This runs after the field is updated, so the callback reads the new IsVisible
                // value.
                _visibilityChanged?.Invoke(this);
            }
        }
    }
}
