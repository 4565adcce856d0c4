/*
 * Data for a notification and the WPF elements built from it. A Notification holds a title,
 * subtitle fragments and buttons. Each button writes its choice into the notification's Result
 * when clicked, and the notification asks its host to close it by raising RequestDismiss.
 * InlineContext turns a subtitle fragment into a Run, optionally with hover colouring and a click
 * action. ButtonContext turns a button description into an ImageButton wired back to its owner.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Media;

namespace EvbeZa{
	public class Notification:IButtonContextOwner{
		public event EventHandler RequestDismiss;

		public string Title;
		public bool DoNotShowAgainCheckBox_IsVisible=false;
		public IList<InlineContext> Subtitle;
		public ButtonContext[] Buttons;

		/// <summary>
		/// -1 means no button has been chosen. ButtonClicked overwrites it.
		/// </summary>
		public int Result=-1;

		private Notification(string title,params ButtonContext[] buttons){
			this.Title=title;
			this.Buttons=buttons;

			// A notification with no buttons gets a single icon-only accept button whose action
			// raises RequestDismiss.
			if(buttons==null||buttons.Length==0){
				var btn=ButtonContext.CreateApplyButtonNoText(()=>Dismiss());
				this.Buttons=new[]{btn};
			}
			foreach(var b in this.Buttons){
				// Setting Owner lets each button report its click back through ButtonClicked.
				b.Owner=this;
			}
		}
		public Notification(string title,IEnumerable<InlineContext> subtitle_inlines,params ButtonContext[] buttons):
			this(title,buttons)
		{
			this.Subtitle=new List<InlineContext>(subtitle_inlines);
		}
		public Notification(string title,string subtitle,params ButtonContext[] buttons):
			this(title,buttons)
		{
			this.Subtitle=new List<InlineContext>();
			this.Subtitle.Add(new InlineContext(subtitle));
		}

		private void Dismiss(){
			RequestDismiss?.Raise(this,new EventArgs());
		}

		public TextBlock CreateSubtitleTextBlock(){
			var tb=new TextBlock();
			SetupTextBlockForSubtitle(tb);
			return tb;
		}
		public void SetupTextBlockForSubtitle(TextBlock tb){
			if(tb==null) return;
			tb.Inlines.Clear();
			foreach(var inl in Subtitle){
				// Turns the two-character sequence backslash-n into a real line break and stores
				// the result back into Content, so repeated setups see the converted text.
				inl.Content=inl.Content?.Replace("\\n","\n");
				tb.Inlines.Add(inl.CreateInline());
			}
		}

		/// <summary>
		/// Result is the clicked button's position in Buttons, matched by reference, unless the
		/// button carries a CustomResult. For example, the second of three buttons gives 1, a
		/// button with CustomResult 7 gives 7, and a button not in the array without a CustomResult
		/// gives -1.
		/// </summary>
		public void ButtonClicked(ButtonContext bcontext){
			var clickedIndex=-1;
			for(int i=0;i<Buttons.Length;i++){
				if(Buttons[i]==bcontext){
					clickedIndex=i;
					break;
				}
			}
			this.Result=bcontext.CustomResult.HasValue ? bcontext.CustomResult.Value : clickedIndex;
		}

		public void RaiseDismiss(){
			RequestDismiss?.Raise(this,new EventArgs());
		}
	}

	public class InlineContext{
		public string Content;
		public Brush Foreground;
		public Brush HoverBrush;
		public Action OnClick;

		public InlineContext(string content,Brush foreground,Brush onHover,Action onClick){
			this.Content=content;
			this.Foreground=foreground;
			this.HoverBrush=onHover;
			this.OnClick=onClick;
		}
		public InlineContext(string content):
			this(content,null,null,null)
		{
		}

		/// <summary>
		/// Each call builds a new element. The hover handlers capture that element.
		/// </summary>
		public Inline CreateInline(){
			var run=new Run(Content??"");
			if(Foreground!=null){
				run.SetValue(Run.ForegroundProperty,Foreground);
			}
			if(HoverBrush!=null){
				run.MouseEnter+=(o,a)=>{
					// SetCurrentValue leaves the local Foreground in place. On leave,
					// InvalidateProperty recomputes the value from its sources, which drops the
					// hover brush.
					run.SetCurrentValue(Run.ForegroundProperty,HoverBrush);
				};
				run.MouseLeave+=(o,a)=>{
					run.InvalidateProperty(Run.ForegroundProperty);
				};
			}

			Inline inl;
			if(OnClick!=null){
				// A NavigateUri is assigned because a Hyperlink raises RequestNavigate on click
				// only when one is set. The handler runs OnClick.
				var hl=new System.Windows.Documents.Hyperlink(run){
					NavigateUri=new Uri("https://www.vendor.example/"),
				};
				hl.RequestNavigate+=(o,a)=>{
					OnClick();
				};
				inl=hl;
			} else{
				inl=run;
			}

			return inl;
		}
	}
	public class ButtonContext{
		public string KeywordIcon;
		public string KeywordText;
		public string KeywordDescription;

		/// <summary>
		/// When set, this replaces the button's index as the owner's Result.
		/// </summary>
		public int? CustomResult=null;
		public bool IsEnabled;
		public Action OnClick;

		public IButtonContextOwner Owner;

		public ButtonContext(string keywordText,string keywordDescription,string keywordIcon,Action onClick,bool isEnabled=true){
			this.KeywordDescription=keywordDescription;
			this.KeywordIcon=keywordIcon;
			this.KeywordText=keywordText;
			this.OnClick=onClick;
			this.IsEnabled=isEnabled;
		}

		public ImageButton CreateButton(){
			var btn=new ImageButton{
				KeywordIcon=this.KeywordIcon,
				KeywordText=this.KeywordText,
				KeywordDescription=this.KeywordDescription,
				IsEnabled=this.IsEnabled
			};
			btn.Click+=Btn_Click;
			// A button with only an icon gets the no-text style. All four factory methods below
			// produce such buttons.
			if(!string.IsNullOrEmpty(KeywordIcon)&&string.IsNullOrEmpty(KeywordDescription)&&string.IsNullOrEmpty(KeywordText)){
				//icon only
				btn.Style=(Style)btn.FindResource("ImageButtonNoTextStyle");
			}

			return btn;
		}

		private void Btn_Click(object sender,System.Windows.RoutedEventArgs e){
			// The owner records the result before OnClick runs. A default dismiss action therefore
			// sees Result already set.
			if(Owner!=null) Owner.ButtonClicked(this);
			OnClick?.Invoke();
		}




		/// <summary>
		/// Factories for icon-only buttons. Each passes empty text and description, and the string
		/// names an icon resource.
		/// </summary>
		public static ButtonContext CreateApplyButtonNoText(Action action){
			return new ButtonContext(
				"","","Accept.Icon",action
				);
		}
		public static ButtonContext CreateCancelButtonNoText(Action action){
			return new ButtonContext(
				"","","Cancel.Icon",action
				);
		}
		public static ButtonContext CreateContinueButtonNoText(Action action){
			return new ButtonContext(
				"","","ArrowNext.Icon",action
				);
		}
		public static ButtonContext CreateRetryButtonNoText(Action action){
			return new ButtonContext(
				"","","Retry.Icon",action
				);
		}
	}
}
