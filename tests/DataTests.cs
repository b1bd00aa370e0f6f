/*
 * Checks three data paths: settings that BMF_Settings reads from Resources/settings.xml, the debug
 * slider setting the score label and hue, and GTGetServerData fetching a page from a local HTTP
 * listener.
 */
using System;
using System.IO;
using System.Net;
using System.Text;
using System.Threading.Tasks;
using Xunit;

public class DataTests : SceneTest
{
    [Fact]
    public void SettingsLoadFromTheResourceFile()
    {
        string path = Path.Combine(AppContext.BaseDirectory, "Resources", "settings.xml");
        string original = File.ReadAllText(path);
        try
        {
            // The file is edited in place and restored in finally. Clearing m_instance makes
            // Instance read the changed file here, and the restored one on the next use.
            File.WriteAllText(path, original.Replace("<m_MaxTapTime>2<", "<m_MaxTapTime>1.5<"));
            BMF_Settings.m_instance = null;
            BMF_Settings.GameSettings settings = BMF_Settings.Instance.m_settings;
            Assert.Equal(1.5f, settings.m_MaxTapTime);
            Assert.Equal(new[] { 0.9f, 0.7f, 0.5f }, settings.m_TapTimeWarningPcts);
            Assert.Equal(5, settings.m_SecondChanceFrequency);
        }
        finally
        {
            File.WriteAllText(path, original);
            BMF_Settings.m_instance = null;
        }
    }

    [Fact]
    public void TheDebugSliderSetsTheScore()
    {
        StartGame();
        Scene.MoveSlider(123456.2f);
        Scene.Wait(Scene.FrameTime);
        Assert.Equal("123,456", Scene.Tracker.ScoreLabel.Text);
        // 123456 / 500000 is about 0.2469, and it is compared to four decimals.
        Assert.Equal(123456 / 500000f, Scene.FX.Hue, 4);
    }

    [Fact]
    public async Task ServerDataIsThePagesText()
    {
        var listener = new HttpListener();
        int port = new Random().Next(20000, 60000);
        listener.Prefixes.Add("http://127.0.0.1:" + port + "/");
        listener.Start();
        Task serve = Task.Run(() =>
        {
            // GetContext answers exactly one request, and awaiting serve keeps the test waiting
            // until that response is written.
            HttpListenerContext context = listener.GetContext();
            byte[] page = Encoding.UTF8.GetBytes("<scores>42</scores>");
            context.Response.OutputStream.Write(page, 0, page.Length);
            context.Response.Close();
        });
        Assert.Equal("<scores>42</scores>", GTGetServerData.LoadData("http://127.0.0.1:" + port + "/scores"));
        await serve;
        listener.Stop();
    }
}
