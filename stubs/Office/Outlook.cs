// Stand-in for the Outlook object model (Microsoft.Office.Interop.Outlook): an in-memory mailbox.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Runtime.InteropServices;
using System.Text;
using System.Text.RegularExpressions;
using MimeKit;

namespace Microsoft.Office.Interop.Outlook
{
    public enum OlDefaultFolders { olFolderSentMail = 5, olFolderInbox = 6, olFolderContacts = 10 }
    public enum OlSaveAsType { olTXT = 0, olMSG = 3, olHTML = 5, olMSGUnicode = 9 }
    public enum OlUserPropertyType { olText = 1 }
    public enum OlMailRecipientType { olTo = 1, olCC = 2, olBCC = 3 }

    public delegate void ApplicationEvents_11_ItemSendEventHandler(object Item, ref bool Cancel);
    public delegate void ApplicationEvents_11_ItemContextMenuDisplayEventHandler(Core.CommandBar CommandBar, Selection Selection);
    public delegate void ItemsEvents_ItemAddEventHandler(object Item);
    public delegate void ExplorerEvents_10_SelectionChangeEventHandler();

    public class Application
    {
        private readonly Explorer explorer;
        internal Inspector inspector; // set by the host: its read or compose window in front

        public Application()
        {
            Session = new NameSpace(this);
            explorer = new Explorer(this);
        }

        public NameSpace Session { get; }
        /// <summary>
        /// This is a settable fixed default here; in Outlook, Version is read-only and gives the
        /// installed build.
        /// </summary>
        public string Version { get; set; } = "16.0.0.0";
        public event ApplicationEvents_11_ItemSendEventHandler ItemSend;
        public event ApplicationEvents_11_ItemContextMenuDisplayEventHandler ItemContextMenuDisplay;

        public Explorer ActiveExplorer() => explorer;
        public Inspector ActiveInspector() => inspector;
        /// <summary>
        /// Type is ignored in this stub; Outlook accepts only "MAPI".
        /// </summary>
        public NameSpace GetNamespace(string Type) => Session;

        /// <summary>Sends like Outlook: ItemSend first, then (unless cancelled) the mail goes to Sent Items.</summary>
        public bool Send(MailItem mail)
        {
            bool cancel = false;
            ItemSend?.Invoke(mail, ref cancel);
            if (cancel)
                return false;
            mail.Sent = true;
            mail.SentOn = DateTime.Now;
            (mail.Parent as MAPIFolder)?.Items.Remove(mail);
            Session.GetDefaultFolder(OlDefaultFolders.olFolderSentMail).Items.Add(mail);
            return true;
        }

        /// <summary>A new mail arriving: it is added to the Inbox, which raises Items.ItemAdd.</summary>
        public void Deliver(MailItem mail) => Session.GetDefaultFolder(OlDefaultFolders.olFolderInbox).Items.Add(mail);

        /// <summary>Right-click on the explorer's selection: raises ItemContextMenuDisplay with the given command bar.</summary>
        public void ShowContextMenu(Core.CommandBar commandBar) => ItemContextMenuDisplay?.Invoke(commandBar, explorer.Selection);
    }

    public class NameSpace
    {
        private readonly Dictionary<OlDefaultFolders, Folder> folders = new Dictionary<OlDefaultFolders, Folder>();

        public NameSpace(Application application)
        {
            Application = application;
            folders[OlDefaultFolders.olFolderInbox] = new Folder(this, "Inbox");
            folders[OlDefaultFolders.olFolderSentMail] = new Folder(this, "Sent Items");
            folders[OlDefaultFolders.olFolderContacts] = new Folder(this, "Contacts");
        }

        public Application Application { get; }
        public Recipient CurrentUser { get; set; } = new Recipient("Outlook User", "user@localhost");
        /// <summary>
        /// Only Inbox, Sent Items and Contacts exist here, so any other default folder throws
        /// KeyNotFoundException. Outlook instead returns folders such as Calendar or Drafts.
        /// </summary>
        public MAPIFolder GetDefaultFolder(OlDefaultFolders FolderType) => folders[FolderType];
    }

    public class Store
    {
        /// <summary>
        /// This is always false in this stub, whatever the store's setting, unlike Outlook, which
        /// reports whether the store supports conversations.
        /// </summary>
        public bool IsConversationEnabled => false;
    }

    public class MAPIFolder
    {
        public MAPIFolder(NameSpace session, string name)
        {
            Session = session;
            Name = name;
            Items = new Items(this);
        }

        public NameSpace Session { get; }
        public string Name { get; set; }
        public Items Items { get; }
        public Store Store { get; } = new Store();
    }

    public class Folder : MAPIFolder
    {
        public Folder(NameSpace session, string name) : base(session, name) { }
    }

    public class Items : IEnumerable
    {
        private readonly List<object> list = new List<object>();
        private readonly MAPIFolder folder;

        public Items(MAPIFolder parent) => folder = parent;

        public event ItemsEvents_ItemAddEventHandler ItemAdd;
        public int Count { get { lock (list) return list.Count; } }
        public object this[object Index] { get { lock (list) return list[Convert.ToInt32(Index) - 1]; } }
        public IEnumerator GetEnumerator() { lock (list) return list.ToArray().GetEnumerator(); }

        /// <summary>Puts an existing item into this folder and raises ItemAdd.</summary>
        public object Add(object item)
        {
            // Outlook's Items.Add takes an item type and creates a new item. This stub instead
            // takes an existing object and files it here, without removing it from any folder it
            // was in before.
            if (item is OutlookItem o)
                o.Parent = folder;
            lock (list) list.Add(item);
            ItemAdd?.Invoke(item);
            return item;
        }

        internal void Remove(object item) { lock (list) list.Remove(item); }

        /// <summary>Supports the DASL form @SQL="&lt;schema&gt;"='&lt;value&gt;'.</summary>
        public object Find(string Filter)
        {
            // Only one DASL equality on a single property is understood, compared
            // case-insensitively after trimming angle brackets from the value. Any other filter
            // that Outlook accepts, such as Jet syntax or combined conditions, matches nothing and
            // gives null.
            Match m = Regex.Match(Filter ?? "", "^@SQL=\"(.+?)\"\\s*=\\s*'(.*)'$");
            foreach (object item in this)
            {
                try
                {
                    object v = (item as OutlookItem)?.PropertyAccessor.GetProperty(m.Groups[1].Value);
                    if (m.Success && string.Equals(v?.ToString()?.Trim('<', '>'), m.Groups[2].Value.Replace("''", "'"), StringComparison.OrdinalIgnoreCase))
                        return item;
                }
                catch (COMException) { }
            }
            return null;
        }
    }

    public abstract class OutlookItem
    {
        public object Parent { get; internal set; }
        public string EntryID { get; } = "00000000" + Guid.NewGuid().ToString("N").ToUpperInvariant();
        public string Body { get; set; }
        public PropertyAccessor PropertyAccessor { get; }

        protected OutlookItem() => PropertyAccessor = new PropertyAccessor(Property);

        internal virtual object Property(string tag) => null;
        /// <summary>
        /// This does nothing in this stub, since changes already live in memory; Outlook writes the
        /// item to its store.
        /// </summary>
        public void Save() { }
    }

    /// <summary>MAPI properties by tag (…/proptag/0xIIIITTTT, keyed by the id IIII whatever the type TTTT); values set with SetProperty win over the item's own data.</summary>
    public class PropertyAccessor
    {
        private readonly Func<string, object> source;
        private readonly Dictionary<string, object> set = new Dictionary<string, object>();

        public PropertyAccessor(Func<string, object> source) => this.source = source;

        private static string Tag(string schemaName)
        {
            string tag = schemaName.Substring(schemaName.LastIndexOf('/') + 1);
            return tag.Length == 10 && tag.StartsWith("0x", StringComparison.OrdinalIgnoreCase) ? "0x" + tag.Substring(2, 4).ToUpperInvariant() : tag;
        }

        public object GetProperty(string SchemaName)
        {
            string tag = Tag(SchemaName);
            object v = set.TryGetValue(tag, out object s) ? s : source(tag);
            if (v == null)
                throw new COMException("The property \"" + SchemaName + "\" is unknown or cannot be found.");
            return v;
        }

        public void SetProperty(string SchemaName, object Value) => set[Tag(SchemaName)] = Value;
    }

    public class MailItem : OutlookItem
    {
        private string html;
        private Inspector inspector;

        public MailItem()
        {
            Attachments = new Attachments();
            Recipients = new Recipients();
        }

        /// <summary>A received mail read from MIME (e.g. an .eml file), with its recipients and attachments.</summary>
        public MailItem(MimeMessage message) : this()
        {
            MailboxAddress from = message.From.Mailboxes.FirstOrDefault();
            Subject = message.Subject ?? "";
            HTMLBody = message.HtmlBody;
            Body = message.TextBody ?? Body;
            SenderName = from?.Name ?? from?.Address ?? "";
            SenderEmailAddress = from?.Address ?? "";
            SentOn = ReceivedTime = message.Date == DateTimeOffset.MinValue ? DateTime.Now : message.Date.LocalDateTime;
            Sent = true;
            InternetMessageId = string.IsNullOrEmpty(message.MessageId) ? null : "<" + message.MessageId + ">";
            foreach (var (list, type) in new[] { (message.To, OlMailRecipientType.olTo), (message.Cc, OlMailRecipientType.olCC), (message.Bcc, OlMailRecipientType.olBCC) })
                foreach (MailboxAddress a in list.Mailboxes)
                    Recipients.Add(a.Name, a.Address, type);
            using (var headers = new MemoryStream())
            {
                message.Headers.WriteTo(headers);
                TransportMessageHeaders = Encoding.UTF8.GetString(headers.ToArray());
            }
            foreach (MimePart part in message.BodyParts.OfType<MimePart>().Where(p => p.IsAttachment || (p.ContentId != null && !(p is TextPart))))
            {
                using (var data = new MemoryStream())
                {
                    part.Content?.DecodeTo(data);
                    Attachments.Add(part.FileName ?? part.ContentId, data.ToArray(), part.ContentId);
                }
            }
        }

        public string Subject { get; set; } = "";
        public string HTMLBody
        {
            get => html ?? (Body == null ? null : "<html><body><pre>" + WebUtility.HtmlEncode(Body) + "</pre></body></html>");
            set { html = value; Body = WebUtility.HtmlDecode(Regex.Replace(Regex.Replace(value ?? "", "<(style|script|head)[^>]*>.*?</\\1>", "", RegexOptions.Singleline | RegexOptions.IgnoreCase), "<[^>]+>", "")); }
        }
        /// <summary>
        /// Unlike Outlook's RTF, this only wraps the plain Body: braces and backslashes in it are
        /// not escaped, and non-ASCII characters become question marks.
        /// </summary>
        public object RTFBody => Encoding.ASCII.GetBytes("{\\rtf1 " + Body + "}");
        public string SenderName { get; set; } = "";
        public string SenderEmailAddress { get; set; } = "";
        public string SenderEmailType { get; set; } = "SMTP";
        public AddressEntry Sender => new AddressEntry(SenderName, SenderEmailAddress, SenderEmailType, PropertyAccessor);
        public string To { get => Recipients.Names(OlMailRecipientType.olTo); set => Recipients.Set(OlMailRecipientType.olTo, value); }
        public string CC { get => Recipients.Names(OlMailRecipientType.olCC); set => Recipients.Set(OlMailRecipientType.olCC, value); }
        public DateTime ReceivedTime { get; set; } = new DateTime(4501, 1, 1);
        public DateTime SentOn { get; set; } = new DateTime(4501, 1, 1);
        public bool Sent { get; set; }
        public string Categories { get; set; }
        internal string InternetMessageId, TransportMessageHeaders;
        public Attachments Attachments { get; }
        public Recipients Recipients { get; }
        public UserProperties UserProperties { get; } = new UserProperties();
        public Inspector GetInspector => inspector ?? (inspector = new Inspector(this));

        internal override object Property(string tag)
        {
            // Only these six property ids are backed by item data, and any other tag gives null.
            // GetProperty therefore throws unless SetProperty stored the value, whereas Outlook
            // returns every property the item has.
            switch (tag)
            {
                case "0x1035": return InternetMessageId;
                case "0x007D": return TransportMessageHeaders;
                case "0x0037": return Subject;
                case "0x0C1A": return SenderName;
                case "0x0C1F": return SenderEmailAddress;
                case "0x5D01": return SenderEmailType == "SMTP" ? SenderEmailAddress : null;
                default: return null;
            }
        }

        /// <summary>
        /// This always returns a conversation holding just this mail, even though
        /// Store.IsConversationEnabled is false here. Outlook gives null when conversations are off
        /// and includes replies when they are on.
        /// </summary>
        public Conversation GetConversation() => new Conversation(this);

        public void SaveAs(string Path, object Type = null)
        {
            OlSaveAsType type = Type is OlSaveAsType t ? t : OlSaveAsType.olMSG;
            if (type == OlSaveAsType.olTXT)
                File.WriteAllText(Path, "From:\t" + SenderName + "\r\nSent:\t" + SentOn.ToString("F") + "\r\nTo:\t" + To + (CC == "" ? "" : "\r\nCc:\t" + CC) + "\r\nSubject:\t" + Subject + "\r\n\r\n" + Body);
            else if (type == OlSaveAsType.olHTML)
                File.WriteAllText(Path, HTMLBody ?? "");
            else
                SaveMsg(Path);
        }

        private void SaveMsg(string path)
        {
            using (var email = new MsgKit.Email(new MsgKit.Sender(SenderEmailAddress ?? "", SenderName ?? ""), Subject ?? "", !Sent))
            {
                foreach (Recipient r in Recipients)
                {
                    if (r.Type == (int)OlMailRecipientType.olCC)
                        email.Recipients.AddCc(r.Address, r.Name);
                    else if (r.Type == (int)OlMailRecipientType.olBCC)
                        email.Recipients.AddBcc(r.Address, r.Name);
                    else
                        email.Recipients.AddTo(r.Address, r.Name);
                }
                email.BodyText = Body ?? "";
                if (html != null)
                    email.BodyHtml = html;
                if (Sent)
                {
                    email.SentOn = SentOn.ToUniversalTime();
                    email.ReceivedOn = ReceivedTime.ToUniversalTime();
                }
                email.InternetMessageId = InternetMessageId;
                foreach (Attachment a in Attachments)
                    email.Attachments.Add(new MemoryStream(a.data), a.FileName, -1, a.ContentId != null, a.ContentId ?? "");
                email.Save(path);
            }
        }
    }

    public class ContactItem : OutlookItem
    {
        private string fullName;
        public string FullName { get => fullName ?? string.Join(" ", new[] { FirstName, MiddleName, LastName }.Where(s => !string.IsNullOrEmpty(s))); set => fullName = value; }
        public string FirstName { get; set; } = "";
        public string MiddleName { get; set; } = "";
        public string LastName { get; set; } = "";
        public DateTime Birthday { get; set; } = new DateTime(4501, 1, 1);
        public string MobileTelephoneNumber { get; set; } = "";
        public string BusinessTelephoneNumber { get; set; } = "";
        public string BusinessFaxNumber { get; set; } = "";
        public string Email1Address { get; set; } = "";
        public string WebPage { get; set; } = "";
        public string JobTitle { get; set; } = "";
        public string BusinessAddressStreet { get; set; } = "";
        public string BusinessAddressCity { get; set; } = "";
        public string BusinessAddressState { get; set; } = "";
        public string BusinessAddressPostalCode { get; set; } = "";
        public string BusinessAddressCountry { get; set; } = "";
    }

    public class Attachments : IEnumerable
    {
        private readonly List<Attachment> list = new List<Attachment>();

        public int Count => list.Count;
        public Attachment this[object Index] => list[Convert.ToInt32(Index) - 1];
        public IEnumerator GetEnumerator() => list.ToArray().GetEnumerator();

        /// <summary>Attaches a copy of the file at Source (by value).</summary>
        public Attachment Add(object Source, object Type = null, object Position = null, object DisplayName = null)
        {
            // Source must be a file path here. Outlook also takes an Outlook item, which throws
            // InvalidCastException in this stub, and Type and Position are ignored.
            string path = (string)Source;
            Attachment a = Add(System.IO.Path.GetFileName(path), File.ReadAllBytes(path), null);
            if (DisplayName is string name)
                a.DisplayName = name;
            return a;
        }

        internal Attachment Add(string fileName, byte[] data, string contentId)
        {
            var a = new Attachment(list.Count + 1, fileName, data, contentId);
            list.Add(a);
            return a;
        }
    }

    public class Attachment
    {
        internal readonly byte[] data;

        public Attachment(int index, string fileName, byte[] data, string contentId)
        {
            Index = index;
            FileName = DisplayName = fileName;
            this.data = data;
            PropertyAccessor = new PropertyAccessor(tag => tag.StartsWith("0x3712") ? contentId : tag.StartsWith("0x3704") || tag.StartsWith("0x3707") ? FileName : null);
        }

        internal string ContentId { get { try { return PropertyAccessor.GetProperty("0x3712") as string; } catch (COMException) { return null; } } }
        public int Index { get; }
        public string FileName { get; }
        public string DisplayName { get; internal set; }
        public PropertyAccessor PropertyAccessor { get; }
        public void SaveAsFile(string Path) => File.WriteAllBytes(Path, data);
    }

    public class Recipients : IEnumerable
    {
        private readonly List<Recipient> list = new List<Recipient>();

        public int Count => list.Count;
        public Recipient this[object Index] => list[Convert.ToInt32(Index) - 1];
        public IEnumerator GetEnumerator() => list.ToArray().GetEnumerator();
        /// <summary>
        /// The name is also used as the address and is never resolved, unlike Outlook, which
        /// resolves it against the address book.
        /// </summary>
        public Recipient Add(string Name) => Add(Name, Name, OlMailRecipientType.olTo);

        internal Recipient Add(string name, string address, OlMailRecipientType type)
        {
            var r = new Recipient(string.IsNullOrEmpty(name) ? address : name, address) { Type = (int)type };
            list.Add(r);
            return r;
        }

        internal string Names(OlMailRecipientType type) => string.Join("; ", list.Where(r => r.Type == (int)type).Select(r => r.Name));

        internal void Set(OlMailRecipientType type, string value)
        {
            list.RemoveAll(r => r.Type == (int)type);
            foreach (string s in (value ?? "").Split(';').Select(s => s.Trim()).Where(s => s != ""))
                Add(s, s, type);
        }
    }

    public class Recipient
    {
        public Recipient(string name, string address)
        {
            Name = name;
            Address = address;
            PropertyAccessor = new PropertyAccessor(tag => tag.StartsWith("0x39FE") ? Address : null);
        }

        public string Name { get; set; }
        public string Address { get; set; }
        /// <summary>
        /// This can only be set inside the stub; Outlook lets callers set a recipient's Type to
        /// move it between To, Cc and Bcc.
        /// </summary>
        public int Type { get; internal set; } = (int)OlMailRecipientType.olTo;
        public PropertyAccessor PropertyAccessor { get; }
    }

    public class AddressEntry
    {
        public AddressEntry(string name, string address, string type, PropertyAccessor item)
        {
            Name = name;
            Address = address;
            Type = type;
            PropertyAccessor = new PropertyAccessor(tag => !tag.StartsWith("0x39FE") ? null : type == "SMTP" ? address : Try(item, "0x5D01"));
        }

        private static object Try(PropertyAccessor p, string tag) { try { return p.GetProperty(tag); } catch (COMException) { return null; } }

        public string Name { get; }
        public string Address { get; }
        public string Type { get; }
        public PropertyAccessor PropertyAccessor { get; }
    }

    public class UserProperties
    {
        private readonly List<UserProperty> list = new List<UserProperty>();

        public UserProperty Find(string Name, object Custom = null) => list.FirstOrDefault(p => string.Equals(p.Name, Name, StringComparison.OrdinalIgnoreCase));

        public UserProperty Add(string Name, OlUserPropertyType Type, object AddToFolderFields = null, object DisplayFormat = null)
        {
            UserProperty p = Find(Name);
            if (p == null)
                list.Add(p = new UserProperty { Name = Name, Value = "" });
            return p;
        }
    }

    public class UserProperty
    {
        public string Name { get; internal set; }
        public object Value { get; set; }
    }

    public class Selection : IEnumerable
    {
        private readonly object[] items;

        public Selection(Explorer parent, params object[] items)
        {
            Parent = parent;
            this.items = items ?? new object[0];
        }

        public Explorer Parent { get; }
        public int Count => items.Length;
        public object this[object Index] => items[Convert.ToInt32(Index) - 1];
        public IEnumerator GetEnumerator() => items.GetEnumerator();
    }

    public class Explorer
    {
        public Explorer(Application application)
        {
            Selection = new Selection(this);
            CurrentFolder = application.Session.GetDefaultFolder(OlDefaultFolders.olFolderInbox);
        }

        public Selection Selection { get; private set; }
        public MAPIFolder CurrentFolder { get; set; }
        public Core.CommandBars CommandBars { get; } = new Core.CommandBars();
        public event ExplorerEvents_10_SelectionChangeEventHandler SelectionChange;

        /// <summary>Sets the selection (as a click in the item list would) and raises SelectionChange.</summary>
        public void Select(params object[] items)
        {
            Selection = new Selection(this, items);
            SelectionChange?.Invoke();
        }
    }

    public class Inspector
    {
        public Inspector(object item) => CurrentItem = item;

        public object CurrentItem { get; }
        public object WordEditor { get; } = new Word.Document();
    }

    public class Conversation
    {
        private readonly MailItem root;

        public Conversation(MailItem root) => this.root = root;

        public Table GetTable() => new Table(root);
        public SimpleItems GetRootItems() => new SimpleItems(root);
        /// <summary>
        /// This is always empty in this stub, so no reply ever appears under the root.
        /// </summary>
        public SimpleItems GetChildren(object Item) => new SimpleItems();
    }

    public class SimpleItems : IEnumerable
    {
        private readonly object[] items;

        public SimpleItems(params object[] items) => this.items = items;

        public int Count => items.Length;
        public IEnumerator GetEnumerator() => items.GetEnumerator();
    }

    public class Table
    {
        private readonly Queue<Row> rows = new Queue<Row>();

        public Table(params MailItem[] mails)
        {
            foreach (MailItem m in mails)
                rows.Enqueue(new Row(m));
        }

        public bool EndOfTable => rows.Count == 0;
        public int GetRowCount() => rows.Count;
        /// <summary>
        /// This throws InvalidOperationException once the table is empty, unlike Outlook, which
        /// returns null at the end of the table.
        /// </summary>
        public Row GetNextRow() => rows.Dequeue();
    }

    public class Row
    {
        private readonly MailItem mail;

        public Row(MailItem mail) => this.mail = mail;

        /// <summary>
        /// Only the Subject column is recognized, and any other column name gives SentOn here;
        /// Outlook returns that column's own value.
        /// </summary>
        public object this[object Index] => (string)Index == "Subject" ? mail.Subject : (object)mail.SentOn;
    }
}
