/*
 * These tests cover the home screen and the music menu, checking the analytics and ads calls that
 * were recorded, the harness output and the active scene. The home tests check the sound sprite, a
 * single analytics start-up, and the mode buttons, whose events carry the sound state, cover the
 * screen with loading where expected, and change scene on the next frame. The update check serves
 * a JSON file from a temp folder as the remote host and compares the stored DayAction with it. The
 * music menu tests cover instrument buttons and the two-Escape quit.
 */
using System.Collections.Generic;
using System.IO;
using ChildPaintGame;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using Path = System.IO.Path;

namespace Tests
{
    /// <summary>The home screen (HomeController) and the music menu (MusicGameMainMenu).</summary>
    public class HomeTests
    {
        static Button Btn(string path) => GameObject.Find(path).GetComponent<Button>();

        [Fact]
        public void HomeStart_ShowsSoundState_StartsAnalyticsOnce_AsksBanner()
        {
            Play.Start("HomeScene");
            Assert.Equal("musicOn", Btn("Canvas/music").image.sprite.name);
            Assert.True(GameObject.Find("Canvas/loading") == null);
            // No channel in the identifier and none from the Android bridge's stand-in.
            Assert.Equal(new[] { "StartWithAppKeyAndChannelId(YOUR_UMENG_APP_KEY, )", "EnableActivityDurationTrack(False)" }, Umeng.Analytics.Calls);
            Assert.Equal(new[] { "InitBanner" }, AdsManager.Calls);

            // With sound off, a reload shows musicOff, and the analytics count stays at 2, so
            // start-up is not repeated within a run.
            SoundManager.isSoundOn = false;
            Host.LoadScene("HomeScene");
            Host.Frame();
            Assert.Equal("musicOff", Btn("Canvas/music").image.sprite.name);
            Assert.Equal(2, Umeng.Analytics.Calls.Count);
        }

        [Fact]
        public void MusicButton_FlipsSound_Sprite_Mute_AndButtonSounds()
        {
            Play.Start("HomeScene");
            Play.Run("click Canvas/music");
            Assert.False(SoundManager.isSoundOn);
            Assert.Equal("musicOff", Btn("Canvas/music").image.sprite.name);
            Assert.True(SoundManager.instance.musicSource.mute);
            Play.Run("click Canvas/jigsaw");
            // With sound off, button presses play no sound, and the analytics event carries the
            // sound-off label.
            Assert.DoesNotContain("PlayOneShot", Play.Output.ToString());
            Assert.Contains("Event(jigsawBtn, 声音关)", Umeng.Analytics.Calls);

            // A fresh start with two toggles brings sound back on and unmutes the music.
            Play.Start("HomeScene");
            Play.Run("click Canvas/music", "click Canvas/music");
            Assert.True(SoundManager.isSoundOn);
            Assert.Equal("musicOn", Btn("Canvas/music").image.sprite.name);
            Assert.False(SoundManager.instance.musicSource.mute);
        }

        [Theory]
        [InlineData("paint", "MainMenu", "drawBtn", "Paint", false)]
        [InlineData("freeDraw", "FreeDraw", "freeDrawBtn", "FreeDraw", true)]
        [InlineData("jigsaw", "LevelSelect", "jigsawBtn", "Jigsaw", true)]
        public void SelectButtons_OpenTheirScene_WithEventAndCover(string button, string scene, string eventId, string page, bool cover)
        {
            Play.Start("HomeScene");
            GameObject loading = Object.FindObjectOfType<HomeController>().loading;
            // onClick is invoked directly, without going through the event system.
            Btn("Canvas/" + button).onClick.Invoke();
            // Paint shows no loading cover; FreeDraw and the jigsaw do.
            Assert.Equal(cover, loading.activeSelf);
            // GetRange(2, 2) skips the two start-up analytics calls.
            Assert.Equal(new[] { "Event(" + eventId + ", 声音开)", "PageBegin(" + page + ")" }, Umeng.Analytics.Calls.GetRange(2, 2));
            Assert.Contains("sound: PlayOneShot button", Play.Output.ToString());
            // The scene changes one frame after the click.
            Host.Frame();
            Assert.Equal(scene, Host.ActiveScene);
        }

        [Fact]
        public void ShowAndHideBtns_PlayTheirAnimatorStates()
        {
            Play.Start("HomeScene");
            Animator anim = GameObject.Find("Canvas/btns").GetComponent<Animator>();
            Play.Run("click Canvas/more");
            Assert.Equal("showBtns", anim.HostStateName);
            Play.Run("click Canvas/btns/hide");
            Assert.Equal("hideBtns", anim.HostStateName);
        }

        // stored: DayAction saved before the answer arrives (null: none); remote: the served one (null: host unreachable).
        [Theory]
        [InlineData(null, "2024-01-01", "2024-01-01", false)]
        [InlineData("2024-01-01", "2024-02-01", "2024-02-01", true)]
        [InlineData("2024-01-01", "2024-01-01", "2024-01-01", false)]
        [InlineData("2024-02-01", "2024-01-01", "2024-02-01", false)]
        [InlineData("2024-01-01", null, "2024-01-01", false)]
        public void UpdateCheck_StoresFirstDate_NewerClearsCacheList(string stored, string remote, string day, bool cleared)
        {
            string root = null;
            // Without a remote value no host folder is made, so the update check cannot reach its
            // host.
            if (remote != null)
            {
                root = Path.Combine(Path.GetTempPath(), "childpaint-remote-" + System.Guid.NewGuid().ToString("N"));
                Directory.CreateDirectory(Path.Combine(root, "updates.example"));
                File.WriteAllText(Path.Combine(root, "updates.example", "CheckUpdateLocalData.json"), "{\"DayAction\":\"" + remote + "\"}");
            }
            Play.Start("HomeScene", root);
            // The answer comes a frame after Start asked for it.
            if (stored != null) PlayerPrefs.SetString("DayAction", stored);
            // One cached entry is seeded to show whether the check clears the list.
            Config.sharedConfig.cacheToLocal = new List<string> { "zwfolder_zw01" };
            Play.Run("wait 0.1");
            // Traced cases: with nothing stored, the remote value is saved; an older stored value
            // is replaced by a newer remote one, which also empties the cache list; equal or newer
            // stored values stay and the list is kept; an unreachable host keeps the stored value
            // and logs an error.
            Assert.Equal(day, PlayerPrefs.GetString("DayAction"));
            Assert.Equal(cleared ? 0 : 1, Config.sharedConfig.cacheToLocal.Count);
            if (remote == null) Assert.Contains("CheckUpdateLocalDataError", Play.Output.ToString());
        }

        [Theory]
        [InlineData("btnPiano", "piano")]
        [InlineData("btnDrum", "Drum")]
        [InlineData("btnXyiphone", "Xylophone")]
        public void MusicMenu_ButtonsOpenInstruments(string button, string scene)
        {
            Play.Start("MusicMenu");
            Play.Run("click Canvas/" + button);
            Assert.Equal(scene, Host.ActiveScene);
        }

        [Fact]
        public void MusicMenu_EscapeShowsTipForASecond_SecondEscapeWithinItQuits()
        {
            Play.Start("MusicMenu");
            Text tip = GameObject.Find("Canvas/exitTip").GetComponent<Text>();
            Assert.False(tip.enabled);
            // The first Escape shows the tip, which hides again after a second.
            Play.Run("key Escape");
            Assert.True(tip.enabled);
            Play.Run("wait 1");
            Assert.False(tip.enabled);
            // The tip is back after this Escape and the app does not quit yet; a second Escape
            // within that second requests a quit.
            Play.Run("key Escape", "wait 0.5");
            Assert.True(tip.enabled);
            Assert.False(Host.QuitRequested);
            Play.Run("key Escape");
            Assert.True(Host.QuitRequested);
        }
    }
}
