using System;
using System.Windows.Forms;
using System.Collections;
using System.Collections.Specialized;
using System.Runtime.InteropServices;
using SelreLix.Util;

namespace SelreLix
{
	/// <summary>
	/// Summary description for GlobalizedForm.
	/// </summary>
	[ComVisible(true)]
	public class GlobalizedForm : System.Windows.Forms.Form
	{
		private string title;

		private GlobalizeHelper helper;

		public GlobalizedForm()
		{
			// The helper is keyed to the runtime type, so a derived form looks up texts under its
			// own resource class.
			helper = new GlobalizeHelper(this.GetType());
		}

		public string Title
		{
			get
			{
				return title;
			}

			set 
			{
				title = value;
				if (title != null)
				{
					this.Text = title;
				}
			}
		}

		public StringCollection AlternateResourceClassNames
		{
			get { return helper.AlternateResourceClassNames; }
		}

		public string ResourceClassName
		{
			get { return helper.ResourceClassName;	}
		}

		public string _C(string controlName)
		{
			return helper._C(controlName);
		}

		public string _C(string controlName, string className)
		{
			return helper._C(controlName, className);
		}

		public void GlobalizeControl(Control ctrl)
		{
			GlobalizeControl(ctrl, ctrl.Name);
		}

		public void GlobalizeControl(Control ctrl, string controlName)
		{
			GlobalizeControl(ctrl, controlName, ResourceClassName);
		}

		public void GlobalizeControl(Control ctrl, string controlName, string className)
		{
			string s  = _C(controlName, className);
			// Only controls that already show text are translated, so blank labels and containers
			// stay blank.
			if (s != null && ctrl.Text.Length > 0)
			{
				ctrl.Text = s;
			}
		}

		/// <summary>
		/// Reads the Name property through reflection so non-Control objects such as menu items can
		/// be translated. Any failure, including a missing Name, is silently skipped.
		/// </summary>
		public void GlobalizeControl(object obj)
		{
			try
			{
				GlobalizeControl(obj, obj.GetType().GetProperty("Name").GetValue(obj, null).ToString());
			}
			catch (Exception)
			{
				// ignore exceptions, just abort
			}
		}

		public void GlobalizeControl(object obj, string controlName)
		{
			GlobalizeControl(obj, controlName, ResourceClassName);
		}

		public void GlobalizeControl(object obj, string controlName, string className)
		{
			try
			{
				string s  = _C(controlName, className);
				if (s != null)
				{
					// Throws if the object has no Text property; the catch below turns that into a
					// no-op.
					obj.GetType().GetProperty("Text").SetValue(obj, s, null);
				}
			}
			catch (Exception)
			{
				// ignore exceptions, just abort
			}
		}

		public void ReportErrorIfDebug(Exception ex)
		{
            // The message is logged every time but shown to the user only in debug mode.
            string errStr = _S("Exception", ex.Source);
            Logger.Log(Logger.Level.ERROR, errStr, ex);
			if (ConfigInfo.DebugMode) 
			{
				MessageBox.Show(this, errStr, "Feed Reader", MessageBoxButtons.OK, MessageBoxIcon.Error);
			}
		}
		
		public DialogResult MsgBox(string stringName)
		{
			return helper.MsgBox(this, stringName, this.Text);
		}
		
		public DialogResult MsgBox(string stringName, params object[] args)
		{
			return helper.MsgBox(this, stringName, this.Text, args);
		}

		public DialogResult MsgBox(string stringName, MessageBoxIcon icon)
		{
			return helper.MsgBox(this, icon, stringName, this.Text);
		}

		public DialogResult MsgBox(string stringName, MessageBoxIcon icon, params object[] args)
		{
			return helper.MsgBox(this, icon, stringName, this.Text, args);
		}
		
		public DialogResult MsgBox(string stringName, MessageBoxButtons buttons, MessageBoxIcon icon)
		{
			return helper.MsgBox(this, stringName, this.Text, buttons, icon);
		}
		
		public DialogResult MsgBox(string stringName, MessageBoxButtons buttons, MessageBoxIcon icon, params object[] args)
		{
			return helper.MsgBox(this, stringName, this.Text, buttons, icon, args);
		}


		protected override void OnLoad(EventArgs e)
		{
			// Title comes from the "_Title" resource; with no entry the designer text is kept.
			title = _C("_Title");
			if (title != null)
			{
				this.Text = title;
			}
			
			// Runs before base.OnLoad so Load handlers see translated texts.
			ReplaceControlText(this.Controls);
			base.OnLoad(e);
		}

		private void ReplaceControlText(ICollection controls)
		{
			foreach (Control ctrl in controls)
			{
				// NumericUpDown is skipped along with its children, so the displayed number is not
				// replaced by a resource string.
				if (!(ctrl is NumericUpDown))
				{
					GlobalizeControl(ctrl);

					ReplaceControlText(ctrl.Controls);
				}
			}
		}

		public string _S(string stringName)
		{
			return helper._S(stringName);
		}

		public string _S(string stringName, params object[] args)
		{
			return helper._S(stringName, args);
		}
	}
}
