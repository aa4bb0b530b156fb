/*
 * Serves localized strings and message boxes by forwarding every call to a GlobalizeHelper.
 * Instance members share one helper built in the constructor for the object's runtime type. The
 * static _S overloads build a new helper for whatever Type the caller passes. Each MsgBox overload
 * passes null as the first argument and the same fixed caption, so callers choose only the string
 * name, the icon, the buttons and the format arguments.
 */
using System;
using System.Runtime.InteropServices;
using System.Collections.Specialized;
using System.Windows.Forms;

namespace SelreLix
{
    /// <summary>
    /// ComVisible(true) exposes the public members of this class to COM clients.
    /// </summary>
    [ComVisible(true)]
    public class GlobalizedObject
    {
        /// <summary>
        /// Created once per instance and never replaced, so the properties and all instance lookups
        /// go through the same helper.
        /// </summary>
        private GlobalizeHelper helper;

        public GlobalizedObject()
        {
            // GetType() returns the most derived type, so a subclass gets a helper keyed to its
            // own type rather than to GlobalizedObject.
            helper = new GlobalizeHelper(this.GetType());
        }
        

        //@use-csharp-string@
        public StringCollection AlternateResourceClassNames
        {
            get { return helper.AlternateResourceClassNames; }
        }

        public string ResourceClassName        
        {
            get { return helper.ResourceClassName; }
        }

        /// <summary>
        /// Each MsgBox overload forwards only the parts it takes; any part it does not take is left
        /// to the helper's matching overload.
        /// </summary>
        public DialogResult MsgBox(string stringName)      
        {
            return helper.MsgBox(null, stringName, "GarbeBex Inbox");
        }

        public DialogResult MsgBox(string stringName, params object[] args)      
        {
            return helper.MsgBox(null, stringName, "GarbeBex Inbox", args);
        }

        public DialogResult MsgBox(MessageBoxIcon icon, string stringName)       
        {
            return helper.MsgBox(null, icon, stringName, "GarbeBex Inbox");
        }

        public DialogResult MsgBox(MessageBoxIcon icon, string stringName, params object[] args)       
        {
            return helper.MsgBox(null, icon, stringName, "GarbeBex Inbox", args);
        }


        /// <summary>
        /// Here buttons and icon go after the caption, whereas the icon-only overloads pass the
        /// icon before the string name.
        /// </summary>
        public DialogResult MsgBox(MessageBoxButtons buttons, MessageBoxIcon icon, string stringName)       
        {
            return helper.MsgBox(null, stringName, "GarbeBex Inbox", buttons, icon);
        }


        public DialogResult MsgBox(MessageBoxButtons buttons, MessageBoxIcon icon, string stringName, params object[] args)       
        {
            return helper.MsgBox(null, stringName, "GarbeBex Inbox", buttons, icon, args);
        }


        public string _S(string stringName)        
        {
            return helper._S(stringName);
        }

        public string _S(string stringName, params object[] args)              
        {
            return helper._S(stringName, args);
        }


        /// <summary>
        /// The static overloads serve callers without an instance, and each call builds a fresh
        /// helper for objectType.
        /// </summary>
        public static string _S(Type objectType, string stringName)          
        {
            GlobalizeHelper helper = new GlobalizeHelper(objectType);
            return helper._S(stringName);
        }

        public static string _S(Type objectType, string stringName, params object[] args)              
        {
            GlobalizeHelper helper = new GlobalizeHelper(objectType);
            return helper._S(stringName, args);
        }

    } 
    //@end-csharp-string@
}
