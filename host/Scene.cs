/*
 * Builds every object and component the game scripts use, wires their public fields to each other,
 * and exposes commands that feed input and advance time. The constructor creates the camera,
 * screen manager, audio manager and FX controller first, then the screens and game controls, then
 * the effects, and last the debug score slider. Clickable controls are collected in bindings as
 * they are made, and Click runs the first seen one with a given name. Wait, Key and Touch advance
 * the game through Engine.RunFrame, and Show prints the open screen's seen controls, its counted
 * sprites, the colour and the music state.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using UnityEngine;

/// <summary>
/// Does the engine's part: builds the game's scene (every object and component, their fields
/// wired as the scene would, missing art as blank placeholders), binds the controls' click events,
/// and runs frames at 30 per second of game time with the input that the commands give.
/// </summary>
public class Scene
{
    /// <summary>
    /// Each frame advances game time by a thirtieth of a second, and Wait divides by this to count
    /// frames.
    /// </summary>
    public const float FrameTime = 1f / 30f;

    public GT_ScreenManager ScreenManager;
    public BMF_GenericButtonHandlers ButtonHandlers;
    public ICN_EpilepsyScreen Epilepsy;
    public BMF_MainMenuScreen MainMenu;
    public BMF_GameScreen Game;
    public GT_GenericScreen Credits;
    public FingerTracker Tracker;
    public FX_Controller FX;
    public GT_MatrixAudioManager Audio;
    public ICN_DebugScoreSlider Slider;
    public ICN_DeathAnimation DeathAnimation;
    public ICN_FgFX_Fractal Fractal;

    /// <summary>
    /// Click's lookup table holds each clickable control with its handler, in the order they were
    /// bound. Several controls share a name: Audio and Credits are on both the main menu and the
    /// game screen, and Back is on both credits and the game screen. The order and the visibility
    /// check together decide which one a click reaches.
    /// </summary>
    readonly List<KeyValuePair<dfControl, Action<dfControl, dfMouseEventArgs>>> bindings = new List<KeyValuePair<dfControl, Action<dfControl, dfMouseEventArgs>>>();

    /// <summary>
    /// A null parent leaves the new GameObject at the scene's root.
    /// </summary>
    static GameObject Make(string name, Transform parent, params Type[] components)
    {
        var go = new GameObject(name, components);
        if (parent != null) go.transform.parent = parent;
        return go;
    }

    static T Make<T>(string name, Transform parent, params Type[] more) where T : Component
    {
        // T is added ahead of the extra types, and the component returned is the T found on the
        // new object.
        return Make(name, parent, new[] { typeof(T) }.Concat(more).ToArray()).GetComponent<T>();
    }

    /// <summary>
    /// Opacity and visibility are set only after the component exists, so callers can build
    /// controls that start transparent, hidden or both.
    /// </summary>
    static T Control<T>(string name, Transform parent, float opacity = 1f, bool visible = true) where T : dfControl
    {
        T control = Make<T>(name, parent);
        control.Opacity = opacity;
        control.IsVisible = visible;
        return control;
    }

    static dfTweenFloat Tween(GameObject go, float from, float to, float length)
    {
        // Each call adds another tween component to the same GameObject, so one control can carry
        // several tweens, as the tip box does.
        var tween = go.AddComponent<dfTweenFloat>();
        tween.StartValue = from;
        tween.EndValue = to;
        tween.Length = length;
        return tween;
    }

    static Texture2D Blank()
    {
        // Each call makes a new 4 by 4 texture, so the three light bar images are separate
        // objects.
        return new Texture2D(4, 4);
    }

    void Bind(dfControl control, Action<dfControl, dfMouseEventArgs> handler)
    {
        // A control is clickable only if it is bound here. A control made by Control alone can be
        // shown, but Click never reaches it.
        bindings.Add(new KeyValuePair<dfControl, Action<dfControl, dfMouseEventArgs>>(control, handler));
    }

    dfButton Button(string name, Transform parent, Action<dfControl, dfMouseEventArgs> handler)
    {
        var button = Control<dfButton>(name, parent);
        Bind(button, handler);
        return button;
    }

    public Scene()
    {
        // The size is set before any component is created, so code that reads Screen.width or
        // Screen.height sees 400 by 300 from the start.
        Screen.width = 400;
        Screen.height = 300;

        Camera camera = Make<Camera>("Main Camera", null);
        camera.transform.position = new Vector3(1.75f, 0, -10);
        // Camera.main is assigned directly, so code that asks for the main camera gets this one.
        Camera.main = camera;

        // The screen manager and the button handlers share one GameObject, and the handlers'
        // ScreenMan points back at that manager.
        ScreenManager = Make<GT_ScreenManager>("Screen Manager", null, typeof(BMF_GenericButtonHandlers));
        ButtonHandlers = ScreenManager.GetComponent<BMF_GenericButtonHandlers>();
        ButtonHandlers.ScreenMan = ScreenManager;

        // The music: three layered tracks of four sections of two seconds each, all silent.
        Audio = Make<GT_MatrixAudioManager>("Audio Manager", null, typeof(AudioSource));
        // Each clip is 64000 samples at 8000 Hz, which is 8 seconds. 64000 / 16000 gives the 4
        // sections that LayerCount states, and each section lasts 16000 / 8000 = 2 seconds.
        Audio.Levels = Enumerable.Range(0, 3).Select(i => AudioClip.Create("Layer" + i, 64000, 1, 8000, false)).ToArray();
        Audio.LayerCount = 4;
        Audio.LayerDuration = 16000;
        Audio.Timesteps = 3;
        Audio.AudioSettings = Resources.Load<TextAsset>("AudioSettings");
        // The source's own clip is 2000 samples at 8000 Hz, which is a quarter of a second.
        Audio.GetComponent<AudioSource>().clip = AudioClip.Create("TearDown", 2000, 1, 8000, false);
        Audio.prism = Make("Prism", null);
        Audio.Autoplay = true;
        ButtonHandlers.AudioMan = Audio;

        FX = Make<FX_Controller>("FX", null);
        FX.Audio = Audio;
        FX.TutStage = FX_Controller.TutorialStages.COMPLETE;
        FX.DeathParticles = Make<ICN_DeathParticleController>("Death Particles", FX.transform, typeof(ParticleSystem));
        // The particle list holds only the ParticleSystem on the controller's own GameObject.
        FX.DeathParticles.Particles = new[] { FX.DeathParticles.GetComponent<ParticleSystem>() };

        // BuildScreens must run first because it creates Game, whose transform BuildEffects puts
        // the effects under.
        BuildScreens();
        BuildEffects(camera, Game.transform);

        // The slider is made last so that FingerTrack can take the Tracker that BuildGame created.
        // Built earlier, it would get null.
        Slider = Make<ICN_DebugScoreSlider>("ScoreSlider", null, typeof(dfControl));
        Slider.FingerTrack = Tracker;
    }

    /// <summary>
    /// The background and foreground effects, drawn in the game's view. The templates that effects
    /// copy stay active at the scene's root, out of view, as the engine's prefabs are.
    /// </summary>
    void BuildEffects(Camera camera, Transform game)
    {
        // Background and Foreground are plain GameObjects under the game screen, so they and every
        // effect below them are active only while that screen is.
        Transform background = Make("Background", game).transform;
        var stars = Make<ICN_BgFX_FallingStars>("Falling Stars", background);
        stars.ScoreThreshold = 0;
        stars.LinePrimitive = Make<ICN_FallingStar>("Star", stars.transform, typeof(SpriteRenderer));
        stars.LinePrimitive.transform.localPosition = new Vector3(0.4f, 1.032906f, 0.1009345f);

        var rising = Make<ICN_BgFX_GenericRisingObjects>("Rising Objects", background);
        rising.ScoreThreshold = 20000;
        rising.Rotate = true;
        // Templates such as this shape and the diagonal lines get a null parent. They stay at the
        // root, so Show, which walks only the open screen, never lists them.
        rising.ShapePrimitive = Make("Shape", null, typeof(SpriteRenderer));

        var grid = Make<ICN_BgFX_Grid>("Grid", background, typeof(dfTextureSprite));
        grid.GetComponent<dfTextureSprite>().Opacity = 0;
        grid.ScoreThreshold = 0;

        var poly = Make<ICN_BgFX_PolyBackground>("Poly Background", background);
        poly.BackgroundTexture = Control<dfPanel>("Poly Texture", poly.transform, 0);
        poly.ScoreThreshold = 50000;

        var mountains = Make<ICN_BgFX_PolyMountains>("Poly Mountains", background);
        mountains.MountainTexture = Control<dfTextureSprite>("Mountain Texture", mountains.transform, 0);
        mountains.Lightning = Make<ICN_RrFX_Lightning>("Lightning", mountains.transform);
        mountains.Lightning.LightningSprite = Control<dfTextureSprite>("Lightning Sprite", mountains.Lightning.transform, 0);
        mountains.ScoreThreshold = 100000;

        Transform foreground = Make("Foreground", game).transform;
        var diagonals = Make<ICN_FgFX_Diagonals>("Diagonals", foreground);
        diagonals.LtRPrimitive = Make("Line LtR", null, typeof(SpriteRenderer));
        diagonals.RtLPrimitive = Make("Line RtL", null, typeof(SpriteRenderer));
        diagonals.Lines = new List<GameObject>();
        diagonals.ScoreThreshold = 0;

        var lasers = Make<ICN_FgFX_Lasers>("Lasers", foreground);
        lasers.LaserPlane = Make("Laser Plane", lasers.transform);
        lasers.LaserPlane.transform.localScale = new Vector3(0, 0, 0);
        lasers.Lasers = new ICN_LaserController[5];
        for (int i = 0; i < 5; i++)
        {
            lasers.Lasers[i] = Make<ICN_LaserController>("Laser" + i, lasers.LaserPlane.transform, typeof(SpriteRenderer));
            // For i from 0 to 4, BaseAngle runs -60, -30, 0, 30, 60, which spreads the five beams
            // 30 degrees apart across a 120 degree fan.
            lasers.Lasers[i].BaseAngle = -60 + 30 * i;
            // All five beams start inactive, so Show does not count their sprites until something
            // activates them.
            lasers.Lasers[i].gameObject.SetActive(false);
        }
        lasers.ScoreThreshold = 30000;

        var bars = Make<ICN_FgFX_LightBars>("Light Bars", foreground, typeof(ParticleSystem));
        bars.BaseLine = Control<dfTextureSprite>("Base Line", bars.transform, 0);
        bars.particleFX = new[] { bars.GetComponent<ParticleSystem>() };
        bars.Fades = new[] { Control<dfTextureSprite>("Fade A", bars.transform, 0), Control<dfTextureSprite>("Fade B", bars.transform, 0) };
        bars.Images = new[] { Blank(), Blank(), Blank() };
        bars.ScoreThreshold = 75000;

        var prisms = Make<ICN_FgFX_Prisms>("Prisms", foreground, typeof(MeshRenderer));
        // ARY_BackgroundCycler sets its hue through GetComponent<SpriteRenderer>, so the template
        // must carry the SpriteRenderer and the cycler on one GameObject.
        prisms.basePrism = Make<SpriteRenderer>("Prism Sprite", null, typeof(ARY_BackgroundCycler), typeof(dfTextureSprite));
        prisms.basePrism.transform.localScale = new Vector3(0.35f, 0.35f, 0.35f);
        // basePrismMesh is the MeshRenderer on the Prisms object itself, not on the template.
        prisms.basePrismMesh = prisms.GetComponent<MeshRenderer>();
        prisms.UICamera = camera;
        prisms.VaryColour = true;
        prisms.VaryOpacity = true;
        prisms.ScoreThreshold = 150000;

        // The lightning object sits under the mountains in the hierarchy, but FX receives it as
        // the one rear effect, apart from the mountains in the background list.
        FX.RearEffects = new ICN_EffectFile[] { mountains.Lightning };
        FX.BackgroundEffects = new ICN_EffectFile[] { stars, rising, grid, poly, mountains };
        FX.ForegroundEffects = new ICN_EffectFile[] { diagonals, lasers, bars, prisms };
    }

    void BuildScreens()
    {
        // The manager finds a screen by its GameObject name, so these names are what StartScreen
        // and OpenScreen must use. The order in Screens does not decide which screen comes first.
        Epilepsy = Make<ICN_EpilepsyScreen>("Epilepsy", null, typeof(ParticleSystem));
        MainMenu = Make<BMF_MainMenuScreen>("MainMenu", null, typeof(ParticleSystem));
        Game = Make<BMF_GameScreen>("Game", null);
        Credits = Make<GT_GenericScreen>("Credits", null);
        ScreenManager.Screens = new GT_Screen[] { Epilepsy, MainMenu, Game, Credits };
        foreach (GT_Screen screen in ScreenManager.Screens)
        {
            screen.ScreenMan = ScreenManager;
            // Every screen starts inactive, and the manager's Start shows only the screen named by
            // StartScreen.
            screen.gameObject.SetActive(false);
        }

        // The warning screen: a click anywhere on it skips to the main menu.
        Epilepsy.panel = Control<dfPanel>("Warning", Epilepsy.transform);
        Bind(Epilepsy.panel, Epilepsy.OnMouseDown);
        Epilepsy.text = Control<dfLabel>("Warning Text", Epilepsy.panel.transform);
        Epilepsy.text.Text = "WARNING: THIS GAME CONTAINS FLASHING LIGHTS";
        Epilepsy.particles = Epilepsy.GetComponent<ParticleSystem>();

        Transform menu = Control<dfPanel>("Main Menu Panel", MainMenu.transform).transform;
        // The epilepsy screen gets the main menu's panel, so it holds a control from another
        // screen's hierarchy.
        Epilepsy.mainMenu = menu.GetComponent<dfPanel>();
        MainMenu.particles = MainMenu.GetComponent<ParticleSystem>();
        MainMenu.Highscore = Control<dfLabel>("High Score", menu);
        // Buttons whose return value is dropped are reached only through bindings. The Audio
        // button is kept because MainMenu needs it as a field.
        Button("Play", menu, MainMenu.OnPlayButton);
        Button("Facebook", menu, MainMenu.OnFacebookClick);
        Button("Twitter", menu, MainMenu.OnTwitterClick);
        MainMenu.AudioButton = Button("Audio", menu, MainMenu.OnAudioMuteButton);
        Button("Credits", menu, MainMenu.OnCreditsButton);

        Credits.panel = Control<dfPanel>("Credits Panel", Credits.transform);
        Control<dfLabel>("Credits Text", Credits.panel.transform).Text = "A GAME BY EXAMPLE STUDIO";
        // CloseCurrent pops the manager's stack of earlier screens, so Back returns to whichever
        // screen opened credits.
        Button("Back", Credits.panel.transform, (control, args) => ScreenManager.CloseCurrent());

        BuildGame();
    }

    void BuildGame()
    {
        Transform game = Game.transform;
        // FingerTracker and BMF_Reset share a GameObject at the root, outside the game screen, so
        // hiding that screen does not deactivate them.
        Tracker = Make<FingerTracker>("Finger Tracker", null, typeof(BMF_Reset));
        Game.Tracker = Tracker;
        // These three buttons share their names with buttons on the menu or credits screen, and
        // Click tells them apart only by which one is seen.
        Game.AudioButton = Button("Audio", game, Game.OnAudioMuteButton);
        Button("Credits", game, Game.OnCreditsButton);
        Button("Back", game, Game.OnBackClick);

        Tracker.m_FX = FX;
        Tracker.ScoreLabel = Control<dfLabel>("Score", game);
        Tracker.MaxScoreLabel = Control<dfLabel>("Max Score", game);
        Tracker.BPMCounter = Control<dfLabel>("BPM", game);
        for (int i = 0; i < 4; i++)
            Tracker.FingerGuides[i] = Make<ICN_FingerGuide>("Finger" + (i + 1), game, typeof(dfTextureSprite));

        // The tap warning label fades in, holds and fades out; the tip box fades in and out alone
        // or as one sequence.
        dfLabel warning = Control<dfLabel>("Tap Warning", game, 0);
        // In sequence the group runs a 0.3 s fade in, a 1 s hold at full and a 0.5 s fade out, 1.8
        // s in all.
        FX.m_TapFasterWarning = warning.gameObject.AddComponent<dfTweenGroup>();
        FX.m_TapFasterWarning.Tweens = new[] { Tween(warning.gameObject, 0, 1, 0.3f), Tween(warning.gameObject, 1, 1, 1f), Tween(warning.gameObject, 1, 0, 0.5f) };
        FX.tipBox = Control<dfLabel>("Tip Box", game, 0);
        GameObject tip = FX.tipBox.gameObject;
        FX.tipBoxFadeIn = Tween(tip, 0, 1, 1f);
        FX.tipBoxFadeOut = Tween(tip, 1, 0, 1f);
        FX.tipBoxFadeInOut = tip.AddComponent<dfTweenGroup>();
        // The group reuses the same fade in and fade out tweens stored on FX. The whole sequence
        // runs 1 s in, 3 s hold and 1 s out, 5 s in all, and stopping the group stops whichever of
        // those shared tweens is running.
        FX.tipBoxFadeInOut.Tweens = new[] { FX.tipBoxFadeIn, Tween(tip, 1, 1, 3f), FX.tipBoxFadeOut };

        BMF_Reset reset = Tracker.GetComponent<BMF_Reset>();
        Tracker.m_ResetGame = reset;
        reset.m_FX = FX;
        reset.m_FingerTracker = Tracker;
        dfLabel failure = Control<dfLabel>("Failure Text", game, 0);
        reset.m_TextAnimateIn = failure.gameObject.AddComponent<dfTweenVector3>();
        // Only this EndValue and the animate-out StartValue are set, and the other ends keep their
        // default of 0. So one tween goes from 0 to 1 and the other from 1 to 0, each over the
        // default Length.
        reset.m_TextAnimateIn.EndValue = 1;
        reset.m_TextAnimateOut = failure.gameObject.AddComponent<dfTweenVector3>();
        reset.m_TextAnimateOut.StartValue = 1;

        DeathAnimation = Make<ICN_DeathAnimation>("Death Animation", game);
        DeathAnimation.Tracker = Tracker;
        DeathAnimation.FX = FX;
        // The flash starts hidden as well as transparent. ICN_DeathAnimation.Play shows it before
        // playing the tween, and Clear hides it again.
        dfTextureSprite flash = Control<dfTextureSprite>("Death Flash", DeathAnimation.transform, 0, false);
        DeathAnimation.Flash = Tween(flash.gameObject, 1, 0, 1f);
        Tracker.DeathAnim = DeathAnimation;

        // The share panel starts hidden, and Visible checks every control above a button. So its
        // three buttons cannot be clicked until something shows the panel.
        dfPanel share = Control<dfPanel>("Share Panel", game, 0, false);
        Tracker.HighScoreSharePanel = share;
        Button("ShareFacebook", share.transform, Tracker.OnShareToFacebook);
        Button("ShareTwitter", share.transform, Tracker.OnShareToTwitter);
        Button("Continue", share.transform, Tracker.OnContinueFromHighScore);

        Fractal = Make<ICN_FgFX_Fractal>("Fractal", game);
        Fractal.texturePlane = Control<dfTextureSprite>("Fractal Sprite", Fractal.transform);
    }

    /// <summary>A control is seen while its GameObject is active and it and every control above it are visible.</summary>
    public static bool Visible(dfControl control)
    {
        if (!control.gameObject.activeInHierarchy) return false;
        // Opacity is not checked, so a visible control at opacity 0 still counts as seen.
        for (Transform t = control.transform; t != null; t = t.parent)
        {
            var above = t.GetComponent<dfControl>();
            if (above != null && !above.IsVisible) return false;
        }
        return true;
    }

    public void Wait(float seconds)
    {
        // Seconds are rounded to whole frames. For example, 0.5 s gives 15 frames, while 0.01 s
        // gives 0.3, which rounds to 0, so no frame runs. A negative value also runs none.
        for (int frames = Mathf.RoundToInt(seconds / FrameTime); frames > 0; frames--) Engine.RunFrame(FrameTime);
    }

    public void Key(KeyCode key)
    {
        // Each key or touch is handed to Input and then followed by exactly one frame.
        Input.PressKey(key);
        Engine.RunFrame(FrameTime);
    }

    public void Touch(float x, float y)
    {
        Input.BeginTouch(new Vector2(x, y));
        Engine.RunFrame(FrameTime);
    }

    /// <summary>Clicks the seen control of that name; false when there is none.</summary>
    public bool Click(string name)
    {
        // Bindings are searched in the order they were bound, and the first control that matches
        // the name and passes Visible wins. Its handler gets a new dfMouseEventArgs.
        foreach (var binding in bindings)
        {
            if (binding.Key.name != name || !Visible(binding.Key)) continue;
            binding.Value(binding.Key, new dfMouseEventArgs());
            return true;
        }
        return false;
    }

    public void MoveSlider(float value)
    {
        // The change is delivered by calling the slider's handler directly, with the dfControl on
        // the slider's own GameObject as sender.
        Slider.OnValueChanged(Slider.GetComponent<dfControl>(), value);
    }

    /// <summary>
    /// The open screen, every seen control under it, how many of each sprite are in view there,
    /// the colour and the music.
    /// </summary>
    public string Show()
    {
        var text = new StringBuilder("Screen: " + ScreenManager.Current.name + "\n");
        var sprites = new List<string>();
        Describe(ScreenManager.Current.transform, text, sprites);
        // Sprites are grouped by GameObject name in the order first met. For example, three active
        // sprites named Star print one line, Star x 3.
        foreach (var sprite in sprites.GroupBy(name => name)) text.Append("  " + sprite.Key + " x " + sprite.Count() + "\n");
        text.Append("Colour: hue " + FX.Hue.ToString("0.000") + ", saturation " + FX.Saturation.ToString("0.000") + "\n");
        text.Append("Music: " + (Audio.Playing ? "playing" : "stopped") + ", stage " + Audio.Timestep + ", section " + Audio.trackInStep);
        int track = 1;
        // Each child of the audio manager is read as one track and must carry both an AudioSource
        // and an AudioLowPassFilter. Tracks are numbered from 1 in child order.
        foreach (Transform source in Audio.transform)
        {
            var filter = source.GetComponent<AudioLowPassFilter>();
            text.Append("; track " + track++ + (source.GetComponent<AudioSource>().isPlaying ? " on" : " off"));
            // A disabled filter prints "no filter". An enabled one prints its cutoff rounded to
            // whole hertz.
            text.Append(filter.enabled ? ", cutoff " + filter.cutoffFrequency.ToString("0") + " Hz" : ", no filter");
        }
        return text.Append("\n").ToString();
    }

    static void Describe(Transform parent, StringBuilder text, List<string> sprites)
    {
        foreach (Transform child in parent)
        {
            var control = child.GetComponent<dfControl>();
            if (control != null && Visible(control))
            {
                text.Append("  " + control.name);
                // Labels add their text in quotes and buttons their background sprite in brackets.
                // Other controls print only their name and opacity.
                if (control is dfLabel label) text.Append(" \"" + label.Text + "\"");
                if (control is dfButton button) text.Append(" [" + button.BackgroundSprite + "]");
                text.Append(" opacity " + control.Opacity.ToString("0.00") + "\n");
            }
            else if (control == null && child.gameObject.activeInHierarchy && child.GetComponent<SpriteRenderer>() != null)
                sprites.Add(child.name);
            // Recursion goes into every active child, even below a hidden control. So sprites
            // under a hidden panel are still counted, while the panel's controls are not printed.
            if (child.gameObject.activeInHierarchy) Describe(child, text, sprites);
        }
    }
}
