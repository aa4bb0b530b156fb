/*
 * Gives user controls localized text, with the strings looked up through a GlobalizeHelper built
 * for the control's concrete runtime type. On load it sets the control's own Text from the
 * "_Title" entry, then walks the child control tree recursively, replacing each control's text
 * with the string found under its Name in ResourceClassName. The reflection-based overloads let
 * objects that are not Controls but have Name and Text properties be localized the same way, and
 * they swallow any failure so the existing text stays.
 */
using System;
using System.Collections.Specialized;
using System.Collections;
using System.Windows.Forms;

namespace SelreLix
{
    public class GlobalizedUserControl : UserControl
    {
        GlobalizeHelper helper = null;
        public GlobalizedUserControl()
        {
            // GetType() yields the derived type, so a subclass gets a helper keyed to itself
            // rather than to GlobalizedUserControl.
            this.helper = new GlobalizeHelper(this.GetType());
        }

        public StringCollection AlternateResourceClassNames
        {
            get { return this.helper.AlternateResourceClassNames; }
        }

        public string ResourceClassName
        {
            get { return this.helper.ResourceClassName; }
        }

        public string _C(string controlName)
        {
            return this.helper._C(controlName);
        }


        public string _C(string controlName, string className)
        {
            return this.helper._C(controlName, className);
        }

        public void GlobalizeControl(Control ctrl)
        {
            this.GlobalizeControl(ctrl, ctrl.Name);
        }

        public void GlobalizeControl(Control ctrl, string controlName)
        {
            this.GlobalizeControl(ctrl, controlName, this.ResourceClassName);
        }

        public void GlobalizeControl(Control ctrl, string controlName, string className)
        {
            string text = this._C(controlName, className);
            // Replaces text only when a string was found and the control already shows some text,
            // so a control whose Text is empty stays empty.
            if (text != null && ctrl.Text.Length > 0)
            {
                ctrl.Text = text;
            }
        }

        public void GlobalizeControl(object obj)
        {
            try
            {
                // If obj has no Name property, GetProperty returns null and the resulting
                // exception is caught; a null Name value fails the same way, leaving the object
                // unchanged.
                this.GlobalizeControl(obj, obj.GetType().GetProperty("Name").GetValue(obj, null).ToString());
            }
            catch(Exception ex)
            {
                ; // no globlize :(
            }
        }

        public void GlobalizeControl(object obj, string controlName)
        {
            this.GlobalizeControl(obj, controlName, this.ResourceClassName);
        }

        public void GlobalizeControl(object obj, string controlName, string className)
        {
            try
            {
                string text = this._C(controlName, className);
                if (text != null)
                {
                    // Unlike the Control overload, this sets Text even when the current text is
                    // empty.
                    obj.GetType().GetProperty("Text").SetValue(obj, text, null);
                }
            }
            catch (Exception ex)
            {
                ; // no globlize :(
            }
        }

        public DialogResult MsgBox(string stringName)
        {
            // The caption comes from ParentForm.Text, so this requires the control to be hosted on
            // a form.
            return this.helper.MsgBox(this, stringName, this.ParentForm.Text);
        }

        public DialogResult MsgBox(string stringName, params object[] args)
        {
            return this.helper.MsgBox(this, stringName, this.ParentForm.Text, args);
        }

        public DialogResult MsgBox(string stringName, MessageBoxIcon icon)
        {
            return this.helper.MsgBox(this, stringName, this.ParentForm.Text, MessageBoxButtons.OK, icon);
        }

        public DialogResult MsgBox(string stringName, MessageBoxIcon icon, params object[] args)
        {
            return this.helper.MsgBox(this, stringName, this.ParentForm.Text, MessageBoxButtons.OK, icon, args);
        }

        public DialogResult MsgBox(string stringName, MessageBoxButtons buttons, MessageBoxIcon icon)
        {
            return this.helper.MsgBox(this, stringName, this.ParentForm.Text, buttons, icon);
        }

        public DialogResult MsgBox(string stringName, MessageBoxButtons buttons, MessageBoxIcon icon, params object[] args)
        {
            return this.helper.MsgBox(this, stringName, this.ParentForm.Text, buttons, icon, args);
        }

        protected override void OnLoad(EventArgs e)
        {
            string titleText = this._C("_Title");
            if (titleText != null)
            {
                this.Text = titleText;
            }

            // Children are translated before base.OnLoad raises the Load event, so Load handlers
            // already see localized text.
            this.ReplaceControlText(this.Controls);
            base.OnLoad(e);
        }

        void ReplaceControlText(ICollection controls)
        {
            foreach (Control c in controls)
            {
                // A NumericUpDown's Text shows its number, so skipping it keeps that text from
                // being overwritten; its inner controls are skipped as well.
                if (c is NumericUpDown == false)
                {
                    this.GlobalizeControl(c);
                    this.ReplaceControlText(c.Controls);
                }
            }
        }

        public string _S(string stringName)
        {
            return this.helper._S(stringName);
        }

        public string _S(string stringName, params object[] args)
        {
            return this.helper._S(stringName, args);
        }
    }
}
