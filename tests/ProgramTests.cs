/*
 * Drives Form1 and its dialogs through private fields and handlers found by reflection, the way
 * clicks would. WithDialogs runs each click while a WinForms timer records every modal dialog that
 * opens, optionally fills it in, and closes it, so modal calls return. Several tests reach shared
 * global state: the Config and site singletons, WebRequest.DefaultWebProxy, the open forms, and
 * files in the working directory. For that reason parallel test runs are turned off for the
 * assembly. Server answers come from a StandInServer reached through the default proxy.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Reflection;
using System.Text;
using System.Windows.Forms;
using StandIn;
using WebBrowser;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Tests
{
    public class ProgramTests
    {
        /// <summary>
        /// Only non-public instance members are searched, since the handlers and controls are
        /// private.
        /// </summary>
        const BindingFlags Instance = BindingFlags.NonPublic | BindingFlags.Instance;

        /// <summary>
        /// While idle these buttons are enabled, and while a job runs they are disabled; cancel_btn
        /// is always the opposite (see AssertButtons).
        /// </summary>
        static readonly string[] Buttons = { "btn_search", "btn_clear", "btn_next", "btn_back", "btn_ninki", "btn_come", "btn_sai", "btn_new", "btn_rireki", "lgn_btn" };

        static FieldInfo Field(object target, string name)
        {
            Type type = target.GetType();
            while (type.GetField(name, Instance) == null) type = type.BaseType;
            return type.GetField(name, Instance);
        }

        static T Get<T>(object target, string name)
        {
            return (T)Field(target, name).GetValue(target);
        }

        static void SetField(object target, string name, object value)
        {
            Field(target, name).SetValue(target, value);
        }

        static object Call(object target, string name, params object[] args)
        {
            Type type = target.GetType();
            while (type.GetMethod(name, Instance) == null) type = type.BaseType;
            return type.GetMethod(name, Instance).Invoke(target, args);
        }

        static void Click(object target, string handler)
        {
            // Handlers receive the target itself as sender and EventArgs.Empty, as a real click
            // would pass.
            Call(target, handler, target, EventArgs.Empty);
        }

        static Config FreshConfig()
        {
            // Clearing the private static instance makes the next GetInstance build a new Config,
            // which is how a later test reads back what was saved.
            typeof(Config).GetField("instance", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, null);
            return Config.GetInstance();
        }

        // Runs what a click runs while a timer hands each dialog that opens to answer, then closes
        // it, and returns what each said: a message box's text (Mono's message box keeps it in
        // msgbox_text), else the dialog's type.
        static List<string> WithDialogs(Action run, Action<Form> answer = null)
        {
            var seen = new List<string>();
            var handled = new List<Form>();
            Exception failed = null;
            // A WinForms timer ticks on the UI thread's message loop, so it keeps firing while a
            // modal dialog's own loop runs.
            var timer = new Timer { Interval = 200 };
            timer.Tick += delegate
            {
                foreach (Form open in Application.OpenForms)
                {
                    // A form can still be listed as open after its close was queued, so handled
                    // keeps each form from being answered twice.
                    if (handled.Contains(open)) continue;
                    handled.Add(open);
                    FieldInfo text = open.GetType().GetField("msgbox_text", Instance);
                    seen.Add(text != null ? (string)text.GetValue(open) : open.GetType().Name);
                    // BeginInvoke runs the answer and the close after the tick returns, on the
                    // form's thread, so the modal call in run can return.
                    open.BeginInvoke((MethodInvoker)delegate
                    {
                        // An exception from answer would surface in the message loop, so it is
                        // kept and rethrown as an assertion failure once run finishes.
                        try { if (text == null && answer != null) answer(open); }
                        catch (Exception e) { failed = e; }
                        open.Close();
                    });
                    // At most one new form is handled per tick; any others wait for the next tick
                    // 200 ms later.
                    return;
                }
            };
            timer.Start();
            try { run(); }
            finally { timer.Dispose(); }
            Assert.Null(failed);
            return seen;
        }

        static void AssertButtons(Form1 form, bool enabled)
        {
            // The button's name is passed as the message, so a failure shows which control was
            // wrong.
            foreach (string name in Buttons) Assert.True(enabled == Get<Button>(form, name).Enabled, name);
            Assert.Equal(!enabled, Get<Button>(form, "cancel_btn").Enabled);
        }

        [Fact]
        public void StartUpCheckFollowsTheAppServersAnswer()
        {
            // The start-up check uses the global default proxy, so it is saved here and restored
            // in finally.
            IWebProxy proxy = WebRequest.DefaultWebProxy;
            try
            {
                // A null answer stands for an unreachable server: one is started only to get a
                // port, then stopped before the check.
                foreach (string answer in new[] { "-1", "2.0.0.0", "1.0.0.0", null })
                {
                    var server = new StandInServer(0, answer ?? "1.0.0.0");
                    server.Start();
                    WebRequest.DefaultWebProxy = new WebProxy("http://127.0.0.1:" + server.Port);
                    if (answer == null) server.Stop();

                    Form1 form = new Form1();
                    bool started = false;
                    // IsCheck returns whether start-up may continue, and any message boxes it
                    // shows are collected.
                    var seen = WithDialogs(() => started = (bool)Call(form, "IsCheck"));
                    bool notice = Get<bool>(form, "IsOsirase");
                    form.Dispose();
                    if (answer != null) server.Stop();

                    if (answer == "-1")
                    {
                        Assert.False(started);
                        Assert.StartsWith("セキュリティ上の問題から", Assert.Single(seen));
                    }
                    else if (answer == null)
                    {
                        Assert.False(started);
                        Assert.StartsWith("ネットに接続できる環境でないため", Assert.Single(seen));
                    }
                    else
                    {
                        Assert.True(started);
                        Assert.Empty(seen);
                        Assert.Equal(answer == "2.0.0.0", notice);
                    }
                }
            }
            finally
            {
                WebRequest.DefaultWebProxy = proxy;
            }
        }

        [Fact]
        public void LoginAsksForSettingsOrReplaysTheSiteStepsUntilCancelled()
        {
            // The site steps are loaded first, because the login replays them.
            MySite.GetInstance().Load();
            Config config = Config.GetInstance();
            config.id = "";
            config.pass = "";
            Form1 form = new Form1();

            // Empty credentials produce a message box followed by a HomeForm dialog, and the
            // buttons are enabled again afterwards.
            var seen = WithDialogs(() => Click(form, "lgn_btn_Click"));
            Assert.Equal(2, seen.Count);
            Assert.StartsWith("ログイン設定画面から", seen[0]);
            Assert.Equal("HomeForm", seen[1]);
            AssertButtons(form, true);

            config.id = "taro@example.com";
            config.pass = "secret1";
            Assert.Empty(WithDialogs(() => Click(form, "lgn_btn_Click")));
            // With credentials, no dialog appears. The progress bar's maximum of 2 matches the two
            // steps in the login list (see
            // ShippedSiteStepsComeBackAndStayWhenTheCallerClearsItsList).
            Assert.Equal(2, Get<ProgressBar>(form, "progressBar1").Maximum);
            Assert.Equal("taro@example.com", Get<string>(form, "loginName"));
            AssertButtons(form, false);

            // Cancelling the running login enables the buttons again.
            Click(form, "cancel_btn_Click");
            AssertButtons(form, true);
            form.Dispose();
        }

        [Fact]
        public void SearchNeedsTheLogoutLinkAndAKeywordAndStripsTheFolderName()
        {
            Form1 form = new Form1();
            TextBox keyword = Get<TextBox>(form, "keyword_txt");
            keyword.Text = "cat";

            // Without a logout link in html_base, search stops with a message box and starts
            // nothing.
            Assert.Equal(new[] { "ログインして下さい" }, WithDialogs(() => Click(form, "btn_search_Click")));
            AssertButtons(form, true);

            // A page holding the logout link counts as logged in, so the keyword check is reached
            // next.
            SetField(form, "html_base", "<a href=\"https://secure.nicovideo.jp/secure/logout\">ログアウト</a>");
            keyword.Text = "";
            Assert.Equal(new[] { "キーワードを入力して下さい" }, WithDialogs(() => Click(form, "btn_search_Click")));
            AssertButtons(form, true);

            // The characters \ / : * ? " < > | are not allowed in Windows file names and are
            // stripped to form keyword_dir, leaving "abcdefghij".
            keyword.Text = "a\\b/c:d*e?f\"g<h>i|j";
            Assert.Empty(WithDialogs(() => Click(form, "btn_search_Click")));
            Assert.Equal("abcdefghij", Get<string>(form, "keyword_dir"));
            AssertButtons(form, false);
            form.Dispose();
        }

        [Fact]
        public void SettingsScreensAndClosingSaveToConfig()
        {
            // Starting from a fresh Config with both flags at "1" means toggling each checkbox
            // once must save "0".
            Config config = FreshConfig();
            config.id = "";
            config.pass = "";
            config.cdisp_flg = "1";
            config.sound_flg = "1";
            Form1 form = new Form1();

            // The login settings dialog is answered by filling in both fields and pressing save.
            WithDialogs(() => Click(form, "ログイン設定ToolStripMenuItem_Click"), dialog =>
            {
                Get<TextBox>(dialog, "mail_txt").Text = "hana@example.com";
                Get<TextBox>(dialog, "pass_txt").Text = "secret2";
                Click(dialog, "save_btn_Click");
            });
            Action<Form> setting = dialog =>
            {
                CheckBox check = Get<CheckBox>(dialog, "setting_chk");
                check.Checked = !check.Checked;
                Click(dialog, "save_btn_Click");
            };
            Assert.Equal(new[] { "SettingForm" }, WithDialogs(() => Click(form, "コンテンツ設定ToolStripMenuItem_Click"), setting));
            Assert.Equal(new[] { "SoundForm" }, WithDialogs(() => Click(form, "音設定ToolStripMenuItem_Click"), setting));

            form.Size = new System.Drawing.Size(640, 480);
            form.Location = new System.Drawing.Point(30, 40);
            // Calling the closing handler directly saves the window size and position into Config.
            Call(form, "Form1_FormClosing", form, new FormClosingEventArgs(CloseReason.UserClosing, false));
            form.Dispose();

            // A second fresh Config shows what was actually persisted, not the values held in
            // memory.
            Config loaded = FreshConfig();
            Assert.Equal("hana@example.com", loaded.id);
            Assert.Equal("secret2", loaded.pass);
            Assert.Equal("0", loaded.cdisp_flg);
            Assert.Equal("0", loaded.sound_flg);
            Assert.Equal(new[] { "640", "480", "30", "40" }, new[] { loaded.window_width, loaded.window_height, loaded.window_x, loaded.window_y });
            // The flags are set back to "1" and saved, so the next run starts from the same
            // values.
            loaded.cdisp_flg = "1";
            loaded.sound_flg = "1";
            loaded.Save();
        }

        [Fact]
        public void ShippedSiteStepsComeBackAndStayWhenTheCallerClearsItsList()
        {
            MySite.GetInstance().Load();
            var site = Site.GetInstance();

            var login = site.getRequestArrayList("ｱﾌｨﾘｰﾄﾞ");
            Assert.Equal(2, login.Count);
            Assert.Equal("https://secure.nicovideo.jp/secure/login_form", ((Request)login[0]).getGET_URL());
            var post = (Request)login[1];
            Assert.Equal("POST2", post.getMETHOD());
            Assert.Equal("mail", post.getPOST_LOGINNAME());
            Assert.Equal("password", post.getPOST_PASSWORD());
            Assert.Equal("0", post.getPOST_FORM_NUM());

            var relogin = site.getRequestArrayList("ｱﾌｨﾘｰﾄﾞ2");
            Assert.Equal(3, relogin.Count);
            Assert.Equal("https://secure.nicovideo.jp/secure/logout", ((Request)relogin[0]).getGET_URL());

            login.Clear();
            // Clearing the returned list does not change what the site hands out next time, so the
            // site still has both steps.
            Assert.Equal(2, site.getRequestArrayList("ｱﾌｨﾘｰﾄﾞ").Count);
            // A name the site does not know yields an empty list, not null or an exception.
            Assert.Empty(site.getRequestArrayList("unknown"));
        }

        [Fact]
        public void ContentCreationWritesSnippetsAndSettingForm3SavesThem()
        {
            // The page holds two thumbnail blocks between the markers that content creation looks
            // for.
            string page = "<html><body>\r\n<!--↓動画該当あり↓-->\r\n"
                + "<div id=\"sm1_thumb\" class=\"uad_thumbfrm\"><a href=\"watch/sm1\"><img src=\"/img/_.gif\" title=\"http://tn.example/1.jpg\"></a>\r\n<p class=\"TXT12\">First</p>\r\n</div>\r\n"
                + "<div id=\"sm2_thumb\" class=\"uad_thumbfrm\"><a href=\"watch/sm2\"><img src=\"/img/_.gif\" title=\"http://tn.example/2.jpg\"></a>\r\n<p class=\"TXT12\">Second</p>\r\n</div>\r\n"
                + "<!--↑動画該当あり↑-->\r\n</body></html>";
            // The output folder is relative to the working directory and is deleted first, so the
            // listed files come only from this run.
            string saved = Path.Combine("contents", "cat");
            if (Directory.Exists(saved)) Directory.Delete(saved, true);

            Form1 form = new Form1();
            SetField(form, "html_base", page);
            // With page=2 in url, the two items are named 201.html and 202.html, in page order.
            SetField(form, "url", "http://www.nicovideo.jp/search/cat?page=2");
            SetField(form, "keyword_dir", "cat");

            string listed = null;
            WithDialogs(() => Click(form, "btn_contents_Click"), dialog =>
            {
                ListBox list = Get<ListBox>(dialog, "file_list");
                listed = string.Join(",", new[] { (string)list.Items[0], (string)list.Items[1] });
                Click(dialog, "save_btn_Click");
            });
            form.Dispose();

            Assert.Equal("201.html,202.html", listed);
            // The snippets are read back with code page 932. Each link has been made absolute on
            // the site's host, and the thumbnail address comes from the img title attribute.
            string first = File.ReadAllText(Path.Combine(saved, "201.html"), Encoding.GetEncoding(932));
            Assert.Contains("<a href=\"http://www.nicovideo.jp/watch/sm1\">", first);
            Assert.Contains("src=\"http://tn.example/1.jpg\"", first);
            Assert.Contains("First", first);
            Assert.Contains("Second", File.ReadAllText(Path.Combine(saved, "202.html"), Encoding.GetEncoding(932)));
            // Nothing is left in a temp directory after saving.
            Assert.False(Directory.Exists("temp"));
        }
    }
}
