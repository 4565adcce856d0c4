/*
 * Holds the state of one background task (texts, progress counts, display flags and the current
 * notification) for a view to read through its Get methods. Each Set method except SetActive
 * stores its value and then raises Update_Event, unless AutoRaiseUpdateEvent is false, the
 * internal suppression flag is set, or the context is inactive. Listeners re-read the state
 * through the getters. Notifications go out through PushNotification_Event and are withdrawn by
 * RemoveNotification, which also clears the HasNotif flag.
 */
using System;

namespace EvbeZa{
	public class BackgroundProgressContext : IProgressContext{
		public enum EProgressMode{
			Percentage,
			Indeterminate,
		}
		/// <summary>
		/// Bit flags combined with | into one value.
		/// </summary>
		public enum EDisplayOptions{
			ShowCollapsed=1,
			HasNotif=2,
			PreventClosing=4,
			CanCollapseExpand=8,
			Hidden=16,
		}
		public enum EAction{
			None=0,
			Dismiss=1,
			ShowInfo=0,
			CanExpand=2,
		}


		public event EventHandler Update_Event;
		public event EventHandler<Notification> PushNotification_Event;

		/// <summary>
		/// When false, setters stay silent, but an explicit InvokeUpdate_ThreadSafe still raises
		/// the event. This lets a caller batch several changes into one update.
		/// </summary>
		public bool AutoRaiseUpdateEvent=true;

		private bool __IgnoreAutoUpdate;
		public void SetMessage(string value){
			this._Message=value;
			Auto_InvokeUpdate_Threadsafe();
		}
		public void SetSubMessage(string value){
			this._SubMessage=value;
			Auto_InvokeUpdate_Threadsafe();
		}
		public void SetHeader(string value){
			this._Header=value;
			Auto_InvokeUpdate_Threadsafe();
		}
		public void SetPossibleActions(params EAction[] action){
			this._PossibleActions=action;
			Auto_InvokeUpdate_Threadsafe();
		}
		public void SetDisplayOption(EDisplayOptions mode){
			this._Display=mode;
			Auto_InvokeUpdate_Threadsafe();
		}
		public void SetDisplayOptionFlag(EDisplayOptions flag){
			// Read-modify-write of the flag set. For example, PreventClosing (4) plus HasNotif (2)
			// gives 6, and unsetting HasNotif then gives 6 & ~2 = 4.
			SetDisplayOption(GetDisplayOptions()|flag);
		}
		public void UnsetDisplayOptionFlag(EDisplayOptions flag){
			SetDisplayOption(GetDisplayOptions()&(~flag));
		}
		public void SetProgress(int val){
			this._Progress=val;
			Auto_InvokeUpdate_Threadsafe();
		}
		public void SetMaxProgress(int val){
			this._MaxProgress=val;
			Auto_InvokeUpdate_Threadsafe();
		}
		public void SetProgressMode(EProgressMode mode){
			this._ProgressMode=mode;
			Auto_InvokeUpdate_Threadsafe();
		}
		public void SetInProgress(bool? value){
			this._InProgress=value;
			Auto_InvokeUpdate_Threadsafe();
		}
		public void SetIsIndeterminate(bool val){
			SetProgressMode(val?EProgressMode.Indeterminate:EProgressMode.Percentage);
		}

		public string GetHeader(){
			return _Header;
		}
		public string GetSubMessage(){
			return _SubMessage;
		}
		public string GetMessage(){
			return _Message;
		}
		public EAction[] GetPossibleActions(){
			return _PossibleActions;
		}
		public EDisplayOptions GetDisplayOptions(){
			return _Display;
		}
		public int GetMaxProgress(){
			// An unset maximum means a scale of 100.
			return _MaxProgress==null ? 100 : _MaxProgress.Value;
		}
		public int GetProgress(){
			return _Progress;
		}
		public EProgressMode GetProgressMode(){
			return _ProgressMode;
		}
		/// <summary>
		/// Progress as a whole percent, rounded down and capped at 100. With no maximum, Progress
		/// 37 gives 37. With Progress 5 and Max 8, 0.625 gives 62. Progress 12 with Max 10 caps at
		/// 100, and Max 0 returns 0 instead of dividing.
		/// </summary>
		public int GetPercentage(){
			var maxProgress=_MaxProgress==null ? 100 : _MaxProgress.Value;
			if(maxProgress==0) return 0;

			var fraction=((double)_Progress)/maxProgress;
			if(fraction>1) fraction=1;

			return ((int)Math.Floor(fraction*100));
		}
		public bool GetIsIndeterminate(){
			return GetProgressMode()==EProgressMode.Indeterminate;
		}
		public bool WasAborted(){
			return _Aborted;
		}
		public bool? GetInProgress(){
			return _InProgress;
		}
		public bool GetActive(){
			return _active;
		}

		public Notification GetCurrentNotification(){
			return _Notification;
		}

		private Notification _Notification;
		private string _Header;
		private string _Message;
		private string _SubMessage;
		private int _Progress;
		private int? _MaxProgress;
		/// <summary>
		/// New contexts start with PreventClosing, so a hosting window cannot close until that flag
		/// is cleared.
		/// </summary>
		private EDisplayOptions _Display=EDisplayOptions.PreventClosing;
		private EAction[] _PossibleActions;
		private EProgressMode _ProgressMode;
		private bool? _InProgress;
		private bool _Aborted;
		private bool _active=true;


		private void Auto_InvokeUpdate_Threadsafe(){
			if(AutoRaiseUpdateEvent&&!__IgnoreAutoUpdate){
				InvokeUpdate_ThreadSafe();
			}
		}
		public void InvokeUpdate_ThreadSafe(){
			// An inactive context raises nothing, including on explicit calls.
			if(_active){
				Update_Event?.Raise(this,new EventArgs());
			}
		}
		public void IncProgress(){
			// Raises one update per step.
			SetProgress(GetProgress()+1);
		}
		public void Abort(){
			this._Aborted=true;
			// Suppresses the update SetInProgress would raise, then raises a single one
			// afterwards. Listeners thus see the aborted, not-in-progress state in one refresh.
			this.__IgnoreAutoUpdate=true;
			this.SetInProgress(false);
			this.__IgnoreAutoUpdate=false;
			Auto_InvokeUpdate_Threadsafe();
		}

		public void RemoveNotification(){
			// Tells any view that still holds this notification to close it.
			_Notification?.RaiseDismiss();
			_Notification=null;

			UnsetDisplayOptionFlag(EDisplayOptions.HasNotif);
		}

		public bool PushNotification(Notification notification,bool autoExpand){
			// The event is raised before the notification is stored. With autoExpand the view is
			// expanded; otherwise only the HasNotif flag is set. The return value is true when at
			// least one listener, such as an attached bar, is subscribed.
			PushNotification_Event?.Raise(this,notification);
			_Notification=notification;
			if(autoExpand){
				UnsetDisplayOptionFlag(EDisplayOptions.ShowCollapsed);
			} else{
				SetDisplayOptionFlag(EDisplayOptions.HasNotif);
			}
			return PushNotification_Event!=null;
		}

		public bool WaitForNotificationResult(Notification notif,int sleepms=100){
			if(sleepms>0) System.Threading.Thread.Sleep(sleepms);
			// Sleeps first, then returns true while Result is still -1, meaning no button has been
			// recorded yet. A caller can loop on it to poll.
			return notif.Result==-1;
		}

		public void SetActive(bool active){
			this._active=active;
		}
	}
}
