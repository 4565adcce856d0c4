using System;

namespace EvbeZa{
	/// <summary>
	/// The job state that a progress view reads; BackgroundProgressContext implements it and
	/// ProgressbarWnd shows it.
	/// </summary>
	public interface IProgressContext{
		event EventHandler Update_Event;

		string GetHeader();
		string GetMessage();
		string GetSubMessage();
		int GetPercentage();
		bool GetIsIndeterminate();
		bool WasAborted();
		bool? GetInProgress();
		void Abort();
	}
}
