/*
 * Internal contract that lets dialog view models raise Closed as an EventHandler.
 */
using System;

namespace QuataTix.ViewModels.Dialogs
{
	interface IDialogViewModel
	{
		event EventHandler Closed;
	}
}
