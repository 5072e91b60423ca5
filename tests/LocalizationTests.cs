/*
 * Checks translation, graphics quality and object death on hand-built Unity objects. LoadedTable
 * resets the Host, starts the persistent scene and waits until the translation table answers.
 * Other tests build a LocalizationManager or quality subscribers directly with Scenes.Make.
 * Components whose fields must be set before they wake are added to inactive objects through
 * Inactive and switched on afterwards. Small XML tables built by Table and Item test the loader's
 * language order, entity decoding and duplicate keys.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using Thinksquirrel.CShake;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class LocalizationTests
{
    /// <summary>
    /// Creates the object inactive so that, in Unity, the added components do not run Awake or
    /// OnEnable until the test has set their fields and activates it.
    /// </summary>
    static GameObject Inactive(string name, params Type[] components)
    {
        var go = new GameObject(name);
        go.SetActive(false);
        foreach (var type in components) go.AddComponent(type);
        return go;
    }

    /// <summary>
    /// Shared start for tests that need the shipped table: a reset Host plus the persistent scene,
    /// waiting up to one second until a known key translates.
    /// </summary>
    static LocalizationManager LoadedTable()
    {
        Host.Reset();
        Scenes.Persistent();
        // Until the manager or its table exists the lookup throws NullReferenceException, which
        // counts as not loaded yet.
        Assert.True(Host.RunUntil(() => { try { return LocalizationManager.Instance.GetCurrentTranslation("Login") != null; } catch (NullReferenceException) { return false; } }, 1f));
        return LocalizationManager.Instance;
    }

    /// <summary>
    /// Checks that the shipped table loads at start, serves English by default, switches to
    /// Spanish, and fills in formatted copy.
    /// </summary>
    [Fact]
    public void TableLoadsAtStartAndAnswersInCurrentLanguage()
    {
        Host.Reset();
        Scenes.Persistent();
        // A label enabled before the table has loaded is translated once it has.
        var label = Inactive("Label", typeof(TextMeshProUGUI), typeof(LocalizationTextDisableController));
        label.GetComponent<LocalizationTextDisableController>().key = "MachineSpeed";
        label.SetActive(true);
        Assert.True(Host.RunUntil(() => label.GetComponent<TextMeshProUGUI>().text == "Machine speed:", 1f));
        var manager = LocalizationManager.Instance;
        Assert.Equal("Machine speed:", manager.GetCurrentTranslation("MachineSpeed"));
        // Setting the language property is enough to change what later lookups return.
        manager.CurrentSelectLangauageType = LanguageType.SPANISH;
        Assert.Equal("Velocidad de la máquina:", manager.GetCurrentTranslation("MachineSpeed"));
        Assert.Equal("Aprueba la prueba final de suma en el nivel 2 para terminar el nivel 2 ", Copy.PostTestWelcome("suma", "2"));
        Assert.Empty(Host.Exceptions);
    }

    /// <summary>
    /// Checks that the language buttons retranslate each kind of subscribed label, including both
    /// dropdown controllers, and swap which button is shown.
    /// </summary>
    [Fact]
    public void LanguageButtonsSwitchSubscribedLabels()
    {
        Host.Reset();
        // Only the manager is built, not the persistent scene. The translations are still expected
        // to be present once the Spanish button is pressed.
        Scenes.Make("LocalizationManager", null, typeof(LocalizationManager));
        var text = Scenes.Make("Title", null, typeof(Text)).AddComponent<LocalizationTextController>();
        text.key = "Login";
        var tmp = Scenes.Make("Status", null, typeof(TextMeshProUGUI)).AddComponent<LocalizationTextMeshProController>();
        tmp.key = "Saving";
        // The same three options are given to each dropdown controller type. The last option is
        // expected to stay Other in both languages.
        var dropdowns = new[] { typeof(LocalizationDropDownController), typeof(BugReportLocalizationDropDownController) }.Select(type =>
        {
            var go = Scenes.Make("Levels", null, typeof(Dropdown));
            go.GetComponent<Dropdown>().options = new List<Dropdown.OptionData> { new Dropdown.OptionData("Please Select A Level"), new Dropdown.OptionData("Space Racer"), new Dropdown.OptionData("Other") };
            go.AddComponent(type);
            return go.GetComponent<Dropdown>();
        }).ToArray();
        Scenes.LanguagePanel(null);
        var english = ReferenceManager.Instance.Find("EnglishButton");
        var spanish = ReferenceManager.Instance.Find("SpanishButton");
        // The button for the current language is hidden, so with English active only the Spanish
        // button shows.
        Assert.False(english.activeSelf);

        // A tenth of a second after pressing Spanish, every subscriber shows Spanish and the
        // buttons have swapped.
        spanish.GetComponent<Button>().onClick.Invoke();
        Host.Run(0.1f);
        Assert.Equal("Iniciar sesión", text.GetComponent<Text>().text);
        Assert.Equal("Guardando", tmp.GetComponent<TextMeshProUGUI>().text);
        foreach (var dropdown in dropdowns)
            Assert.Equal(new[] { "Por favor selecciona un nivel", "Corredor Espacial", "Other" }, dropdown.options.Select(o => o.text));
        Assert.True(english.activeSelf);
        Assert.False(spanish.activeSelf);

        english.GetComponent<Button>().onClick.Invoke();
        // One frame is enough for the switch back to English.
        Host.Step(1f / 60f);
        Assert.Equal("Login", text.GetComponent<Text>().text);
        Assert.Equal("Saving", tmp.GetComponent<TextMeshProUGUI>().text);
        foreach (var dropdown in dropdowns)
            Assert.Equal(new[] { "Please Select A Level", "Space Racer", "Other" }, dropdown.options.Select(o => o.text));
        Assert.Equal(LanguageType.ENGLISH, LocalizationManager.Instance.CurrentSelectLangauageType);
        Assert.Empty(Host.Exceptions);
    }

    /// <summary>
    /// Checks that the learning card spells each part of a problem in words, in English and then in
    /// Spanish.
    /// </summary>
    [Fact]
    public void LearningCardLineSpellsTheProblemInBothLanguages()
    {
        var manager = LoadedTable();
        // These are the objects the display controller is expected to find by name: the game
        // question labels plus a formatted and a plain-text label for each part of the learning
        // line.
        var names = new[] { "GameQuestionFirstOperandLabel", "GameQuestionSecondOperandLabel", "GameQuestionProcedureLabel", "GameQuestionAnswerLabel", "GameQuestionCorrectLabel", "LearningPageLabel", "LearningInstructionLabel" }
            .Concat(new[] { "FirstOperand", "SecondOperand", "Procedure", "Equals", "Answer" }.SelectMany(p => new[] { "Learning" + p + "Label", "Learning" + p + "PlainTextLabel" }));
        foreach (var name in names) Scenes.Make(name, null, typeof(TextMeshProUGUI));
        foreach (var name in new[] { "GameQuestionCorrectMeshLine", "GameQuestionFirstOperandGlowMeshLine", "GameQuestionSecondOperandGlowMeshLine", "GameQuestionAnswerGlowMeshLine" })
            Scenes.Make(name, null, typeof(UIMeshLine));
        foreach (var name in new[] { "GameQuestionPanel", "LearningQuestionPanel", "LearningInfoPanel" }) Scenes.Make(name, null);
        Scenes.Make("LearningNextRoundButton", null, typeof(Button));
        Scenes.Make("EventController", null).tag = "EventController";
        // The controller is added last, after every object it looks up exists.
        var display = Scenes.Make("QuestionDisplay", null, typeof(QuestionDisplayController)).GetComponent<QuestionDisplayController>();
        // Joins the five plain-text labels in reading order with a bar, so one string holds the
        // whole spoken line.
        Func<string> line = () => string.Join("|", new[] { "FirstOperand", "Procedure", "SecondOperand", "Equals", "Answer" }
            .Select(p => ReferenceManager.Instance.Find("Learning" + p + "PlainTextLabel").GetComponent<TextMeshProUGUI>().text));

        display.ShowLearningDisplay();
        display.QuestionStarted(new Problem(35, 7, "+", 42, 3));
        // 35 + 7 = 42 is spelled part by part. The expected two-digit numbers carry a double space
        // between the words.
        Assert.Equal("Thirty  Five|Plus|Seven|Equals|Forty  Two", line());
        manager.ChangeLanguage(LanguageType.SPANISH);
        // After the switch, 108 ÷ 9 = 12 is spelled in Spanish, including the division sign and
        // equals.
        display.QuestionStarted(new Problem(108, 9, "÷", 12, 3));
        Assert.Equal("Ciento Ocho|Dividido Entre|Nueve|Es Igual A|Doce", line());
        Assert.Empty(Host.Exceptions);
    }

    /// <summary>
    /// Presses the low, medium and high quality buttons and checks how each kind of quality
    /// subscriber adjusts its object.
    /// </summary>
    [Fact]
    public void QualityButtonsSetTheLevelEachSubscriberApplies()
    {
        LoadedTable();
        // The dust subscriber is added inactive and its child particles start playing before it is
        // switched on, so the first quality change has something to stop.
        var dust = Inactive("Dust", typeof(DustParticleQualitySubscriber));
        var dustParticles = Scenes.Make("Motes", dust.transform, typeof(ParticleSystem)).GetComponent<ParticleSystem>();
        dustParticles.Play();
        // Activating it after the particles are playing is the order this setup relies on.
        dust.SetActive(true);
        var stars = Scenes.Make("Stars", null, typeof(ParticleSystem), typeof(ParticleEmissionQualitySubscriber), typeof(ParticleMaxQualitySubscriber)).GetComponent<ParticleSystem>();
        var image = Scenes.Make("Planet", null, typeof(Image), typeof(ImageHiderQualitySubscriber)).GetComponent<Image>();
        var background = Scenes.Make("Background", null, typeof(RawImage), typeof(RuntimeGradientExample), typeof(BackgroundSpaceQualitySubscriber));
        var disabler = Scenes.Make("Engine", null, typeof(BehaviorDisablerQualitySubscriber)).GetComponent<BehaviorDisablerQualitySubscriber>();
        disabler.behavior = background.GetComponent<RuntimeGradientExample>();
        var camera = Scenes.Make("Main Camera", null, typeof(CameraShake), typeof(CameraShakeQualityWrapper));
        // The ship starts inactive so its death fields, including both explosions, are set before
        // the script wakes.
        var ship = Inactive("Ship", typeof(DeathScript));
        var death = ship.GetComponent<DeathScript>();
        death.objectsToDelete = new GameObject[0];
        death.systemsToStop = new ParticleSystem[0];
        death.explosion = Scenes.Make("Explosion", ship.transform, typeof(ParticleSystem)).GetComponent<ParticleSystem>();
        death.lowQualityExplosion = Scenes.Make("SmallExplosion", ship.transform, typeof(ParticleSystem)).GetComponent<ParticleSystem>();
        ship.SetActive(true);
        // One frame lets the new objects subscribe before any button is pressed.
        Host.Step(1f / 60f);
        Action<string> press = name => ReferenceManager.Instance.Find(name).GetComponent<Button>().onClick.Invoke();

        // Low stops the dust, cuts star emission and the particle cap, hides the image, disables
        // the gradient behaviour, tints the background and suppresses big camera shakes.
        press("LowQualityButton");
        Assert.Equal(Quality.Low, QualityController.Instance.GetQuality());
        Assert.False(dustParticles.isPlaying);
        // At each level the particle cap is ten times the emission rate: 20/200, 50/500 and
        // 100/1000.
        Assert.Equal(20f, stars.emission.rateOverTime.constant);
        Assert.Equal(200, stars.main.maxParticles);
        Assert.False(image.enabled);
        Assert.False(background.GetComponent<RuntimeGradientExample>().enabled);
        Assert.Equal(SyneZa.BMColor.SpaceBackgroundBlue(), background.GetComponent<RawImage>().color);
        camera.GetComponent<CameraShakeQualityWrapper>().BigShake();
        Assert.False(camera.GetComponent<CameraShake>().IsShaking());
        // At low quality death plays the low-quality explosion and leaves the full one idle.
        death.Die();
        Host.Step(1f / 60f);
        Assert.True(death.lowQualityExplosion.isPlaying);
        Assert.False(death.explosion.isPlaying);

        // Medium restores the image and the gradient behaviour. The disabler here has no flag set
        // for medium.
        press("MedQualityButton");
        Assert.Equal(50f, stars.emission.rateOverTime.constant);
        Assert.Equal(500, stars.main.maxParticles);
        Assert.True(image.enabled);
        Assert.True(disabler.behavior.enabled);

        // High resumes the dust particles and allows big shakes again.
        press("HighQualityButton");
        Assert.True(dustParticles.isPlaying);
        Assert.Equal(100f, stars.emission.rateOverTime.constant);
        Assert.Equal(1000, stars.main.maxParticles);
        camera.GetComponent<CameraShakeQualityWrapper>().BigShake();
        Assert.True(camera.GetComponent<CameraShake>().IsShaking());
        Assert.Empty(Host.Exceptions);
    }

    /// <summary>
    /// Each case runs at a fixed frame time and expects the matching speed word and integer frame
    /// rate. 1/54 s per frame reads Medium, between the 60 and 30 cases.
    /// </summary>
    [Theory]
    [InlineData(1f / 60f, "Machine speed: <color=#0f0>Fast", "FPS:60")]
    [InlineData(1f / 54f, "Machine speed: <color=#0f0>Medium", "FPS:54")]
    [InlineData(1f / 30f, "Machine speed: <color=#0f0>Slow", "FPS:30")]
    public void FpsLabelSamplesTheFrameRate(float dt, string speed, string fps)
    {
        LoadedTable();
        // After 30 frames the frame-rate label is still empty, so no sample has been shown yet.
        Host.Run(30 * dt, dt);
        Assert.Equal("", ReferenceManager.Instance.Find("QualityFPSLabel").GetComponent<TextMeshProUGUI>().text);
        // After 60 more frames, 90 in all, both labels show the sampled rate.
        Host.Run(60 * dt, dt);
        Assert.Equal(speed, ReferenceManager.Instance.Find("QualitySpeedLabel").GetComponent<TextMeshProUGUI>().text);
        Assert.Equal(fps, ReferenceManager.Instance.Find("QualityFPSLabel").GetComponent<TextMeshProUGUI>().text);
    }

    /// <summary>
    /// Builds an inactive asteroid whose death script deletes a sprite at 0.2 s, explodes at 0.5 s
    /// and dies 1 s after that. shouldDestroy decides between destroying and deactivating.
    /// </summary>
    static DeathScript Asteroid(bool shouldDestroy)
    {
        // Every component the death sequence touches is added before activation, so the script
        // wakes with them in place.
        var go = Inactive("Asteroid", typeof(SpriteRenderer), typeof(Rigidbody2D), typeof(BoxCollider2D), typeof(AudioSource), typeof(DeathScript));
        var death = go.GetComponent<DeathScript>();
        death.explosion = Scenes.Make("Explosion", go.transform, typeof(ParticleSystem)).GetComponent<ParticleSystem>();
        death.objectsToDelete = new[] { Scenes.Make("Flame", go.transform) };
        death.systemsToStop = new[] { Scenes.Make("Trail", go.transform, typeof(ParticleSystem)).GetComponent<ParticleSystem>() };
        death.playOnDeath = new[] { new AudioClip() };
        // These timings drive the checks that follow: sprite gone by 0.3 s, explosion by 0.6 s,
        // object gone by 1.6 s (0.5 + 1 = 1.5).
        death.triggerToDeleteSprite = 0.2f;
        death.triggerToExplodeTime = 0.5f;
        death.explodeToDieTime = 1f;
        death.shouldDestroy = shouldDestroy;
        go.GetComponent<AudioSource>().volume = 0.7f;
        go.GetComponent<Rigidbody2D>().velocity = new Vector2(3, 0);
        go.SetActive(true);
        return death;
    }

    /// <summary>
    /// Checks the timed contact death: sprite cleared and extras removed first, then the explosion
    /// with physics stopped, then destruction.
    /// </summary>
    [Fact]
    public void DieOnContactExplodesThenDestroys()
    {
        Host.Reset();
        var death = Asteroid(true);
        // Contact kills only on a Planet-tagged collider, and instantDestroy false keeps the timed
        // sequence instead of an immediate removal.
        death.gameObject.AddComponent<DestroyOnTargetContact>().tag = "Planet";
        death.GetComponent<DestroyOnTargetContact>().instantDestroy = false;
        Scenes.Make("Earth", null, typeof(BoxCollider2D)).tag = "Planet";
        var body = death.GetComponent<Rigidbody2D>();
        var flame = death.objectsToDelete[0];

        // At 0.3 s, past the 0.2 s sprite step but before the 0.5 s explosion.
        Host.Run(0.3f);
        Assert.True(death.dying);
        Assert.Equal(Color.clear, death.GetComponent<SpriteRenderer>().color);
        // Compared with == rather than Assert.Null, because Unity's overloaded equality reports a
        // destroyed object as null while the reference is still there.
        Assert.True(flame == null);
        Assert.False(death.systemsToStop[0].isPlaying);
        Assert.False(death.explosion.isPlaying);
        // At 0.6 s the explosion plays and the collider, gravity and velocity are cleared so the
        // wreck stays put.
        Host.Run(0.3f);
        Assert.True(death.explosion.isPlaying);
        Assert.False(death.GetComponent<BoxCollider2D>().enabled);
        Assert.Equal(0f, body.gravityScale);
        Assert.Equal(Vector2.zero, body.velocity);
        // At 1.6 s the sequence is past the 1.5 s death point and the object has been destroyed.
        Host.Run(1f);
        Assert.True(death == null);
        Assert.Empty(Host.Exceptions);
    }

    /// <summary>
    /// Checks that a quiet death with shouldDestroy false only deactivates the object, and that
    /// reactivating it restores everything the death changed.
    /// </summary>
    [Fact]
    public void QuietDeathDeactivatesAndReuseRestores()
    {
        Host.Reset();
        var death = Asteroid(false);
        // The quiet death lowers the volume from 0.7 to 0.1, compared to 4 decimal places.
        death.QuietDeath();
        Assert.Equal(0.1f, death.GetComponent<AudioSource>().volume, 4);
        // 1.6 s covers the whole sequence, after which the object and its flame are inactive
        // rather than destroyed.
        Host.Run(1.6f);
        Assert.False(death.gameObject.activeSelf);
        Assert.False(death.objectsToDelete[0].activeSelf);

        // Reactivation plus one frame must reset dying, volume, collider, flame, trail and sprite
        // colour.
        death.gameObject.SetActive(true);
        Host.Step(1f / 60f);
        Assert.False(death.dying);
        Assert.Equal(0.7f, death.GetComponent<AudioSource>().volume);
        Assert.True(death.GetComponent<BoxCollider2D>().enabled);
        Assert.True(death.objectsToDelete[0].activeSelf);
        Assert.True(death.systemsToStop[0].isPlaying);
        Assert.Equal(Color.white, death.GetComponent<SpriteRenderer>().color);
        Assert.Empty(Host.Exceptions);
    }

    /// <summary>
    /// Wraps two item lists in the localization XML structure, the first language block before the
    /// second.
    /// </summary>
    static string Table(string first, string second)
    {
        Func<string, string> language = items => "<Language><LanguageItems>" + items + "</LanguageItems></Language>";
        return "<LocalizationService><Languages>" + language(first) + language(second) + "</Languages></LocalizationService>";
    }

    /// <summary>
    /// Builds one key and value pair. Values are inserted raw, so entities in them are written
    /// already escaped.
    /// </summary>
    static string Item(string key, string value) { return "<LanguageItem><Key>" + key + "</Key><Value>" + value + "</Value></LanguageItem>"; }

    /// <summary>
    /// Checks that the first language block is read as English, entities are decoded, missing keys
    /// throw, and duplicate keys within a language reject the table.
    /// </summary>
    [Fact]
    public void LoaderTakesFirstLanguageAsEnglishAndRejectsBrokenTables()
    {
        Host.Reset();
        var manager = Scenes.Make("LocalizationManager", null, typeof(LocalizationManager)).GetComponent<LocalizationManager>();
        // The first value XML-decodes to a bold tag. The second is escaped twice and decodes only
        // to &ltb&gtHola, yet the test expects a bold tag in Spanish as well.
        manager.LoadXML(Table(Item("Login", "Entrar") + Item("Bold", "&lt;b&gt;Hi"), Item("Login", "Login") + Item("Bold", "&amp;ltb&amp;gtHola")));
        Assert.Equal("Entrar", manager.GetCurrentTranslation("Login"));
        manager.CurrentSelectLangauageType = LanguageType.SPANISH;
        // The Spanish value comes from the second block, even though the first block holds the
        // word Entrar.
        Assert.Equal("<b>Hola", manager.GetCurrentTranslation("Bold"));
        Assert.Throws<KeyNotFoundException>(() => manager.GetCurrentTranslation("Logout"));
        // Key A appears twice in the first language, which raises ArgumentException even though
        // the second language has no duplicates.
        Assert.Throws<ArgumentException>(() => manager.LoadXML(Table(Item("A", "a") + Item("A", "b"), Item("A", "a") + Item("B", "b"))));
    }

    /// <summary>
    /// Checks that the shipped XML has two languages with the same key set and that every key
    /// translates to non-empty text in each.
    /// </summary>
    [Fact]
    public void ShippedTableHasEveryKeyInBothLanguages()
    {
        var manager = LoadedTable();
        var languages = XDocument.Load(Path.Combine(Application.streamingAssetsPath, "LocalizationSystem.xml")).Descendants("LanguageItems")
            .Select(items => items.Elements().Select(item => (string)item.Element("Key")).ToList()).ToList();
        Assert.Equal(2, languages.Count);
        // The keys are sorted before comparing, so the two languages may list them in different
        // orders.
        Assert.Equal(languages[0].OrderBy(k => k), languages[1].OrderBy(k => k));
        foreach (var language in new[] { LanguageType.ENGLISH, LanguageType.SPANISH })
        {
            manager.CurrentSelectLangauageType = language;
            // Every key is looked up in both languages, so a missing key or an empty value fails
            // the test.
            Assert.All(languages[0], key => Assert.NotEqual("", manager.GetCurrentTranslation(key)));
        }
    }

    /// <summary>
    /// Covers one, two and three digits in both languages. A four-digit number comes back as an
    /// empty string.
    /// </summary>
    [Theory]
    [InlineData(LanguageType.ENGLISH, "0", "Zero")]
    [InlineData(LanguageType.ENGLISH, "7", "Seven")]
    [InlineData(LanguageType.ENGLISH, "23", "Twenty Three")]
    [InlineData(LanguageType.ENGLISH, "40", "Forty")]
    [InlineData(LanguageType.SPANISH, "35", "Treinta Y Cinco")]
    [InlineData(LanguageType.ENGLISH, "100", "One Hundred")]
    [InlineData(LanguageType.SPANISH, "115", "Ciento Quince")]
    [InlineData(LanguageType.SPANISH, "120", "Ciento Veinte")]
    [InlineData(LanguageType.ENGLISH, "1000", "")]
    public void NumbersAreSpelledByDigitCount(LanguageType language, string number, string words)
    {
        // The language is set on the loaded manager before the number speller is asked.
        LoadedTable().CurrentSelectLangauageType = language;
        // The number is passed as a string and spelled in the current language.
        Assert.Equal(words, NumberLocalizationManager.Instance.LocalizationNumber(number));
    }

    /// <summary>
    /// Known signs are spelled in words, and an unknown sign comes back as a marker string.
    /// </summary>
    [Theory]
    [InlineData("-", "Minus")]
    [InlineData("×", "Times")]
    [InlineData("%", "[unknown]")]
    public void ProceduresAreSpelledOrMarkedUnknown(string procedure, string words)
    {
        LoadedTable();
        // The table must be loaded first for the speller to find its words.
        Assert.Equal(words, NumberSpeller.ConvertProcedureToWords(procedure));
    }

    /// <summary>
    /// Checks that a subscriber inactive during a quality change is not updated later, even after
    /// it is enabled again.
    /// </summary>
    [Fact]
    public void SubscribersInactiveDuringAChangeAreDroppedForGood()
    {
        LoadedTable();
        var disabler = Scenes.Make("Engine", null, typeof(BehaviorDisablerQualitySubscriber)).GetComponent<BehaviorDisablerQualitySubscriber>();
        disabler.behavior = disabler.gameObject.AddComponent<RuntimeGradientExample>();
        // With disableForMed the behaviour is turned off at medium and stays off at low.
        disabler.disableForMed = true;
        var hider = Scenes.Make("Planet", null, typeof(Image), typeof(ImageHiderQualitySubscriber));
        Host.Step(1f / 60f);
        Action<string> press = name => ReferenceManager.Instance.Find(name).GetComponent<Button>().onClick.Invoke();

        // Medium and then low both leave the behaviour disabled.
        press("MedQualityButton");
        Assert.False(disabler.behavior.enabled);
        press("LowQualityButton");
        Assert.False(disabler.behavior.enabled);
        // The image hider is inactive while high is pressed.
        hider.SetActive(false);
        press("HighQualityButton");
        Assert.True(disabler.behavior.enabled);
        // Re-enabled for a frame, yet the next low press leaves its image shown, so it is no
        // longer receiving changes.
        hider.SetActive(true);
        Host.Step(1f / 60f);
        press("LowQualityButton");
        Assert.True(hider.GetComponent<Image>().enabled);
        Assert.Empty(Host.Exceptions);
    }
}
