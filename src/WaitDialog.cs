namespace Obvelio.OfficeTFSConnector.Common
{
    using System;

    using System.Windows.Forms;

    /// <summary>
    /// Parameter types that an overload does not use are instantiated as Object.
    /// </summary>
    internal class WaitDialog<T, U> : WaitDialogBase
    {
        /// <summary>
        /// The method runs the first non-null delegate in the order one-parameter, two-parameter,
        /// no-parameter.
        /// </summary>
        MethodWithUIFeedback.DialogMethodOneParam<T> _methodToExecuteOneParam;
        MethodWithUIFeedback.DialogMethodTwoParams<T, U> _methodToExecuteTwoParams;
        MethodWithUIFeedback.DialogMethodNoParam _methodToExecuteNoParam;

        T _param1;
        U _param2;

        /// <summary>
        /// Guards OnActivated, which runs each time the form is activated again.
        /// </summary>
        Boolean _executed;
        Exception _executionException;

        public MethodWithUIFeedback.DialogMethodOneParam<T> MethodToExecuteOneParam
        {
            get { return _methodToExecuteOneParam; }
            set { _methodToExecuteOneParam = value; }
        }

        public MethodWithUIFeedback.DialogMethodTwoParams<T, U> MethodToExecuteTwoParams
        {
            get { return _methodToExecuteTwoParams; }
            set { _methodToExecuteTwoParams = value; }
        }

        public MethodWithUIFeedback.DialogMethodNoParam MethodToExecuteNoParam
        {
            get { return _methodToExecuteNoParam; }
            set { _methodToExecuteNoParam = value; }
        }

        /// <summary>
        /// Contains the exception that may have occurred during method execution.
        /// </summary>
        public Exception ExecutionException
        {
            get { return _executionException; }
        }

        /// <summary>
        /// Parametre to be passed to the method when executing.
        /// </summary>
        public T Param1
        {
            get { return _param1; }
            set { _param1 = value; }
        }

        /// <summary>
        /// Parametre to be passed to the method when executing
        /// </summary>
        public U Param2
        {
            get { return _param2; }
            set { _param2 = value; }
        }


        /// <summary>
        /// Initializes a new instance of the WaitDialog&lt;P1&gt; class.
        /// </summary>
        internal WaitDialog() // to prevent from instanceing outside
        {
        }

        /// <summary>
        /// Executes a method when dialog is shown.
        /// </summary>
        /// <param name="e"></param>
        protected override void OnActivated(EventArgs e)
        {
            base.OnActivated(e);

            // DoEvents lets the dialog draw and show the wait cursor before the blocking method
            // starts.
            this.BringToFront();
            Cursor = Cursors.WaitCursor;
            Application.DoEvents();

            // We only want to execute the code once (remember the form can
            // be hidden and restored during the course of the method,
            // which would have otherwise resulted in the code being run 
            // more than once).
            // the main methos reentrancy protecion is required here too, just to make sure.
            if (_executed)
                return;
            // Set before running, so a reactivation during the method's own DoEvents does not
            // start it a second time.
            _executed = true;
            _executionException = null;

            // With no delegate set, calling the null no-parameter delegate throws, and that
            // exception is captured like any other.
            try
            {
                // Execute the method
                if (_methodToExecuteOneParam != null)
                    _methodToExecuteOneParam(_param1);
                else if (_methodToExecuteTwoParams != null)
                    _methodToExecuteTwoParams(_param1, _param2);
                else
                    _methodToExecuteNoParam();
            }
            catch(Exception ex)
            {
                // This method has different generic parametres, some of which may be exceptions
                // we need to capture them and pass them to MethodWithUIFeedback
                _executionException = ex;
            }

            // Update any buffered UI changes
            Application.DoEvents();

            // Close the form when done
            Close();
        }
    }
}
