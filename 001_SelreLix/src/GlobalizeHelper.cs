/*
 * Fetches localized text from StringResourceTable under a resource class name (the given type's
 * Name) and alternate class names, and shows message boxes built from that text. Control text is
 * looked up with a "." key prefix and other strings with "_". The MsgBox overloads log every
 * message before showing it.
 */
using Microsoft.Win32;
using System;
using System.Collections.Specialized;
using System.Resources;
using System.Windows.Forms;

namespace SelreLix
{
    public class GlobalizeHelper
    {
        private Type classType;

        /// <summary>
        /// Passed with every lookup. Callers fill it through AlternateResourceClassNames, which
        /// returns this same instance.
        /// </summary>
        private StringCollection alternateResourceClassNames = new StringCollection();

        public GlobalizeHelper(Type classType)
        {
            this.classType = classType;
        }

        public StringCollection AlternateResourceClassNames
        {
            get
            {
                return alternateResourceClassNames;
            }
        }

        /// <summary>
        /// Only the type's simple Name, without its namespace:
        /// typeof(DialogAskOverrideOutlookSecurity) gives "DialogAskOverrideOutlookSecurity". Two
        /// classes with one name in different namespaces therefore share keys.
        /// </summary>
        public string ResourceClassName
        {
            get 
            { 
                return classType.Name; 
            }
        }

        public string _C(string controlName)
        {
            return _C(controlName, ResourceClassName);
        }

        /// <summary>
        /// The key is "." plus the control name, so _C("btnYes") asks for ".btnYes" under
        /// className.
        /// </summary>
        public string _C(string controlName, string className)
        {
            return StringResourceTable.Get(className, AlternateResourceClassNames, "."+controlName);
        }

        public DialogResult MsgBox(IWin32Window owner, string stringName, string title)
        {
            string Message = _S(stringName);
            // The localized message is joined into the log's format text, while stringName and
            // title fill {0} and {1}.
            Util.Logger.Log(Util.Logger.Level.INFO, "User Message ('{0}', '{1}'): " + Message, stringName, title);
            return MessageBox.Show(owner, Message, title);
        }

        public DialogResult MsgBox(IWin32Window owner, string stringName, string title, params object[] args)
        {
            string Message = _S(stringName, args);
            Util.Logger.Log(Util.Logger.Level.INFO, "User Message ('{0}', '{1}'): " + Message, stringName, title);
            return MessageBox.Show(owner, Message, title);
        }

        public DialogResult MsgBox(IWin32Window owner, MessageBoxIcon icon, string stringName, string title)
        {
            string Message = _S(stringName);
            Util.Logger.Log(Util.Logger.Level.INFO, "User Message ('{0}', '{1}'): " + Message, stringName, title);
            return MessageBox.Show(owner, Message, title, MessageBoxButtons.OK, icon);
        }

        public DialogResult MsgBox(IWin32Window owner, MessageBoxIcon icon, string stringName, string title, params object[] args)
        {
            string Message = _S(stringName, args);
            Util.Logger.Level level = Util.Logger.Level.INFO;
            // Stop shares its value with Hand and Error, so all three log at FATAL. Warning or
            // Exclamation logs at WARN, and any other icon at INFO.
            if (icon == MessageBoxIcon.Stop)
                level = Util.Logger.Level.FATAL;
            else if (icon == MessageBoxIcon.Hand || icon == MessageBoxIcon.Error)
                level = Util.Logger.Level.ERROR;
            else if (icon == MessageBoxIcon.Warning || icon == MessageBoxIcon.Exclamation)
                level = Util.Logger.Level.WARN;

            Util.Logger.Log(level, "User Message ('{0}', '{1}'): " + Message, stringName, title);
            return MessageBox.Show(owner, Message, title, MessageBoxButtons.OK, icon);
        }

        public DialogResult MsgBox(IWin32Window owner, string stringName, string title, MessageBoxButtons buttons, MessageBoxIcon icon)
        {
            string Message = _S(stringName);
            Util.Logger.Log(Util.Logger.Level.INFO, "User Message ('{0}', '{1}'): " + Message, stringName, title);
            return MessageBox.Show(owner, Message, title, buttons, icon);
        }

        public DialogResult MsgBox(IWin32Window owner, string stringName, string title, MessageBoxButtons buttons, MessageBoxIcon icon, params object[] args)
        {
            string Message = _S(stringName, args);
            Util.Logger.Log(Util.Logger.Level.INFO, "User Message ('{0}', '{1}'): " + Message, stringName, title);
            return MessageBox.Show(owner, Message, title, buttons, icon);
        }

        /// <summary>
        /// For callers without an instance. Keys are looked up under "GlobalizeHelper" itself, the
        /// box has no owner and the caption is fixed.
        /// </summary>
        public static DialogResult MsgBox(string stringName, MessageBoxButtons buttons, MessageBoxIcon icon)
        {
            GlobalizeHelper tempObject = new GlobalizeHelper(typeof(GlobalizeHelper));
            string Message = tempObject._S(stringName);
            Util.Logger.Log(Util.Logger.Level.INFO, "User Message ('{0}'): " + Message, stringName);
            return MessageBox.Show(Message, "GarbeBex Inbox", buttons, icon);
        }

        /// <summary>
        /// The key is "_" plus the name, so _S("UpdatesAvailableMessage") asks for
        /// "_UpdatesAvailableMessage".
        /// </summary>
        public string _S(string stringName)
        {
            return StringResourceTable.Get(ResourceClassName, AlternateResourceClassNames, "_"+stringName);
        }

        public string _S(string stringName, params object[] args)
        {
            string toReturn = _S(stringName);
            // A null lookup yields "" instead of a formatted string. Otherwise the args fill the
            // placeholders: text "{0} new posts" with 3 gives "3 new posts".
            if (toReturn != null)
                return String.Format(toReturn, args);
            else
                return "";
        }
    }
}
