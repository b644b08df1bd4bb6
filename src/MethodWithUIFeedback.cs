namespace Obvelio.OfficeTFSConnector.Common
{
    using System;
    using System.Windows.Forms;
using Obvelio.OfficeTFSConnector.Common.Properties;

    /// <summary>
    /// This class provides UI feedback to the user when invoking methods that take some time to execute.
    /// </summary>
    public static class MethodWithUIFeedback
    {
        /// <summary>
        /// One slot per thread, so a nested call on the same thread reuses the dialog that is
        /// already open.
        /// </summary>
        [ThreadStatic] static WaitDialogBase _currentWaitDialog;

        #region Public interface
        /// <summary>
        /// Executes a mehtod that doesnt't take any parametres.
        /// </summary>
        /// <param name="caption">Dialog caption</param>
        /// <param name="cancelable">Indicates wether the user can cancel the execution.</param>
        /// <param name="method">Method that takes no parametres.</param>
        public static void ExecuteMethod(string caption, bool cancelable, DialogMethodNoParam method)
        {
            // Checked before any dialog is created, so a null method never opens a dialog.
            if (method == null)
                throw new ArgumentNullException("method", "You must supply the method to execute.");

            // Methods with UI feedbag are not reentrant. However, this method has a boolean flag Cancelable that can contro; if user can cancel the loop.
            // Because the consumer should be able to prevent the user from hitting Cancel during critical operation, we reqiuire that
            // method is reentrant.
            if (_currentWaitDialog != null)
            {
                // A nested call runs the method directly inside the open dialog, showing its own
                // caption and cancel setting and then restoring the outer ones, also when it throws.
                bool oldCancelable = _currentWaitDialog.Cancelable;
                string oldCaption = _currentWaitDialog.Caption;

                _currentWaitDialog.Caption = caption;
                _currentWaitDialog.Cancelable = cancelable;
                try
                {
                    method();
                }
                finally
                {
                    // Restore the old caption
                    _currentWaitDialog.Caption = oldCaption;
                    _currentWaitDialog.Cancelable = oldCancelable;
                }
            }
            else
            {
                // The first call on this thread creates the dialog, and ShowDialog blocks until
                // the method has run and the dialog closes.
                WaitDialog<Object, Object> waitDialog = PrepareDialog<Object, Object>(caption);

                waitDialog.MethodToExecuteNoParam = method;
                // Set before ShowDialog because the method starts once the dialog is activated.
                waitDialog.Cancelable = cancelable;

                // The dialog will execute the method when it is shown
                waitDialog.ShowDialog();

                // refresh the main window
                waitDialog.RefreshUI();

                // Dialog may encapsulate an exception that occurred inside a method. Get the dialog's exception now.
                Exception ex = waitDialog.ExecutionException;

                // Method has finished, dispose the dialog
                DisposeDialog(waitDialog);

                // Re-throw the exception, if any.
                if (ex != null)
                    throw waitDialog.ExecutionException;
            }
        }

        /// <summary>
        /// Executes a mehtod that takes one parameter.
        /// </summary>
        /// <typeparam name="P1">Type of the first parameter.</typeparam>
        /// <param name="caption">Dialog caption</param>
        /// <param name="cancelable">Indicates wether the user can cancel the execution.</param>
        /// <param name="method">Method that takes one parameter.</param>
        /// <param name="param">Parametre to be supplied to the method.</param>
        public static void ExecuteMethod<P1>(string caption, bool cancelable, DialogMethodOneParam<P1> method, P1 param)
        {
            if (method == null)
                throw new ArgumentNullException("method", "You must supply the method to execute.");

            // Methods with UI feedbag are not reentrant. However, this method has a boolean flag Cancelable that can contro; if user can cancel the loop.
            // Because the consumer should be able to prevent the user from hitting Cancel during critical operation, we reqiuire that
            // method is reentrant.
            if (_currentWaitDialog != null)
            {
                // Same nesting rule as the no-parameter overload.
                bool oldCancelable = _currentWaitDialog.Cancelable;
                string oldCaption = _currentWaitDialog.Caption;

                _currentWaitDialog.Caption = caption;
                _currentWaitDialog.Cancelable = cancelable;
                try
                {
                    method(param);
                }
                finally
                {
                    // Restore the old caption
                    _currentWaitDialog.Caption = oldCaption;
                    _currentWaitDialog.Cancelable = oldCancelable;
                }
            }
            else
            {
                // The second type argument is unused in this form.
                WaitDialog<P1, Object> waitDialog = PrepareDialog<P1, Object>(caption);

                waitDialog.MethodToExecuteOneParam = method;
                // Stored on the dialog, which passes it to the method when activated.
                waitDialog.Param1 = param;
                waitDialog.Cancelable = cancelable;

                // The dialog will execute the method when it is shown
                waitDialog.ShowDialog();

                // refresh the main window
                waitDialog.RefreshUI();

                // Dialog may encapsulate an exception that occurred inside a method. Get the dialog's exception now.
                Exception ex = waitDialog.ExecutionException;

                // Method has finished, dispose the dialog
                DisposeDialog(waitDialog);

                // Re-throw the exception, if any.
                if (ex != null)
                    throw waitDialog.ExecutionException;
            }
        }

        /// <summary>
        /// Executes a mehtod that takes two parameters.
        /// </summary>
        /// <typeparam name="P1">Type of the first parameter.</typeparam>
        /// <typeparam name="P2">Type of the second parameter</typeparam>
        /// <param name="caption">Dialog caption</param>
        /// <param name="cancelable">Indicates wether the user can cancel the execution.</param>
        /// <param name="method">Method that takes two parameters.</param>
        /// <param name="param1">First parameter to be supplied to the method.</param>
        /// <param name="param2">Second parameter to be supplied to the method.</param>
        public static void ExecuteMethod<P1, P2>(string caption, bool cancelable, DialogMethodTwoParams<P1, P2> method, P1 param1, P2 param2)
        {
            // Same argument check and nesting rule as the other overloads.
            if (method == null)
                throw new ArgumentNullException("method", "You must supply the method to execute.");

            // Methods with UI feedbag are not reentrant. However, this method has a boolean flag Cancelable that can contro; if user can cancel the loop.
            // Because the consumer should be able to prevent the user from hitting Cancel during critical operation, we reqiuire that
            // method is reentrant.
            if (_currentWaitDialog != null)
            {
                bool oldCancelable = _currentWaitDialog.Cancelable;
                string oldCaption = _currentWaitDialog.Caption;

                _currentWaitDialog.Caption = caption;
                _currentWaitDialog.Cancelable = cancelable;
                try
                {
                    method(param1, param2);
                }
                finally
                {
                    // Restore the old caption
                    _currentWaitDialog.Caption = oldCaption;
                    _currentWaitDialog.Cancelable = oldCancelable;
                }
            }
            else
            {
                // Create the dialog
                WaitDialog<P1, P2> waitDialog = PrepareDialog<P1, P2>(caption);

                // Only this delegate is set, which makes the dialog call the two-parameter form.
                waitDialog.MethodToExecuteTwoParams = method;
                waitDialog.Param1 = param1;
                waitDialog.Param2 = param2;
                waitDialog.Cancelable = cancelable;

                // The dialog will execute the method when it is shown
                waitDialog.ShowDialog();

                // refresh the main window
                waitDialog.RefreshUI();

                // Dialog may encapsulate an exception that occurred inside a method. Get the dialog's exception now.
                Exception ex = waitDialog.ExecutionException;

                // Method has finished, dispose the dialog
                DisposeDialog(waitDialog);

                // Re-throw the exception, if any.
                if (ex != null)
                    throw waitDialog.ExecutionException;
            }
        }

        #endregion

       
        /// <summary>
        /// Prepares the dialog for the method to execute.
        /// </summary>
        /// <typeparam name="P1">First parameter of the method.</typeparam>
        /// <typeparam name="P2">Second parameter of the method.</typeparam>
        /// <param name="caption">Dialog caption.</param>
        /// <returns></returns>
        static WaitDialog<P1, P2> PrepareDialog<P1, P2>(string caption)
        {
            // Create the dialog
            WaitDialog<P1, P2> waitDialog = new WaitDialog<P1, P2>();

            // Set the current waiting dialog.
            _currentWaitDialog = waitDialog;

            // Set the status label and title bar text
            if (caption == null)
                waitDialog.Caption = Resource.WaitDialog_PleaseWait;
            else
                waitDialog.Caption = caption;
            // The title bar shows the raw caption, so with a null caption the title is empty while
            // the status shows the default text.
            waitDialog.Text = caption;
            return waitDialog;
        }

        /// <summary>
        /// Disposes the dialog when method has been executed.
        /// </summary>
        /// <param name="dialog">Dialog to dispose.</param>
        static void DisposeDialog(WaitDialogBase dialog)
        {
            // Cleared before Dispose so later calls on this thread open a new dialog.
            _currentWaitDialog = null;

            dialog.Dispose();
        }

        #region DialogMethod delegates
        /// <summary>
        /// Represetns a method with no parametres
        /// </summary>
        public delegate void DialogMethodNoParam();

        /// <summary>
        /// Represents method with one parametre.
        /// </summary>
        /// <typeparam name="T">Parametre type.</typeparam>
        /// <param name="param">Parametre.</param>
        public delegate void DialogMethodOneParam<T>(T param);

        /// <summary>
        /// Represents method with two parameters.
        /// </summary>
        /// <typeparam name="T">First parametre type.</typeparam>
        /// <typeparam name="U">Second parametre type.</typeparam>
        /// <param name="param1">First parametre.</param>
        /// <param name="param2">Second paametre.</param>
        public delegate void DialogMethodTwoParams<T, U>(T param1, U param2);
        #endregion

        #region Public properties and methods
        /// <summary>
        /// Forces the executing dialog to refresh UI.
        /// </summary>
        public static void RefreshUI()
        {
            // Without an open dialog this does nothing.
            if (_currentWaitDialog != null)
                _currentWaitDialog.RefreshUI();
        }

        /// <summary>
        /// Gets or sets the status caption.
        /// </summary>
        public static string Caption
        {
            // Returns an empty string when nothing is executing.
            get { if (_currentWaitDialog != null) return _currentWaitDialog.Caption; else return string.Empty; }
            set { if (_currentWaitDialog != null) _currentWaitDialog.Caption = value; }
        }

        /// <summary>
        /// Gets a value that indicated if operation is executing.
        /// </summary>
        public static bool IsExecuting
        {
            get { return _currentWaitDialog != null; }
        }

        /// <summary>
        /// Gets a value that indicates wether the user clicked on Cancel.
        /// </summary>
        public static bool CancelRequested
        {
            // False when no dialog is open, so code called outside a dialog never sees a cancel
            // request.
            get { return (_currentWaitDialog == null) ? false : _currentWaitDialog.CancelRequested; }
        }
        #endregion
    }
}
