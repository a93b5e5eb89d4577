/*
 * Tracks the validation state of a WPF settings form and keeps three validator controls enabled in
 * step with their text boxes. Validation error events adjust a counter that FormHasErrors reads.
 * When a text box's enabled state changes, its validator copies it and the box's text is pushed to
 * its binding source.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using TFTPServer.UI.ViewInterfaces;

namespace TFTPServer.UI.View
{
    /// <summary>
    /// Interaction logic for SettingsView.xaml
    /// </summary>
    public partial class SettingsView : ISettingsView
    {
        /// <summary>
        /// Net count of live validation errors: Added raises it, removal lowers it, so zero means
        /// none.
        /// </summary>
        private int _errorCounter;

        public SettingsView()
        {
            InitializeComponent();

            // Copies the initial enabled state once after the XAML loads; later changes arrive
            // through the IsEnabledChanged handlers.
            vldTransfer.IsEnabled = tbTransfer.IsEnabled;
            vldFileSizeUploadLimit.IsEnabled = tbUploadLimit.IsEnabled;
            vldRemoteAgentPort.IsEnabled = tbRemoteAgentPort.IsEnabled;
        }
        public bool FormHasErrors
        {
            get { return _errorCounter > 0; }
        }
        private void UserControlError(object sender, ValidationErrorEventArgs e)
        {
            if (e.Action == ValidationErrorEventAction.Added)
                _errorCounter++;
            else
                _errorCounter--;
        }

        public string ViewName
        {
            get { return GetType().Name; }
        }

        private void TbTransferIsEnabledChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            vldTransfer.IsEnabled = tbTransfer.IsEnabled;
            // Updating the source re-runs validation so errors match the new enabled state;
            // skipped when Text has no binding.
            var binding = tbTransfer.GetBindingExpression(TextBox.TextProperty);
            if (binding != null)
                binding.UpdateSource();
        }

        private void TbUploadLimitIsEnabledChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            vldFileSizeUploadLimit.IsEnabled = tbUploadLimit.IsEnabled;
            var binding = tbUploadLimit.GetBindingExpression(TextBox.TextProperty);
            if (binding != null)
                binding.UpdateSource();
        }

        private void TbRemoteAgentPortIsEnabledChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            vldRemoteAgentPort.IsEnabled = tbRemoteAgentPort.IsEnabled;
            var binding = tbRemoteAgentPort.GetBindingExpression(TextBox.TextProperty);
            if (binding != null)
                binding.UpdateSource();
        }
    }
}
