/*
 * Declares asynchronous dialog display for view models. The generic ShowDialog returns the TResult
 * of a DialogViewModel<TResult>. The progress dialog can close synchronously or through an
 * awaitable immediate close.
 */
using System;
using System.Threading.Tasks;
using QuataTix.ViewModels.Dialogs;

namespace QuataTix.Infrastructure
{
	public interface IDialogManager
	{
		Task ShowDialog(DialogViewModel viewModel);

		Task<TResult> ShowDialog<TResult>(DialogViewModel<TResult> viewModel);

		Task ShowProgressDialog(string header, string message);

		Task ShowProgressDialog(string header, string message, EventHandler cancelHandler, string cancelMessage);

		void CloseProgressDialog(string header, string message);

		Task CloseProgressDialogImmediately();
	}
}
