/*
 * A WPF user control that mirrors a BackgroundProgressContext onto bindable properties and shows
 * that context's notifications. Assigning Context subscribes to the context's update and
 * notification events. Each update re-reads the whole context in UpdateFromContext, and the
 * property setters raise PropertyChanged only on a real change, so the XAML bindings rooted at the
 * control refresh. A pushed Notification is drawn into the notification panel and kept until its
 * RequestDismiss fires, which clears it from both the view and the context. CreateWindow hosts the
 * control in a borderless transparent window, and the context's PreventClosing flag can cancel
 * that window's closing.
 */
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using System.Windows;
using System.Windows.Controls;

namespace EvbeZa{
	public partial class BackgroundProgressBar : UserControl, System.ComponentModel.INotifyPropertyChanged{
		public static readonly DependencyProperty ForceHideSubtitlesProperty = DependencyProperty.Register("ForceHideSubtitles",typeof(bool),typeof(BackgroundProgressBar),new PropertyMetadata(
			false /*default*/,
			OnForceHideSubtitlesChanged
			));
		public bool ForceHideSubtitles{
			get { return (bool)GetValue(ForceHideSubtitlesProperty); }
			set { SetValue(ForceHideSubtitlesProperty,value); }
		}
		/// <summary>
		/// Static property-changed callback. It forwards the new value to the instance that owns
		/// the property.
		/// </summary>
		private static void OnForceHideSubtitlesChanged(DependencyObject d,DependencyPropertyChangedEventArgs e){
			((BackgroundProgressBar)d).setForceHideSubtitles((bool)e.NewValue);
		}
		private void setForceHideSubtitles(bool newValue){
			// Collapsed rather than Hidden, so the subtitles give up their layout space when
			// forced off.
			subtitlesPanel.Visibility=newValue ? Visibility.Collapsed : Visibility.Visible;
		}
		public BackgroundProgressBar(){
			InitializeComponent();
			// The XAML bindings resolve against this control's own properties, and
			// raisePropChanged keeps them current.
			this.DataContext=this;
		}

		private BackgroundProgressContext _Context;
		public BackgroundProgressContext Context{
			get{ return _Context; }
			// The old context is detached before the new one is attached. Assigning the same
			// context again therefore leaves exactly one subscription per event instead of
			// doubling the handlers.
			set{
				if(_Context!=null){
					_Context.Update_Event-=_Context_Update;
				}
				if(value!=null){
					value.Update_Event+=_Context_Update;
				}
				if(_Context!=null){
					_Context.PushNotification_Event-=_Context_PushNotification;
				}
				if(value!=null){
					value.PushNotification_Event+=_Context_PushNotification;
				}

				_Context=value;
				// Pulls the new context's state straight away, so the view does not wait for the
				// next update event. A null context leaves the displayed values as they were.
				UpdateFromContext();
			}
		}

		private string _Header;
		public string Header{
			get { return _Header; }
			protected set{
				if(value==_Header) return;
				_Header=value;
				raisePropChanged();
			}
		}

		private string _Message;
		public string Message{
			get { return _Message; }
			protected set{
				if(value==_Message) return;
				_Message=value;
				raisePropChanged();
			}
		}

		private string _SubMessage;
		public string SubMessage{
			get { return _SubMessage; }
			protected set{
				if(value==_SubMessage) return;
				_SubMessage=value;
				raisePropChanged();
			}
		}

		private int _ProgressPercentage;
		public int ProgressPercentage{
			get { return _ProgressPercentage; }
			protected set{
				if(value==_ProgressPercentage) return;
				_ProgressPercentage=value;
				raisePropChanged();
			}
		}

		private bool _IsExpanded;
		public bool IsExpanded{
			get { return _IsExpanded; }
			set{
				// The early return also ends the loop started from UpdateFromContext. The flag
				// change below raises an update, and the nested UpdateFromContext then finds the
				// value already stored here.
				if(value==_IsExpanded) return;
				_IsExpanded=value;

				if(value){
					// Writes the expand state back into the context's ShowCollapsed flag, so the
					// context stays the source of truth.
					Context?.UnsetDisplayOptionFlag(BackgroundProgressContext.EDisplayOptions.ShowCollapsed);
				} else{
					Context?.SetDisplayOptionFlag(BackgroundProgressContext.EDisplayOptions.ShowCollapsed);
				}

				raisePropChanged();
			}
		}

		/// <summary>
		/// Runs CloseWindow synchronously on the UI thread, so it can be called from a worker
		/// thread. It returns false only when Invoke throws, and true otherwise.
		/// </summary>
		public bool TryCloseWnd(){
			try{
				this.Dispatcher.Invoke(()=>{
					return CloseWindow();
				});
			}
			catch(Exception){
				return false;
			}
			return true;
		}

		private bool CloseWindow(){
			// Hides the progress element and detaches its DataContext; the hosting Window itself
			// stays open.
			progressBar.DataContext=null;
			progressBar.Visibility=Visibility.Collapsed;
			return true;
		}

		private bool _HasNotif;
		public bool HasNotif{
			get { return _HasNotif; }
			protected set{
				if(value==_HasNotif) return;
				_HasNotif=value;
				raisePropChanged();
			}
		}

		private bool _ShowNotification;
		public bool ShowNotification{
			get { return _ShowNotification; }
			set{
				if(value==_ShowNotification) return;
				_ShowNotification=value;
				raisePropChanged();
			}
		}

		private bool _IsIndeterminate;
		public bool IsIndeterminate{
			get { return _IsIndeterminate; }
			protected set{
				if(value==_IsIndeterminate) return;
				_IsIndeterminate=value;
				raisePropChanged();
			}
		}

		private Visibility _VisibleValue;
		public Visibility VisibleValue{
			get { return _VisibleValue; }
			set{
				if(value==_VisibleValue) return;
				_VisibleValue=value;
				raisePropChanged();
			}
		}

		private bool _IsInProgress;
		public bool IsInProgress{
			get { return _IsInProgress; }
			protected set{
				if(value==_IsInProgress) return;
				_IsInProgress=value;
				raisePropChanged();
			}
		}

		/// <summary>
		/// Copies every displayed value from the context. Setters that see no change stay silent.
		/// </summary>
		public void UpdateFromContext(){
			var ctx=Context;
			if(ctx==null) return;

			this.Header=ctx.GetHeader();
			this.Message=ctx.GetMessage();
			this.SubMessage=ctx.GetSubMessage();
			// Expanded is the inverse of ShowCollapsed. Because this goes through the IsExpanded
			// setter, it can raise one more update from the context.
			this.IsExpanded=!ctx.GetDisplayOptions().HasFlag(BackgroundProgressContext.EDisplayOptions.ShowCollapsed);
			this.HasNotif= ctx.GetDisplayOptions().HasFlag(BackgroundProgressContext.EDisplayOptions.HasNotif);
			// An unknown (null) in-progress state counts as not in progress.
			this.IsInProgress=ctx.GetInProgress().GetValueOrDefault(false);
			this.ProgressPercentage=ctx.GetPercentage();
			// The bar shows the indeterminate animation only while the task is running. For
			// example, a context in Indeterminate mode with InProgress false shows as determinate.
			this.IsIndeterminate=ctx.GetIsIndeterminate()&&ctx.GetInProgress().GetValueOrDefault(false);

			// Hidden keeps the control's layout space, unlike Collapsed.
			this.VisibleValue=ctx.GetDisplayOptions().HasFlag(BackgroundProgressContext.EDisplayOptions.Hidden) ? Visibility.Hidden : Visibility.Visible;
		}

		private Notification _Notification;
		private void UpdateNotificationView(){
			// With no current notification, the panel is cleared back to empty text and no
			// buttons.
			if(_Notification==null){
				NotificationButtonPanel.Children.Clear();
				NotificationHeaderLabel.Content="";
				NotificationDescriptionLabel.Text="";
				NotificationDescriptionLabel.Inlines.Clear();
				return;
			}

			{//buttons
				// Cleared before rebuilding, so pushing a second notification does not pile its
				// buttons onto the first one's.
				NotificationButtonPanel.Children.Clear();
				if(_Notification.Buttons!=null){
					foreach(var buttonContext in _Notification.Buttons){
						var btn=buttonContext.CreateButton();
						btn.Margin=new Thickness(2.5);
						NotificationButtonPanel.Children.Add(btn);
					}
				}
			}

			NotificationHeaderLabel.Content=_Notification.Title??"";
			_Notification.SetupTextBlockForSubtitle(NotificationDescriptionLabel);

			NotificationDoNotShowAgainCheckBox.Visibility=_Notification.DoNotShowAgainCheckBox_IsVisible?Visibility.Visible:Visibility.Collapsed;
		}

		/// <summary>
		/// Shared by every instance. Each CreateWindow call takes the next number, which gives
		/// distinct titles such as BackgroundProgressBarWnd-0, then BackgroundProgressBarWnd-1.
		/// </summary>
		private static int WindowIdentifier = 0;

		private void PushNotification(Notification notif){
			if(notif==null) return;
			// Only the current notification stays subscribed. A dismiss request from a replaced
			// notification no longer reaches this control.
			if(_Notification!=null){
				_Notification.RequestDismiss-=Notification_RequestDismiss;
			}
			_Notification=notif;
			_Notification.RequestDismiss+=Notification_RequestDismiss;
			UpdateNotificationView();
			ShowNotification=true;
			
			var wnd=Window.GetWindow(this);
			// A hidden control or window is brought up topmost so that the notification is seen,
			// but only when the helper check allows the window to show.
			if((this.Visibility==Visibility.Hidden)||(wnd!=null&&!wnd.IsVisible)){
				//Window is hidden, show

				if(wnd!=null&&ZZHelper.WindowHelper.VerifyWindowCanShow(wnd)){
					wnd.Topmost=true;
					wnd.Show();
					wnd.Activate();
				}
			}
		}

		private void DismissNotification(){
			if(_Notification!=null){
				// The handler must be detached before RemoveNotification. That call raises
				// RequestDismiss on the context's notification, which is the same object pushed
				// here, and a handler still attached would re-enter this method.
				_Notification.RequestDismiss-=Notification_RequestDismiss;
			}
			// Also clears HasNotif in the context, which raises an update through the
			// display-option setter.
			Context.RemoveNotification();
			_Notification=null;
			ShowNotification=false;
			UpdateNotificationView();

			var wnd=Window.GetWindow(this);
			if(wnd!=null){
				// Drops the topmost state set in PushNotification.
				wnd.Topmost=false;
				wnd.Show();
			}
		}

		private void Notification_RequestDismiss(object sender,EventArgs e){
			DismissNotification();
		}

		private void _Context_PushNotification(object sender,Notification e){
			PushNotification(e);
		}

		private void _Context_Update(object sender,EventArgs e){
			UpdateFromContext();
		}

		public Window CreateWindow(){
			var wnd=new Window{
				Padding=new Thickness(0),
				WindowStyle=WindowStyle.None,
				AllowsTransparency=true,
				Background=System.Windows.Media.Brushes.Transparent,
				ShowInTaskbar=false
			};
			// The title is numbered from the static counter.
			wnd.Title=string.Format("BackgroundProgressBarWnd-{0}",WindowIdentifier++);
			wnd.Content=this;

			wnd.Closing+=Wnd_Closing;
			return wnd;
		}

		/// <summary>
		/// Closing is cancelled while a context is attached and PreventClosing is set; with no
		/// context the window closes.
		/// </summary>
		private void Wnd_Closing(object sender,System.ComponentModel.CancelEventArgs e){
			e.Cancel=Context!=null&&(Context.GetDisplayOptions().HasFlag(BackgroundProgressContext.EDisplayOptions.PreventClosing));
		}

		public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;
		private void raisePropChanged([CallerMemberName] string propertyName=null){
			PropertyChanged?.Invoke(this,new System.ComponentModel.PropertyChangedEventArgs(propertyName));
		}
	}
}
