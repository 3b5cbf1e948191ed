namespace OutlookAddInApp4LegalV._1._0._0.Properties {
    using System;


    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Resources.Tools.StronglyTypedResourceBuilder", "17.0.0.0")]
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
    internal class Resources {

        private static global::System.Resources.ResourceManager resourceMan;

        private static global::System.Globalization.CultureInfo resourceCulture;

        [global::System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
        internal Resources() {
        }

        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        internal static global::System.Resources.ResourceManager ResourceManager {
            get {
                if (object.ReferenceEquals(resourceMan, null)) {
                    global::System.Resources.ResourceManager temp = new global::System.Resources.ResourceManager("OutlookAddInApp4LegalV._1._0._0.Properties.Resources", typeof(Resources).Assembly);
                    resourceMan = temp;
                }
                return resourceMan;
            }
        }

        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        internal static global::System.Globalization.CultureInfo Culture {
            get {
                return resourceCulture;
            }
            set {
                resourceCulture = value;
            }
        }

        internal static System.Drawing.Bitmap About {
            get {
                object obj = ResourceManager.GetObject("About", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }

        internal static System.Drawing.Bitmap activities32 {
            get {
                object obj = ResourceManager.GetObject("activities32", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }

        internal static System.Drawing.Bitmap activity48 {
            get {
                object obj = ResourceManager.GetObject("activity48", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }

        internal static System.Drawing.Bitmap addNew32 {
            get {
                object obj = ResourceManager.GetObject("addNew32", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }

        internal static System.Drawing.Bitmap Alltasks {
            get {
                object obj = ResourceManager.GetObject("Alltasks", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }

        internal static System.Drawing.Bitmap bgsign {
            get {
                object obj = ResourceManager.GetObject("bgsign", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }

        internal static System.Drawing.Bitmap CheckForUpdates {
            get {
                object obj = ResourceManager.GetObject("CheckForUpdates", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }

        internal static System.Drawing.Bitmap Companies {
            get {
                object obj = ResourceManager.GetObject("Companies", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }

        internal static System.Drawing.Bitmap company32 {
            get {
                object obj = ResourceManager.GetObject("company32", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }

        internal static System.Drawing.Bitmap Contact {
            get {
                object obj = ResourceManager.GetObject("Contact", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }

        internal static System.Drawing.Bitmap contact32 {
            get {
                object obj = ResourceManager.GetObject("contact32", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }

        internal static System.Drawing.Bitmap contract32 {
            get {
                object obj = ResourceManager.GetObject("contract32", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }

        internal static System.Drawing.Bitmap expense32 {
            get {
                object obj = ResourceManager.GetObject("expense32", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }

        internal static System.Drawing.Bitmap favicon {
            get {
                object obj = ResourceManager.GetObject("favicon", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }

        internal static System.Drawing.Bitmap Hearing {
            get {
                object obj = ResourceManager.GetObject("Hearing", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }

        internal static System.Drawing.Bitmap hearing32 {
            get {
                object obj = ResourceManager.GetObject("hearing32", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }

        internal static System.Drawing.Bitmap Home {
            get {
                object obj = ResourceManager.GetObject("Home", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }

        internal static System.Drawing.Bitmap IPCase {
            get {
                object obj = ResourceManager.GetObject("IPCase", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }

        internal static System.Drawing.Bitmap ipCase32 {
            get {
                object obj = ResourceManager.GetObject("ipCase32", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }

        internal static System.Drawing.Bitmap Legal {
            get {
                object obj = ResourceManager.GetObject("Legal", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }

        internal static System.Drawing.Bitmap legalMatter32 {
            get {
                object obj = ResourceManager.GetObject("legalMatter32", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }

        internal static System.Drawing.Bitmap lexzur_icon_32x32 {
            get {
                object obj = ResourceManager.GetObject("lexzur_icon_32x32", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }

        internal static System.Drawing.Bitmap lexzur_icon_64 {
            get {
                object obj = ResourceManager.GetObject("lexzur_icon_64", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }

        internal static System.Drawing.Bitmap Litigation {
            get {
                object obj = ResourceManager.GetObject("Litigation", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }

        internal static System.Drawing.Bitmap litigation32 {
            get {
                object obj = ResourceManager.GetObject("litigation32", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }

        internal static System.Drawing.Bitmap lock_blue {
            get {
                object obj = ResourceManager.GetObject("lock_blue", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }

        internal static System.Drawing.Bitmap logtime32 {
            get {
                object obj = ResourceManager.GetObject("logtime32", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }

        internal static System.Drawing.Bitmap meeting32 {
            get {
                object obj = ResourceManager.GetObject("meeting32", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }

        internal static System.Drawing.Bitmap Note {
            get {
                object obj = ResourceManager.GetObject("Note", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }

        internal static System.Drawing.Bitmap note32 {
            get {
                object obj = ResourceManager.GetObject("note32", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }

        internal static System.Drawing.Bitmap OTAViewCase {
            get {
                object obj = ResourceManager.GetObject("OTAViewCase", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }

        internal static System.Drawing.Bitmap Reminder {
            get {
                object obj = ResourceManager.GetObject("Reminder", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }

        internal static System.Drawing.Bitmap Settings1 {
            get {
                object obj = ResourceManager.GetObject("Settings1", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }

        internal static System.Drawing.Bitmap setup32 {
            get {
                object obj = ResourceManager.GetObject("setup32", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }

        internal static System.Drawing.Bitmap signinlogo {
            get {
                object obj = ResourceManager.GetObject("signinlogo", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }

        internal static System.Drawing.Bitmap Task {
            get {
                object obj = ResourceManager.GetObject("Task", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }

        internal static System.Drawing.Bitmap task32 {
            get {
                object obj = ResourceManager.GetObject("task32", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }

        internal static System.Drawing.Bitmap TimeLog {
            get {
                object obj = ResourceManager.GetObject("TimeLog", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }

        internal static System.Drawing.Bitmap update {
            get {
                object obj = ResourceManager.GetObject("update", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }

        internal static string AboutWebForm {
            get {
                return ResourceManager.GetString("AboutWebForm", resourceCulture);
            }
        }

        internal static string AddAccount {
            get {
                return ResourceManager.GetString("AddAccount", resourceCulture);
            }
        }

        internal static string AddCaseNote {
            get {
                return ResourceManager.GetString("AddCaseNote", resourceCulture);
            }
        }

        internal static string AddCompanySupportMultiAddress {
            get {
                return ResourceManager.GetString("AddCompanySupportMultiAddress", resourceCulture);
            }
        }

        internal static string AddCompanyV8 {
            get {
                return ResourceManager.GetString("AddCompanyV8", resourceCulture);
            }
        }

        internal static string AddContactV8 {
            get {
                return ResourceManager.GetString("AddContactV8", resourceCulture);
            }
        }

        internal static string AddContract {
            get {
                return ResourceManager.GetString("AddContract", resourceCulture);
            }
        }

        internal static string AddIntellectualPropertyCaseWebFormv2 {
            get {
                return ResourceManager.GetString("AddIntellectualPropertyCaseWebFormv2", resourceCulture);
            }
        }

        internal static string Addlegalmater {
            get {
                return ResourceManager.GetString("Addlegalmater", resourceCulture);
            }
        }

        internal static string AddLitigationCaseWebForm {
            get {
                return ResourceManager.GetString("AddLitigationCaseWebForm", resourceCulture);
            }
        }

        internal static string AddMeetingWebFormV2 {
            get {
                return ResourceManager.GetString("AddMeetingWebFormV2", resourceCulture);
            }
        }

        internal static string AddNewHearingV710 {
            get {
                return ResourceManager.GetString("AddNewHearingV710", resourceCulture);
            }
        }

        internal static string AddNewTaskWebForm {
            get {
                return ResourceManager.GetString("AddNewTaskWebForm", resourceCulture);
            }
        }

        internal static string Arabic {
            get {
                return ResourceManager.GetString("Arabic", resourceCulture);
            }
        }

        internal static string English {
            get {
                return ResourceManager.GetString("English", resourceCulture);
            }
        }

        internal static string French {
            get {
                return ResourceManager.GetString("French", resourceCulture);
            }
        }

        internal static string LinkedCases {
            get {
                return ResourceManager.GetString("LinkedCases", resourceCulture);
            }
        }

        internal static string OTAUpdateMessage {
            get {
                return ResourceManager.GetString("OTAUpdateMessage", resourceCulture);
            }
        }

        internal static string OTAWhatsNew {
            get {
                return ResourceManager.GetString("OTAWhatsNew", resourceCulture);
            }
        }

        internal static string RestartOutlook {
            get {
                return ResourceManager.GetString("RestartOutlook", resourceCulture);
            }
        }

        internal static string settings {
            get {
                return ResourceManager.GetString("settings", resourceCulture);
            }
        }

        internal static string SetupWebForm {
            get {
                return ResourceManager.GetString("SetupWebForm", resourceCulture);
            }
        }

        internal static string Spanish {
            get {
                return ResourceManager.GetString("Spanish", resourceCulture);
            }
        }

        internal static string ssoLogin {
            get {
                return ResourceManager.GetString("ssoLogin", resourceCulture);
            }
        }

        internal static string syncContacts {
            get {
                return ResourceManager.GetString("syncContacts", resourceCulture);
            }
        }
    }
}
