/*
 * Builds HomeScene and MusicMenu in code and registers each under its name. The home builder wires
 * a HomeController to its two music sprites, a music button, three game buttons, a show/hide pair
 * for a button group moved by an animator and a full-screen loading image; the music menu wires a
 * MusicGameMainMenu to an exit tip and three instrument buttons. Each builder ends by adding the
 * sound player.
 */
using ChildPaintGame;
using UnityEngine;
using UnityEngine.UI;

namespace Example
{
    /// <summary>HomeScene (HomeController) and MusicMenu (MusicGameMainMenu).</summary>
    public static class HomeScenes
    {
        public static void Register()
        {
            Host.RegisterScene("HomeScene", BuildHome);
            Host.RegisterScene("MusicMenu", BuildMusicMenu);
        }

        static void BuildHome()
        {
            Transform canvas = Kit.Screen(out _).transform;
            var home = Kit.Go("HomeController").AddComponent<HomeController>();
            home.musicOn = Kit.Blank("musicOn");
            home.musicOff = Kit.Blank("musicOff");
            // The music button's click is added by HomeController.Start itself.
            home.musicBtn = Kit.Button("music", canvas, -420, 820);
            // Three 300-wide buttons stacked 300 apart down the centre line.
            Kit.Button("paint", canvas, 0, 300, home, "SelectPaint", null, 300);
            Kit.Button("freeDraw", canvas, 0, 0, home, "SelectFreeDraw", null, 300);
            Kit.Button("jigsaw", canvas, 0, -300, home, "SelectJigsaw", null, 300);
            Kit.Button("more", canvas, 420, 820, home, "ShowBtns");
            // The "more" button calls ShowBtns and the group's own "hide" button calls HideBtns.
            RectTransform btns = Kit.Rect("btns", canvas, 420, 600, 120, 300);
            home.anim = Kit.Animator(btns.gameObject);
            Kit.Button("hide", btns, 0, 0, home, "HideBtns");
            // Sized to the screen in pixels; its raycast target is left on, unlike the other
            // overlays.
            home.loading = Kit.Image("loading", canvas, 0, 0, Screen.width, Screen.height, Kit.Blank("loading")).gameObject;
            Kit.SoundManager();
        }

        static void BuildMusicMenu()
        {
            Transform canvas = Kit.Screen(out _).transform;
            var menu = Kit.Go("MusicGameMainMenu").AddComponent<MusicGameMainMenu>();
            menu.exitTip = Kit.Text("exitTip", canvas, "Press again to exit", 0, -700);
            menu.btnPiano = Kit.Button("btnPiano", canvas, 0, 300, menu, "GoPiano", null, 300).gameObject;
            menu.btnDrum = Kit.Button("btnDrum", canvas, 0, 0, menu, "GoDrum", null, 300).gameObject;
            menu.btnXyiphone = Kit.Button("btnXyiphone", canvas, 0, -300, menu, "GoXylophone", null, 300).gameObject;
            Kit.SoundManager();
        }
    }
}
