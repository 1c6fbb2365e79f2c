// The scenes of the game, built in code from the scripts: every object a script reads is named after its
// field. The art is blank placeholder sprites and sounds.
using System.Reflection;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
using TMPro;

public static class Scenes
{
    /// <summary>
    /// Face values of the chip buttons, one button for each value, named after it: 2 gives chip2
    /// and 500 gives chip500.
    /// </summary>
    static readonly int[] chipValues = { 2, 5, 10, 50, 100, 500, 1000 };

    public static void Register()
    {
        // Login is registered with an empty builder, so loading it builds no objects.
        SceneManager.builders["Login"] = () => { };
        SceneManager.builders["Dashboard"] = Dashboard;
        SceneManager.builders["GreenChakri"] = GreenChakri;
    }

    static void Dashboard()
    {
        Sounds();
        var prefabs = Prefabs();
        // The prefabs root is inactive, so the popup parented under it starts hidden.
        var popup = Image("netPopupMessage", "popup", prefabs.transform);
        Text("message", "Internet connection lost. Please check your connection.", popup.transform);

        var lobby = new GameObject("LobbyManager").AddComponent<LobbyManager>();
        lobby.BGS = Image("BGS", "background").gameObject;
        lobby.balanceText = Text("balanceText");
        lobby.useridText = Text("useridText");
        lobby.btnLogout = Button("btnLogout");
        lobby.btnGreenChakri = Button("btnGreenChakri");
        lobby.netPopupMessage = popup.gameObject;
        lobby.dialogHolder = new GameObject("dialogHolder").transform;
        new GameObject("Test").AddComponent<Test>();
    }

    static void GreenChakri()
    {
        Sounds();
        var prefabs = Prefabs();
        // ResBox is built under the inactive prefabs root, so it stays hidden; the manager
        // receives it through its ResBox field.
        var resBox = new GameObject("ResBox");
        resBox.transform.SetParent(prefabs.transform);
        var box = resBox.AddComponent<GreenResBox>();
        // GreenResBox's fields are set by reflection, which also reaches non-public fields; each
        // text is a child of the box.
        Set(box, "resText", Text("resText", "", resBox.transform));
        Set(box, "rexEx", Text("rexEx", "", resBox.transform));

        var gm = new GameObject("GreenChakriManager").AddComponent<GreenChakriManager>();
        gm.BGS = Image("BGS", "background").gameObject;
        gm.titleBgs = Image("titleBgs", "title").gameObject;
        gm.SpinObj = Image("SpinObj", "wheel").gameObject;
        gm.spinWheelAnimation = Image("spinWheelAnimation", "wheelGlow").gameObject;
        gm.gameSpinAnimationImage = Image("gameSpinAnimationImage", "bonusSpin").gameObject;
        gm.gameSpinAnimationImage.SetActive(false);
        gm.gameSpinBonusImage = Image("gameSpinBonusImage", "").gameObject;
        gm.gameSpinBonusImage.SetActive(false);
        gm.timerLight = Image("timerLight", "light").gameObject;
        gm.timerLight.SetActive(false);
        gm.resultHolders = new GameObject("resultHolders");
        gm.ResBox = resBox;
        // Each name is used both as the object's name and as the manager field to fill, so a name
        // with no matching field makes Set throw.
        foreach (string field in new[] { "totalPlayText", "totalWinText", "betInfoText", "timerText", "gameIdText", "useridText", "balanceText", "message" })
            Set(gm, field, Text(field));
        gm.btnClose = Button("btnClose");
        gm.btnInfo = Button("btnInfo");
        gm.btnClaim = Button("btnClaim");
        gm.btnBetOk = Button("btnBetOk");
        foreach (int value in chipValues)
        {
            var chip = Button("chip" + value).gameObject;
            // Each chip gets a GChipButton holding its value and an Image child named glow.
            var chipButton = chip.AddComponent<GChipButton>();
            Set(chipButton, "chipValue", value);
            Set(chipButton, "glowImage", Image("glow", "glow", chip.transform).gameObject);
            gm.chipButtons.Add(chip);
        }
        // Ten number buttons are named 0 to 9, and each has a GNumberButton whose cardName matches
        // its label.
        for (int n = 0; n < 10; n++)
        {
            var number = Button(n.ToString());
            var numberButton = number.gameObject.AddComponent<GNumberButton>();
            Set(numberButton, "cardName", n.ToString());
            Set(numberButton, "btnNumber", number);
            Set(numberButton, "playValueText", Text("playValueText", "", number.transform));
            gm.buttonList.Add(number.gameObject);
            // Angles are stored as strings, 36 degrees apart: n = 0 gives 0, n = 7 gives 252, and
            // the ten cover 0 to 324.
            gm.spingAngle.Add((36 * n).ToString());
        }
        // Only oneEx goes into bonusImages; twoEx and fourEx are set as separate fields.
        gm.bonusImages.Add(new Sprite { name = "oneEx" });
        gm.twoEx = new Sprite { name = "twoEx" };
        gm.fourEx = new Sprite { name = "fourEx" };
        // Rotation settings are an ease-in-out curve from (0,0) to (1,1), with 3 for both
        // timeRotate and noCircleRotate.
        gm.curve = AnimationCurve.EaseInOut(0, 0, 1, 1);
        gm.timeRotate = 3;
        gm.noCircleRotate = 3;
        new GameObject("InternetConnectionTimer").AddComponent<InternetConnectionTimer>();
    }

    static void Sounds()
    {
        // Both game scenes call this, so each one builds its own SoundManager with an AudioSource
        // on the same object.
        var sound = new GameObject("SoundManager");
        var soundManager = sound.AddComponent<SoundManager>();
        soundManager.audioSource = sound.AddComponent<AudioSource>();
        // Twelve blank clips named sound0 to sound11, so playSound accepts indices 0 to 11.
        for (int i = 0; i < 12; i++)
            soundManager.sounds.Add(new AudioClip { name = "sound" + i });
    }

    // Prefabs sit under an inactive object: they neither run nor show
    static GameObject Prefabs()
    {
        var prefabs = new GameObject("prefabs");
        prefabs.SetActive(false);
        return prefabs;
    }

    static TMP_Text Text(string name, string text = "", Transform parent = null)
    {
        var textComponent = Child(name, parent).AddComponent<TMP_Text>();
        textComponent.text = text;
        return textComponent;
    }

    static Image Image(string name, string sprite, Transform parent = null)
    {
        var image = Child(name, parent).AddComponent<Image>();
        // An empty name yields a null sprite; any other name gets a new blank Sprite.
        image.sprite = sprite == "" ? null : new Sprite { name = sprite };
        return image;
    }

    static Button Button(string name)
    {
        // Every button is an Image with the button sprite, plus a Button component on the same
        // object.
        var image = Image(name, "button");
        return image.gameObject.AddComponent<Button>();
    }

    static GameObject Child(string name, Transform parent)
    {
        var gameObject = new GameObject(name);
        // Without a parent, the object stays at the scene root.
        if (parent != null) gameObject.transform.SetParent(parent);
        return gameObject;
    }

    /// <summary>
    /// Looks up an instance field, public or not, by its exact name; GetField returns null for a
    /// missing name, so SetValue then throws NullReferenceException, and a value of the wrong type
    /// throws ArgumentException.
    /// </summary>
    static void Set(object script, string field, object value) =>
        script.GetType().GetField(field, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic).SetValue(script, value);
}
