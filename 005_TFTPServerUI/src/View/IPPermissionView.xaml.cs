/*
 * Exposes an edit cycle to its caller by forwarding begin, cancel and commit to bindIPAddrGroup,
 * and keeps the text of the latest validation error.
 */
using System.Windows;
using System.Windows.Controls;
using TFTPServer.UI.ViewInterfaces;

namespace TFTPServer.UI.View
{
    /// <summary>
    /// Interaction logic for IPPermissionView.xaml
    /// </summary>
    public partial class IPPermissionView : UserControl, IIPPermissionView
    {
        public IPPermissionView()
        {
            InitializeComponent();
        }

        #region IIPPermissionView

        public void BeginEdit()
        {
            bindIPAddrGroup.BeginEdit();
        }

        public void CancelEdit()
        {
            bindIPAddrGroup.CancelEdit();
        }

        /// <summary>
        /// The returned flag tells the caller whether the commit went through.
        /// </summary>
        public bool CommitEdit()
        {
          return bindIPAddrGroup.CommitEdit();
        }

        public string ErrorMessage { get; private set; }

        private void UserControlError(object sender, ValidationErrorEventArgs e)
        {
            // Only added errors are recorded, so each new error's content replaces the earlier
            // message.
            if (e.Action == ValidationErrorEventAction.Added)
            {
                ErrorMessage = e.Error.ErrorContent.ToString();
            }
        }

        public string ViewName
        {
            get
            {
                // Uses the runtime type, giving "IPPermissionView" for this class.
                return this.GetType().Name;
            }
        }

        #endregion
    }
}
