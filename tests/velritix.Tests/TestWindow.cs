using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Windows.Forms;
using Newtonsoft.Json;
using Xunit;

namespace velritix.Tests
{
    /// <summary>
    /// What the window tests do with the program window (Form1 under Xvfb) and its page bridge (JsHandler):
    /// open it, pump it, call its menu handlers, answer its dialogs, send page messages, poll the page's
    /// messages and log in on the stand-in server as the page does.
    /// </summary>
    internal static class TestWindow
    {
        private static int _session;
        private static readonly List<Form1> _loggedIn = new List<Form1>();

        /// <summary>Opens the program window and lets it settle.</summary>
        internal static Form1 StartWindow()
        {
            Form1 form = new Form1();
            form.Show();
            Pump();
            return form;
        }

        internal static JsHandler StartWindow(out Form1 form)
        {
            form = StartWindow();
            return Page(form);
        }

        /// <summary>The window's page bridge.</summary>
        internal static JsHandler Page(Form1 form)
        {
            return Get<JsHandler>(form, "_jsHandler");
        }

        internal static void Pump()
        {
            for (int i = 0; i < 20; i++)
            {
                Application.DoEvents();
                System.Threading.Thread.Sleep(10);
            }
        }

        /// <summary>The first tree node, at any depth, with the text; null if none.</summary>
        internal static TreeNode Find(TreeNodeCollection nodes, string text)
        {
            foreach (TreeNode n in nodes)
            {
                if (n.Text == text)
                    return n;
                TreeNode hit = Find(n.Nodes, text);
                if (hit != null)
                    return hit;
            }
            return null;
        }

        /// <summary>Pumps the window until the condition holds or the time is up; gives the condition.</summary>
        internal static bool Wait(Func<bool> done, int seconds)
        {
            Stopwatch sw = Stopwatch.StartNew();
            while (!done() && sw.Elapsed < TimeSpan.FromSeconds(seconds))
            {
                Application.DoEvents();
                System.Threading.Thread.Sleep(20);
            }
            return done();
        }

        /// <summary>A private field of obj.</summary>
        internal static T Get<T>(object obj, string name)
        {
            return (T)obj.GetType().GetField(name, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(obj);
        }

        /// <summary>Calls a private event handler of obj (a menu item's, a button's) as its control does.</summary>
        internal static void Click(object obj, string handler, object sender = null)
        {
            obj.GetType().GetMethod(handler, BindingFlags.NonPublic | BindingFlags.Instance).Invoke(obj, new object[] { sender, EventArgs.Empty });
            Pump();
        }

        /// <summary>Answers the next modal window of type T (a dialog or a message box) while the program waits on it.</summary>
        internal static void Answer<T>(Action<T> fill, DialogResult result, string typeName = null) where T : Form
        {
            Timer timer = new Timer { Interval = 100 };
            timer.Tick += (s, e) =>
            {
                T dlg = Application.OpenForms.OfType<T>().FirstOrDefault(f => f.Visible && (typeName == null || f.GetType().Name == typeName));
                if (dlg == null)
                    return;
                timer.Stop();
                if (fill != null)
                    fill(dlg);
                dlg.DialogResult = result;
            };
            timer.Start();
        }

        /// <summary>
        /// Sends the page message of the BrareLor type with the fields (each after a comma). Each login is a session
        /// of its own (ClientSessionID), so that each test's window has its own.
        /// </summary>
        internal static void Send(JsHandler page, string type, string fields)
        {
            if (type == "LoginRequest")
                _session++;
            page.sendMessageToClient("promptUser", "{\"$type\":\"BrareLor." + type + ", BrareLor\",\"ClientSessionID\":\"t-" + _session + "\"" + fields + "}");
        }

        internal static string PollFor(JsHandler page, params string[] texts)
        {
            return PollFor(page, null, 40, texts);
        }

        internal static string PollFor(JsHandler page, int seconds, params string[] texts)
        {
            return PollFor(page, null, seconds, texts);
        }

        internal static string PollFor(JsHandler page, List<string> seen, params string[] texts)
        {
            return PollFor(page, seen, 40, texts);
        }

        /// <summary>
        /// The next message to the page that holds every text, polled as the page does; null once the time is up.
        /// With a list, the messages that don't match are kept in it and searched first by later calls; without
        /// one they are passed over.
        /// </summary>
        internal static string PollFor(JsHandler page, List<string> seen, int seconds, params string[] texts)
        {
            Stopwatch sw = Stopwatch.StartNew();
            while (sw.Elapsed < TimeSpan.FromSeconds(seconds))
            {
                string hit = seen == null ? null : seen.FirstOrDefault(m => texts.All(m.Contains));
                if (hit != null)
                {
                    seen.Remove(hit);
                    return hit;
                }
                string msg = page.webGetMessageFromClient();
                if (msg != null && texts.All(msg.Contains))
                    return msg;
                if (msg != null && seen != null)
                    seen.Add(msg);
                Application.DoEvents();
            }
            return null;
        }

        /// <summary>
        /// The page's GetNotification, asked until it gives a notice that holds every text (each call gives one queued
        /// notice; the queue is the program's, static: notices an earlier test's session got may come first); null after 20 s.
        /// </summary>
        internal static string Notification(JsHandler page, List<string> seen, params string[] texts)
        {
            string alert = null;
            for (Stopwatch sw = Stopwatch.StartNew(); alert == null && sw.Elapsed < TimeSpan.FromSeconds(20);)
            {
                page.sendMessageToClient("ControlApplicationAPI", "{\"GetNotification\":\"\"}");
                alert = PollFor(page, seen, 1, texts);
            }
            return alert;
        }

        /// <summary>The password as the page sends it (the program's own XOR coding, applied twice is none).</summary>
        internal static string PagePassword(Form1 form, string password)
        {
            string key = (string)typeof(Form1).GetField("ENCODE_KEY", BindingFlags.NonPublic | BindingFlags.Static).GetValue(null);
            return (string)typeof(Form1).GetMethod("DecryptText", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(form, new object[] { key, password });
        }

        /// <summary>Logs the page in on the stand-in server's port, as the page does; gives the LoginResponse (null once the time is up).</summary>
        internal static string Login(JsHandler page, Form1 form, int port, string login, string password, List<string> seen = null)
        {
            Send(page, "LoginRequest", ",\"LoginName\":" + JsonConvert.ToString(login) + ",\"Password\":" + JsonConvert.ToString(PagePassword(form, password))
                + ",\"WSA_Url\":\"127.0.0.1:" + port + "\",\"MetaData\":{}");
            return PollFor(page, seen, "BrareLor.LoginResponse, BrareLor");
        }

        /// <summary>
        /// Opens the window and logs in (as DEMO unless named), which must succeed. With settle, the page load the
        /// browser stand-in starts after the login is let pass first, as a real page would: a page load clears the
        /// session's symbols (HandleLoadStartedPage).
        /// </summary>
        internal static JsHandler LoggedIn(int port, out Form1 form, string login = "DEMO", string password = "demo123", List<string> seen = null, bool settle = false)
        {
            // The program runs one session at a time (its notification queue and the time of its last
            // notification signal are static): the sessions earlier tests left running are stopped first.
            foreach (Form1 earlier in _loggedIn)
                Get<mellaRex.ClientSession>(earlier, "_cs")?.Stop();
            _loggedIn.Clear();
            JsHandler page = StartWindow(out form);
            _loggedIn.Add(form);
            Assert.Contains("\"ErrorCode\":0,", Login(page, form, port, login, password, seen));
            if (settle)
                PollFor(page, 4, "(none)");
            return page;
        }
    }
    /// <summary>
    /// Standard output while a test runs (what the program and the browser stand-in print), put back on Dispose.
    /// The stand-in's thread writes it, under the synchronized writer's lock: Text is read under the same lock.
    /// </summary>
    internal sealed class ConsoleCapture : IDisposable
    {
        private readonly TextWriter _stdout = Console.Out;
        private readonly StringBuilder _text = new StringBuilder();
        private readonly TextWriter _writer;

        internal ConsoleCapture()
        {
            _writer = TextWriter.Synchronized(new StringWriter(_text));
            Console.SetOut(_writer);
        }

        internal string Text
        {
            get { lock (_writer) return _text.ToString(); }
        }

        public void Dispose()
        {
            Console.SetOut(_stdout);
        }
    }
}
