// Stand-in for Android's layout containers and simple widgets: they keep their state.
using System;
using Android.Content;
using Android.Util;
using Android.Views;

namespace Android.Widget
{
	public class FrameLayout : ViewGroup
	{
		public FrameLayout(Context context) : base(context) {}

		public FrameLayout(Context context, IAttributeSet attrs) : base(context, attrs) {}
	}

	public class RelativeLayout : ViewGroup
	{
		public RelativeLayout(Context context) : base(context) {}

		public RelativeLayout(Context context, IAttributeSet attrs) : base(context, attrs) {}

		public new class LayoutParams : ViewGroup.LayoutParams
		{
			public LayoutParams(int width, int height) : base(width, height) {}
		}
	}

	public class ScrollView : FrameLayout
	{
		public ScrollView(Context context) : base(context) {}

		public ScrollView(Context context, IAttributeSet attrs) : base(context, attrs) {}
	}

	public class GridLayout : ViewGroup
	{
		public GridLayout(Context context) : base(context) {}

		public GridLayout(Context context, IAttributeSet attrs) : base(context, attrs) {}
	}

	public class Button : TextView
	{
		public Button(Context context) : base(context) {}

		public Button(Context context, IAttributeSet attrs) : base(context, attrs) {}
	}

	/// <summary>A button with a checked state that a click flips.</summary>
	public class CompoundButton : Button, ICheckable
	{
		private bool isChecked;

		public CompoundButton(Context context) : base(context) {}

		public CompoundButton(Context context, IAttributeSet attrs) : base(context, attrs)
		{
			isChecked = attrs != null && attrs.GetAttributeValue(null, "checked") == "true";
		}

		public virtual bool Checked {
			get { return isChecked; }
			set {
				if (isChecked == value)
					return;
				isChecked = value;
			}
		}

		public virtual void Toggle()
		{
			Checked = !Checked;
		}

		/// <summary>A click toggles the button, so it always takes the click.</summary>
		public override bool PerformClick()
		{
			Toggle();
			base.PerformClick();
			// Always true here, whereas Android returns whether a click listener ran.
			return true;
		}
	}

	public class CheckBox : CompoundButton
	{
		public CheckBox(Context context) : base(context) {}

		public CheckBox(Context context, IAttributeSet attrs) : base(context, attrs) {}
	}

	public class ToggleButton : CompoundButton
	{
		public ToggleButton(Context context) : base(context) {}

		public ToggleButton(Context context, IAttributeSet attrs) : base(context, attrs) {}
	}

	/// <summary>A radio button: a click checks it and unchecks the other buttons of its group.</summary>
	public class RadioButton : CompoundButton
	{
		public RadioButton(Context context) : base(context) {}

		public RadioButton(Context context, IAttributeSet attrs) : base(context, attrs) {}

		public override void Toggle()
		{
			if (Checked)
				return;
			// Only Toggle unchecks the other buttons here; on Android the RadioGroup unchecks them
			// whenever any button becomes checked, including through Checked.
			Checked = true;
			if (Parent is RadioGroup)
			{
				RadioGroup group = (RadioGroup)Parent;
				for (int i = 0; i < group.ChildCount; i++)
				{
					RadioButton other = group.GetChildAt(i) as RadioButton;
					if (other != null && other != this)
						other.Checked = false;
				}
			}
		}
	}

	public class RadioGroup : LinearLayout
	{
		public RadioGroup(Context context) : base(context) {}

		public RadioGroup(Context context, IAttributeSet attrs) : base(context, attrs) {}
	}

	public class EditText : TextView
	{
		public EditText(Context context) : base(context) {}

		public EditText(Context context, IAttributeSet attrs) : base(context, attrs) {}
	}

	/// <summary>A search field: its query, submitted or not, goes to its query listener.</summary>
	public class SearchView : LinearLayout
	{
		private IOnQueryTextListener listener;
		private string query = string.Empty;

		public SearchView(Context context) : base(context) {}

		public SearchView(Context context, IAttributeSet attrs) : base(context, attrs) {}

		public interface IOnQueryTextListener
		{
			bool OnQueryTextChange(string newText);
			bool OnQueryTextSubmit(string query);
		}

		public string Query {
			get { return query; }
		}

		public void SetOnQueryTextListener(IOnQueryTextListener listener)
		{
			this.listener = listener;
		}

		public void SetQuery(string text, bool submit)
		{
			query = text ?? string.Empty;
			if (listener != null)
			{
				listener.OnQueryTextChange(query);
				if (submit)
					listener.OnQueryTextSubmit(query);
			}
		}
	}

	public class Toast : Java.Lang.Object
	{
		private readonly string text;

		private Toast(string text)
		{
			this.text = text;
		}

		public static Toast MakeText(Context context, string text, ToastLength duration)
		{
			return new Toast(text);
		}

		public void Show()
		{
			// Records the text in Host.Toasts instead of showing it; the context and duration are
			// ignored.
			Android.App.Host.Toasts.Add(text);
		}
	}

	public enum ToastLength { Short = 0, Long = 1 }
}
