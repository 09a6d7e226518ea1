using System;
using System.IO;
using System.Reflection;
using System.Text;
using System.Windows.Forms;
using WebBrowser;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Tests
{
    public class ProgramTests
    {
        static void SetField(object target, string name, object value)
        {
            target.GetType().GetField(name, BindingFlags.NonPublic | BindingFlags.Instance).SetValue(target, value);
        }

        [Fact]
        public void ConfigSurvivesSaveAndFreshLoad()
        {
            Config config = Config.GetInstance();
            config.id = "user@example.com";
            config.cdisp_flg = "0";
            config.window_width = "800";
            config.Save();
            config.cdisp_flg = "1";

            typeof(Config).GetField("instance", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, null);
            Config loaded = Config.GetInstance();

            Assert.NotSame(config, loaded);
            Assert.Equal("user@example.com", loaded.id);
            Assert.Equal("0", loaded.cdisp_flg);
            Assert.Equal("800", loaded.window_width);
            loaded.cdisp_flg = "1";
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
            Assert.Equal(2, site.getRequestArrayList("ｱﾌｨﾘｰﾄﾞ").Count);
            Assert.Empty(site.getRequestArrayList("unknown"));
        }

        [Fact]
        public void ContentCreationWritesSnippetsAndSettingForm3SavesThem()
        {
            string page = "<html><body>\r\n<!--↓動画該当あり↓-->\r\n"
                + "<div id=\"sm1_thumb\" class=\"uad_thumbfrm\"><a href=\"watch/sm1\"><img src=\"/img/_.gif\" title=\"http://tn.example/1.jpg\"></a>\r\n<p class=\"TXT12\">First</p>\r\n</div>\r\n"
                + "<div id=\"sm2_thumb\" class=\"uad_thumbfrm\"><a href=\"watch/sm2\"><img src=\"/img/_.gif\" title=\"http://tn.example/2.jpg\"></a>\r\n<p class=\"TXT12\">Second</p>\r\n</div>\r\n"
                + "<!--↑動画該当あり↑-->\r\n</body></html>";
            string saved = Path.Combine("contents", "cat");
            if (Directory.Exists(saved)) Directory.Delete(saved, true);

            Form1 form = new Form1();
            SetField(form, "html_base", page);
            SetField(form, "url", "http://www.nicovideo.jp/search/cat?page=2");
            SetField(form, "keyword_dir", "cat");

            string listed = null;
            var timer = new Timer { Interval = 200 };
            timer.Tick += delegate
            {
                foreach (Form open in Application.OpenForms)
                {
                    var dialog = open as SettingForm3;
                    if (dialog != null && listed == null)
                    {
                        var list = (ListBox)dialog.Controls[0];
                        listed = string.Join(",", new[] { (string)list.Items[0], (string)list.Items[1] });
                        BeginInvokeSave(dialog);
                    }
                    else if (dialog == null && open != form)
                    {
                        open.Close();
                        return;
                    }
                }
            };
            timer.Start();
            form.GetType().GetMethod("button10_Click", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(form, new object[] { form, EventArgs.Empty });
            timer.Stop();
            form.Dispose();

            Assert.Equal("201.html,202.html", listed);
            string first = File.ReadAllText(Path.Combine(saved, "201.html"), Encoding.GetEncoding(932));
            Assert.Contains("<a href=\"http://www.nicovideo.jp/watch/sm1\">", first);
            Assert.Contains("src=\"http://tn.example/1.jpg\"", first);
            Assert.Contains("First", first);
            Assert.Contains("Second", File.ReadAllText(Path.Combine(saved, "202.html"), Encoding.GetEncoding(932)));
            Assert.False(Directory.Exists("temp"));
        }

        static void BeginInvokeSave(SettingForm3 dialog)
        {
            var save = dialog.GetType().GetMethod("save_btn_Click", BindingFlags.NonPublic | BindingFlags.Instance);
            dialog.BeginInvoke((MethodInvoker)delegate
            {
                save.Invoke(dialog, new object[] { dialog, EventArgs.Empty });
                dialog.Close();
            });
        }
    }
}
