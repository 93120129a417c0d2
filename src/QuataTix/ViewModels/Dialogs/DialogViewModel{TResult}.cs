/*
 * Base for dialogs that return a value: Close passes the result to the internal Task that callers
 * await, then raises Closed for event handlers.
 */
using Caliburn.Micro;
using NLog;
using System;
using System.Threading.Tasks;

namespace QuataTix.ViewModels.Dialogs
{
    public abstract class DialogViewModel<TResult> : Screen, IDialogViewModel
    {
        private readonly TaskCompletionSource<TResult> _tcs;

        private readonly Logger _logger = NLog.LogManager.GetLogger("Dialog");

        internal Task<TResult> Task
        {
            get { return _tcs.Task; }
        }

        protected DialogViewModel()
        {
            _tcs = new TaskCompletionSource<TResult>();
        }

        /// <summary>
        /// A repeated call fails in SetResult; the error is only logged, and Closed is raised
        /// again.
        /// </summary>
        protected void Close(TResult result)
        {
            try
            {
                _tcs.SetResult(result);
            }
            catch (Exception e)
            {
                _logger.Error(e);
            }
            finally
            {
                Closed?.Invoke(this, EventArgs.Empty);
            }
        }

        public event EventHandler Closed;
    }
}
