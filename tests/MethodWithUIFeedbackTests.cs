/*
 * Tests MethodWithUIFeedback. Each ExecuteMethod overload runs its delegate while one visible
 * WaitDialogBase is open and IsExecuting is true. The dialog shows the given caption, or the
 * please-wait resource text for a null caption. A failure is rethrown only after the dialog has
 * closed. A nested call runs inside the dialog that is already open and puts back the outer
 * caption and Cancelable value. A null delegate throws before any dialog opens, and a Cancel click
 * read by RefreshUI shows up as CancelRequested.
 */
using System;
using System.Linq;
using System.Windows.Forms;
using Obvelio.OfficeTFSConnector.Common.Properties;
using Xunit;

namespace Obvelio.OfficeTFSConnector.Common.Tests
{
    public class MethodWithUIFeedbackTests
    {
        static WaitDialogBase OpenDialog()
        {
            // Single() throws unless exactly one wait dialog is open, so each call here also
            // checks that no second dialog was opened, for example by a nested ExecuteMethod.
            return Application.OpenForms.OfType<WaitDialogBase>().Single();
        }

        [Fact]
        public void EachOverloadRunsItsMethodInsideTheDialog()
        {
            string seen = null;
            MethodWithUIFeedback.ExecuteMethod("Loading", false,
                delegate { seen = OpenDialog().Visible + " " + MethodWithUIFeedback.IsExecuting + " " + MethodWithUIFeedback.Caption; });
            Assert.Equal("True True Loading", seen);

            MethodWithUIFeedback.ExecuteMethod<int>("One", false, param => seen = MethodWithUIFeedback.Caption + param, 1);
            Assert.Equal("One1", seen);

            MethodWithUIFeedback.ExecuteMethod<int, string>(null, false, (param1, param2) => seen = MethodWithUIFeedback.Caption + param1 + param2, 2, "b");
            // A null caption falls back to the resource text, so the expected value is that text
            // followed by "2b".
            Assert.Equal(Resource.WaitDialog_PleaseWait + "2b", seen);
            Assert.False(MethodWithUIFeedback.IsExecuting);
        }

        [Fact]
        public void TheMethodsExceptionIsRethrownAfterTheDialogCloses()
        {
            var thrown = Assert.Throws<InvalidOperationException>(() =>
                MethodWithUIFeedback.ExecuteMethod("Failing", false, delegate { throw new InvalidOperationException("boom"); }));
            Assert.Equal("boom", thrown.Message);
            Assert.False(MethodWithUIFeedback.IsExecuting);
            Assert.Empty(Application.OpenForms.OfType<WaitDialogBase>());
        }

        [Fact]
        public void ANestedCallRunsInTheOpenDialogAndRestoresTheOuterState()
        {
            string inner = null, restored = null;
            MethodWithUIFeedback.ExecuteMethod("Outer", true, delegate
            {
                MethodWithUIFeedback.ExecuteMethod("Inner", false,
                    delegate { inner = MethodWithUIFeedback.Caption + OpenDialog().Cancelable; });
                restored = MethodWithUIFeedback.Caption + OpenDialog().Cancelable;
            });
            Assert.Equal("InnerFalse", inner);
            Assert.Equal("OuterTrue", restored);
        }

        [Fact]
        public void ANullMethodThrowsBeforeAnyDialogOpens()
        {
            Assert.Throws<ArgumentNullException>(() => MethodWithUIFeedback.ExecuteMethod("None", false, null));
            Assert.Throws<ArgumentNullException>(() => MethodWithUIFeedback.ExecuteMethod<int>("One", false, null, 1));
            Assert.Throws<ArgumentNullException>(() => MethodWithUIFeedback.ExecuteMethod<int, int>("Two", false, null, 1, 2));
            Assert.False(MethodWithUIFeedback.IsExecuting);
        }

        [Fact]
        public void ACancelClickTakenByRefreshUIShowsAsCancelRequested()
        {
            bool before = true, after = false;
            MethodWithUIFeedback.ExecuteMethod("Cancelable", true, delegate
            {
                WaitDialogBase dialog = OpenDialog();
                Button cancel = dialog.Controls.OfType<Button>().Single();
                before = MethodWithUIFeedback.CancelRequested;
                // BeginInvoke only queues the click on the message loop; it is delivered only when
                // RefreshUI pumps messages through Application.DoEvents. So "after" turns true
                // only if RefreshUI really lets the dialog take input while the method runs.
                dialog.BeginInvoke(new MethodInvoker(cancel.PerformClick));
                MethodWithUIFeedback.RefreshUI();
                after = MethodWithUIFeedback.CancelRequested;
            });
            Assert.False(before);
            Assert.True(after);
            // Once ExecuteMethod has returned, CancelRequested reads false again, so a cancel in
            // one call does not carry into the next.
            Assert.False(MethodWithUIFeedback.CancelRequested);
        }
    }
}
