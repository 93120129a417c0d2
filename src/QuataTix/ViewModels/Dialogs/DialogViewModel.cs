/*
 * Base for dialogs without a result: Close completes the internal Task that callers await, then
 * raises Closed for event handlers.
 */
using Caliburn.Micro;
using System;
using System.Threading.Tasks;

namespace QuataTix.ViewModels.Dialogs
{
    public abstract class DialogViewModel : Screen, IDialogViewModel
    {
        private readonly TaskCompletionSource<int> _tcs;

        internal Task Task
        {
            get { return _tcs.Task; }
        }

        protected DialogViewModel()
        {
            _tcs = new TaskCompletionSource<int>();
        }

        /// <summary>
        /// A second call throws from SetResult, yet the finally block still raises Closed.
        /// </summary>
        protected void Close()
        {
            try
            {
                _tcs.SetResult(0);
            }
            finally
            {
                Closed?.Invoke(this, EventArgs.Empty);
            }
        }

        public event EventHandler Closed;
    }
}
