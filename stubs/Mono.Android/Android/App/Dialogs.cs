// Stand-in for Android's dialogs: a shown dialog is recorded as open (Host.OpenWindows) with its
// title, message, view and buttons, so the screen shows it and its buttons can be pressed.
using System;
using System.Collections.Generic;
using System.Linq;
using Android.Content;
using Android.Views;

namespace Android.App
{
	public enum DialogButtonType { Positive = -1, Negative = -2, Neutral = -3 }

	public class Dialog : Java.Lang.Object
	{
		public Dialog(Context context)
		{
			Context = context;
		}

		public Context Context { get; }

		public View ContentView { get; private set; }

		public bool IsShowing { get; private set; }

		public string Title { get; private set; }

		public void SetTitle(string title)
		{
			Title = title;
		}

		public void SetContentView(View view)
		{
			ContentView = view;
		}

		public View FindViewById(int id)
		{
			return ContentView != null ? ContentView.FindViewById(id) : null;
		}

		public virtual void Show()
		{
			if (IsShowing)
				return;
			IsShowing = true;
			Host.OpenWindows.Add(this);
		}

		public virtual void Dismiss()
		{
			if (!IsShowing)
				return;
			IsShowing = false;
			Host.OpenWindows.Remove(this);
		}

		public void Cancel()
		{
			Dismiss();
		}

		/// <summary>Stand-in: the dialog's message and buttons as the screen shows them.</summary>
		public virtual string Message {
			get { return null; }
		}

		/// <summary>Stand-in: the dialog's buttons, by their label.</summary>
		public virtual IList<string> ButtonLabels {
			get { return new string[0]; }
		}

		/// <summary>Stand-in: presses a button (positive, negative, neutral or its label); false when there is none.</summary>
		public virtual bool PressButton(string button)
		{
			return false;
		}
	}

	public class AlertDialog : Dialog
	{
		internal string message;
		internal readonly Dictionary<DialogButtonType, Tuple<string, EventHandler<DialogClickEventArgs>>> buttons = new Dictionary<DialogButtonType, Tuple<string, EventHandler<DialogClickEventArgs>>>();

		protected AlertDialog(Context context) : base(context) {}

		public void SetMessage(string text)
		{
			message = text;
		}

		public void SetButton(int whichButton, string text, EventHandler<DialogClickEventArgs> handler)
		{
			buttons[(DialogButtonType)whichButton] = Tuple.Create(text, handler);
		}

		public void SetButton(string text, EventHandler<DialogClickEventArgs> handler)
		{
			buttons[DialogButtonType.Positive] = Tuple.Create(text, handler);
		}

		public override string Message {
			get { return message; }
		}

		public override IList<string> ButtonLabels {
			get { return buttons.OrderBy(b => -(int)b.Key).Select(b => b.Value.Item1).ToList(); }
		}

		public override bool PressButton(string button)
		{
			foreach (var b in buttons)
			{
				if (string.Equals(b.Key.ToString(), button, StringComparison.OrdinalIgnoreCase) || b.Value.Item1 == button)
				{
					// The dialog is dismissed before the button's handler runs, so the handler
					// sees IsShowing false. Android runs the click listener first and dismisses
					// after it.
					Dismiss();
					if (b.Value.Item2 != null)
						b.Value.Item2(this, new DialogClickEventArgs());
					return true;
				}
			}
			return false;
		}

		public class Builder : Java.Lang.Object
		{
			private readonly AlertDialog dialog;

			public Builder(Context context)
			{
				dialog = new AlertDialog(context);
			}

			public Builder SetTitle(string title)
			{
				dialog.SetTitle(title);
				return this;
			}

			public Builder SetMessage(string message)
			{
				dialog.message = message;
				return this;
			}

			public Builder SetIconAttribute(int attrId)
			{
				return this;
			}

			public Builder SetView(View view)
			{
				dialog.SetContentView(view);
				return this;
			}

			public Builder SetPositiveButton(string text, EventHandler<DialogClickEventArgs> handler)
			{
				dialog.buttons[DialogButtonType.Positive] = Tuple.Create(text, handler);
				return this;
			}

			public Builder SetNegativeButton(string text, EventHandler<DialogClickEventArgs> handler)
			{
				dialog.buttons[DialogButtonType.Negative] = Tuple.Create(text, handler);
				return this;
			}

			public AlertDialog Create()
			{
				return dialog;
			}

		}
	}

	public class ProgressDialog : AlertDialog
	{
		public ProgressDialog(Context context) : base(context) {}

		public bool Indeterminate { get; set; }

	}
}

namespace Android.Content
{
	public class DialogClickEventArgs : EventArgs
	{
	}

	public class DialogMultiChoiceClickEventArgs : EventArgs
	{
		/// <summary>
		/// Which has no setter here, so it is always 0. In the binding it carries the index of the
		/// clicked item.
		/// </summary>
		public int Which { get; }
	}
}
