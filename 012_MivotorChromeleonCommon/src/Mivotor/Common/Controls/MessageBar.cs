/*
 * Shows one message at a time in a bar docked at the top of a view, and lets a controller choose
 * that message among several. MessageBar turns <link id=ID>text</link> parts of its Message into
 * LinkLabel links, builds buttons for a MessageBoxButtons value, and raises LinkClicked or
 * UserResponded. MultiMessageBarController keeps a list of NotificationItem objects and picks the
 * one shown by importance. It pushes that message's text into the bar and re-raises the bar's
 * events with the message's id attached. The bar and controller point to each other through their
 * Controller and MessageBar setters, each of which returns early when the value is already set.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Text.RegularExpressions;
using System.Windows.Forms;

namespace Mivotor.Common.Controls
{
    /// <summary>Which buttons a message bar shows beside its message.</summary>
    public enum ButtonStyle
    {
        None,
        Close,
    }

    /// <summary>
    /// A bar above a view that shows one message, in which <c>&lt;link id=ID&gt;text&lt;/link&gt;</c>
    /// parts are links, with the buttons its controller asks for.
    /// </summary>
    public class MessageBar : UserControl
    {
        /// <summary>
        /// Group 1 is the link id, quoted or not, and group 2 is the link text. The lazy match and
        /// Singleline let each link end at its own &lt;/link&gt;, even across line breaks.
        /// </summary>
        private static readonly Regex s_Link = new Regex(@"<link id=""?([^"">]*)""?>(.*?)</link>", RegexOptions.Singleline);

        private readonly LinkLabel m_Text = new LinkLabel { Dock = DockStyle.Fill, AutoSize = false, TextAlign = ContentAlignment.MiddleLeft };
        private readonly FlowLayoutPanel m_ButtonPanel = new FlowLayoutPanel { Dock = DockStyle.Right, AutoSize = true, WrapContents = false };
        private string m_Message;
        private MessageBoxButtons? m_Buttons;
        private MultiMessageBarController m_Controller;

        public MessageBar()
        {
            Controls.Add(m_Text);
            Controls.Add(m_ButtonPanel);
            Dock = DockStyle.Top;
            Visible = false;
            // The bar does not know which message it shows, so it reports Guid.Empty. The
            // controller fills in the real id.
            m_Text.LinkClicked += (s, e) => OnLinkClicked(new NotificationLinkClickedEventArgs(Guid.Empty, (string)e.Link.LinkData));
        }

        public bool AutoHeight { get; set; }

        /// <summary>Whether the bar hides itself once the user answered its buttons.</summary>
        public bool AutoHideOnResponse { get; set; }

        /// <summary>Whether the bar shows itself when it gets a message.</summary>
        public bool AutoShowOnNewMessage { get; set; }

        /// <summary>Whether the bar slides in (it simply appears here).</summary>
        public bool SlideEffect { get; set; }

        public ButtonStyle ButtonStyle { get; set; }

        /// <summary>The controller whose current message the bar shows.</summary>
        public MultiMessageBarController Controller
        {
            get { return m_Controller; }
            set
            {
                // This check ends the mutual call, because the controller's MessageBar setter sets
                // this property back to the same value.
                if (m_Controller == value)
                    return;
                m_Controller = value;
                if (m_Controller != null)
                    m_Controller.MessageBar = this;
            }
        }

        /// <summary>The message shown, links written as <c>&lt;link id=ID&gt;text&lt;/link&gt;</c>; null or empty hides the bar.</summary>
        public string Message
        {
            get { return m_Message; }
            set
            {
                m_Message = value;
                ShowMessage();
            }
        }

        /// <summary>The buttons shown beside the message (none when null).</summary>
        public MessageBoxButtons? Buttons
        {
            get { return m_Buttons; }
            set
            {
                m_Buttons = value;
                CreateButtons();
            }
        }

        /// <summary>The id of the link or button the user clicked is handed on with the message's id.</summary>
        public event EventHandler<NotificationLinkClickedEventArgs> LinkClicked;

        public event EventHandler<UserResponseEventArgs> UserResponded;

        protected virtual void OnLinkClicked(NotificationLinkClickedEventArgs e)
        {
            LinkClicked?.Invoke(this, e);
        }

        protected virtual void OnUserResponded(UserResponseEventArgs e)
        {
            UserResponded?.Invoke(this, e);
            if (AutoHideOnResponse)
                Visible = false;
        }

        private void ShowMessage()
        {
            string message = m_Message ?? string.Empty;
            var links = new List<Tuple<int, int, string>>();
            string text = string.Empty;
            int last = 0;
            // Builds the plain text and the link ranges inside it. For "Save <link
            // id=a>now</link>." the text becomes "Save now." and link a starts at 5 with length 3.
            foreach (Match match in s_Link.Matches(message))
            {
                text += message.Substring(last, match.Index - last);
                links.Add(Tuple.Create(text.Length, match.Groups[2].Value.Length, match.Groups[1].Value));
                text += match.Groups[2].Value;
                last = match.Index + match.Length;
            }
            text += message.Substring(last);
            // Links are rebuilt on every message. Their ranges are positions in the stripped text,
            // not in the original message.
            m_Text.Links.Clear();
            m_Text.Text = text;
            foreach (var link in links)
                m_Text.Links.Add(link.Item1, link.Item2, link.Item3);
            // The height follows the text wrapped at the bar's width plus 8 pixels, never below
            // MinimumSize.Height. The width passed in is at least 1.
            if (AutoHeight && text.Length > 0)
                Height = Math.Max(MinimumSize.Height, TextRenderer.MeasureText(text, Font, new Size(Math.Max(Width, 1), 0), TextFormatFlags.WordBreak).Height + 8);
            // A null or empty message always hides the bar. A new message shows it only with
            // AutoShowOnNewMessage; otherwise visibility stays as it was.
            if (string.IsNullOrEmpty(message))
                Visible = false;
            else if (AutoShowOnNewMessage)
                Visible = true;
        }

        private void CreateButtons()
        {
            // Buttons are rebuilt from scratch on every set, and null leaves the panel empty.
            m_ButtonPanel.Controls.Clear();
            if (m_Buttons == null)
                return;
            foreach (DialogResult result in ButtonResults(m_Buttons.Value))
            {
                // The button text is the DialogResult name, such as "OK" or "Retry". The Tag
                // carries the result the click reports.
                var button = new Button { Text = result.ToString(), AutoSize = true, Tag = result };
                button.Click += (s, e) => OnUserResponded(new UserResponseEventArgs((DialogResult)((Button)s).Tag));
                m_ButtonPanel.Controls.Add(button);
            }
        }

        private static IEnumerable<DialogResult> ButtonResults(MessageBoxButtons buttons)
        {
            // MessageBoxButtons.OK, and any value not listed, gives a single OK button.
            switch (buttons)
            {
                case MessageBoxButtons.OKCancel: return new[] { DialogResult.OK, DialogResult.Cancel };
                case MessageBoxButtons.AbortRetryIgnore: return new[] { DialogResult.Abort, DialogResult.Retry, DialogResult.Ignore };
                case MessageBoxButtons.YesNoCancel: return new[] { DialogResult.Yes, DialogResult.No, DialogResult.Cancel };
                case MessageBoxButtons.YesNo: return new[] { DialogResult.Yes, DialogResult.No };
                case MessageBoxButtons.RetryCancel: return new[] { DialogResult.Retry, DialogResult.Cancel };
                default: return new[] { DialogResult.OK };
            }
        }
    }

    /// <summary>A message of a message bar controller: its id, text and importance.</summary>
    public class NotificationItem
    {
        public NotificationItem(string message, MessageImportance importance)
        {
            // Each item gets a new id, so two items with the same text stay distinct for
            // ClearMessage and GetMessage.
            MessageId = Guid.NewGuid();
            Message = message;
            Importance = importance;
        }

        public Guid MessageId { get; private set; }

        public string Message { get; private set; }

        public MessageImportance Importance { get; private set; }

        public override string ToString()
        {
            return Message;
        }
    }

    /// <summary>A click on a link of a message: the message's id and the link's id.</summary>
    public class NotificationLinkClickedEventArgs : EventArgs
    {
        public NotificationLinkClickedEventArgs(Guid messageId, string linkId)
        {
            MessageId = messageId;
            LinkId = linkId;
        }

        public Guid MessageId { get; private set; }

        public string LinkId { get; private set; }
    }

    /// <summary>The button of a message bar the user clicked.</summary>
    public class UserResponseEventArgs : EventArgs
    {
        /// <summary>
        /// Used by the bar, which leaves MessageId as Guid.Empty.
        /// </summary>
        public UserResponseEventArgs(DialogResult response)
        {
            Response = response;
        }

        public UserResponseEventArgs(Guid messageId, DialogResult response)
        {
            MessageId = messageId;
            Response = response;
        }

        /// <summary>The message the user answered (set by a multi-message controller).</summary>
        public Guid MessageId { get; private set; }

        public DialogResult Response { get; private set; }
    }

    /// <summary>Keeps several messages for one message bar, which shows the most important (the latest of equal ones).</summary>
    public interface IMultiMessageBarController
    {
        Guid AddMessage(string message);

        Guid AddMessage(string message, MessageImportance importance);

        bool ClearMessage(Guid messageId);

        bool ContainsMessage(Guid messageId);

        bool ContainsMessage(string message);

        NotificationItem GetMessage(Guid messageId);

        event EventHandler<UserResponseEventArgs> UserResponded;

        event EventHandler<NotificationLinkClickedEventArgs> NotificationLinkClicked;
    }

    /// <summary>The controller of a <see cref="MessageBar"/>: the bar shows the most important of its messages.</summary>
    public class MultiMessageBarController : IMultiMessageBarController, INotifyPropertyChanged
    {
        /// <summary>
        /// Messages in the order they were added. That order breaks ties between equal importance
        /// in Update.
        /// </summary>
        private readonly List<NotificationItem> m_Messages = new List<NotificationItem>();
        private MessageBar m_MessageBar;
        private NotificationItem m_Current;

        public MultiMessageBarController(MessageBar messageBar)
        {
            MessageBar = messageBar;
        }

        /// <summary>The bar the messages are shown in.</summary>
        public MessageBar MessageBar
        {
            get { return m_MessageBar; }
            internal set
            {
                // Unhooks the old bar before hooking the new one, so no bar's events are handled
                // twice. The equality check also ends the call back from MessageBar.Controller.
                if (m_MessageBar == value)
                    return;
                if (m_MessageBar != null)
                {
                    m_MessageBar.LinkClicked -= OnBarLinkClicked;
                    m_MessageBar.UserResponded -= OnBarUserResponded;
                }
                m_MessageBar = value;
                if (m_MessageBar != null)
                {
                    m_MessageBar.LinkClicked += OnBarLinkClicked;
                    m_MessageBar.UserResponded += OnBarUserResponded;
                    m_MessageBar.Controller = this;
                    // Pushes the current message at once, so a bar attached later shows it.
                    ShowCurrent();
                }
            }
        }

        /// <summary>The message shown; setting it replaces all messages by this one.</summary>
        public string Message
        {
            get { return m_Current != null ? m_Current.Message : string.Empty; }
            set
            {
                // Replaces all messages. A null or empty value leaves the list empty.
                m_Messages.Clear();
                if (!string.IsNullOrEmpty(value))
                    m_Messages.Add(new NotificationItem(value, MessageImportance.Normal));
                Update();
            }
        }

        /// <summary>The buttons the bar shows beside its message.</summary>
        public MessageBoxButtons? Buttons
        {
            get { return m_MessageBar != null ? m_MessageBar.Buttons : null; }
            set
            {
                if (m_MessageBar != null)
                    m_MessageBar.Buttons = value;
            }
        }

        public bool Visible
        {
            get { return m_MessageBar != null && m_MessageBar.Visible; }
            set
            {
                // The bar can be shown only while a message is current. Setting true with none
                // current hides it.
                if (m_MessageBar != null)
                    m_MessageBar.Visible = value && m_Current != null;
            }
        }

        public Guid AddMessage(string message)
        {
            return AddMessage(message, MessageImportance.Normal);
        }

        public Guid AddMessage(string message, MessageImportance importance)
        {
            var item = new NotificationItem(message, importance);
            m_Messages.Add(item);
            Update();
            return item.MessageId;
        }

        public bool ClearMessage(Guid messageId)
        {
            // Removes every item with that id, and Update runs only when something was removed.
            bool removed = m_Messages.RemoveAll(m => m.MessageId == messageId) > 0;
            if (removed)
                Update();
            return removed;
        }

        public bool ContainsMessage(Guid messageId)
        {
            return m_Messages.Any(m => m.MessageId == messageId);
        }

        public bool ContainsMessage(string message)
        {
            // Compares texts with ==, which is exact and case-sensitive.
            return m_Messages.Any(m => m.Message == message);
        }

        public NotificationItem GetMessage(Guid messageId)
        {
            return m_Messages.FirstOrDefault(m => m.MessageId == messageId);
        }

        public event EventHandler<UserResponseEventArgs> UserResponded;

        public event EventHandler<NotificationLinkClickedEventArgs> NotificationLinkClicked;

        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>Called when another message becomes the one shown (null when none is left).</summary>
        protected virtual void OnNotificationItemChanged(NotificationItem item)
        {
        }

        protected virtual void OnNotificationLinkClicked(NotificationLinkClickedEventArgs e)
        {
            NotificationLinkClicked?.Invoke(this, e);
        }

        protected virtual void OnUserResponded(UserResponseEventArgs e)
        {
            UserResponded?.Invoke(this, e);
        }

        private void Update()
        {
            NotificationItem current = null;
            foreach (var item in m_Messages)
            {
                if (item.Importance == MessageImportance.Hidden)
                    continue;
                // Picks the greatest importance value, skipping Hidden items. The >= lets a later
                // item of equal importance win: with Normal A and then Normal B, B shows, and
                // clearing B shows A again.
                if (current == null || item.Importance >= current.Importance)
                    current = item;
            }
            // When the chosen item is the same object as before, such as after adding a less
            // important message, nothing is shown, notified or raised.
            if (current == m_Current)
                return;
            m_Current = current;
            ShowCurrent();
            OnNotificationItemChanged(current);
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs("Message"));
        }

        private void ShowCurrent()
        {
            if (m_MessageBar != null)
                m_MessageBar.Message = m_Current != null ? m_Current.Message : null;
        }

        private void OnBarLinkClicked(object sender, NotificationLinkClickedEventArgs e)
        {
            // Attaches the id of the message shown at the time of the click, or Guid.Empty when
            // none is shown.
            OnNotificationLinkClicked(new NotificationLinkClickedEventArgs(m_Current != null ? m_Current.MessageId : Guid.Empty, e.LinkId));
        }

        private void OnBarUserResponded(object sender, UserResponseEventArgs e)
        {
            // The bar's response carries no id, so the id of the message currently shown is added
            // here.
            OnUserResponded(new UserResponseEventArgs(m_Current != null ? m_Current.MessageId : Guid.Empty, e.Response));
        }
    }
}
