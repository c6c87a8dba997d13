/*
 * Builds the whole scene in code. A root Canvas holds Global, AudioPlayer and language selection,
 * plus the Game with its texts, sprite sets, fourteen piles, bottom buttons, dialogs and card
 * prefab, then an animation tester and the remaining helpers. Make and Add create named children
 * at a local position. Anchor gives each pile its place and rules, Button wires the bottom buttons
 * to Game.onClick, and Dialog builds each dialog with its UI fields filled by reflection. Program
 * calls Build once before any frame and later searches root by name.
 */
using System;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

// The scene as Unity would load it: built inactive, every inspector field set, then activated.
public static class Scene
{
    /// <summary>
    /// Root of everything built; Program looks objects up under it by name.
    /// </summary>
    public static GameObject root;

    static GameObject Make(string name, Transform parent, float x = 0, float y = 0)
    {
        var g = new GameObject(name);
        // With worldPositionStays false, the position set next is taken as local.
        g.transform.SetParent(parent, false);
        g.transform.localPosition = new Vector3(x, y);
        return g;
    }

    static T Add<T>(string name, Transform parent, float x = 0, float y = 0) where T : Component => Make(name, parent, x, y).AddComponent<T>();
    /// <summary>
    /// Sprites named by prefix and index: Sprites("num", 13, 1) gives num1 to num13.
    /// </summary>
    static Sprite[] Sprites(string name, int count, int from = 0) => Enumerable.Range(from, count).Select(i => new Sprite(name + i)).ToArray();

    public static void Build(string testType, string testSubtype)
    {
        root = new GameObject("Canvas");
        // Components added while the root is inactive get no Awake or OnEnable until it is
        // activated at the end, so by then they see every field already set.
        root.SetActive(false);
        var rt = root.transform;
        var canvas = root.AddComponent<Canvas>();
        canvas.worldCamera = new GameObject("Camera").AddComponent<Camera>();
        Add<EventSystem>("EventSystem", rt);
        Add<Global>("Global", rt).nums = Sprites("num", 13, 1);
        Add<AudioPlayer>("AudioPlayer", rt).clips = AudioPlayer.soundNames.Select(n => new AudioClip(n)).ToArray();
        Add<LanguageSelect>("LanguageSelect", rt);
        var game = Add<Game>("Game", rt);
        var gt = game.transform;
        game.canvas = canvas;
        game.bgTheme = Add<Image>("Background", gt);
        game.scoreText = Add<Text>("Score", gt);
        game.moveStepText = Add<Text>("Moves", gt);
        game.timerText = Add<Text>("Timer", gt);
        game.cards = game.movingCards = new Card[0];
        game.cardBackSprites = Sprites("back", 3);
        game.cardFaceSprites = Sprites("face", 2);
        game.clubSprites = Sprites("club", 2);
        game.diamondSprites = Sprites("diamond", 2);
        game.spadeSprites = Sprites("spade", 2);
        game.heartSprites = Sprites("heart", 2);
        game.themeSprites = Sprites("theme", 2);
        game.blackColors = new[] { new Color(0, 0, 0), new Color(0.1f, 0.1f, 0.1f) };
        game.redColors = new[] { new Color(1, 0, 0), new Color(0.8f, 0, 0) };
        game.solitairePanel = Make("SolitairePanel", gt).transform;
        game.solitaireCardAnchors = Enumerable.Range(0, 14).Select(i => Anchor(i, game.solitairePanel)).ToArray();
        game.animatorAnchor = game.solitaireCardAnchors[13];
        game.cardsParent = Make("Cards", gt).transform;
        // Same spot as the stock pile, (-300, 250).
        game.dealPosTrans = Make("DealPos", gt, -300, 250).transform;
        game.movingCard = Add<MoveCard>("MovingCard", gt);
        game.movingCard.effect = Make("GrabEffect", game.movingCard.transform);
        game.movingCard.effect.SetActive(false);
        game.smartPrompt = Add<SmartMovePrompt>("SmartMovePrompt", gt);
        var bottom = game.bottomPanel = Add<BottomPanel>("BottomPanel", gt, 0, -300);
        bottom.buttons = Make("Buttons", bottom.transform);
        foreach (var name in new[] { "Hint", "Undo", "AutoCollect", "Game", "Setting", "Daily" })
            Button(name, bottom.buttons.transform, game);
        Button("ShowBottom", bottom.transform, game);
        bottom.modeText = Add<Text>("Mode", bottom.transform);
        // Every public Game field whose type is a BaseUI gets a new dialog of that type, so adding
        // a dialog field to Game needs no change here.
        foreach (var f in typeof(Game).GetFields().Where(f => typeof(BaseUI).IsAssignableFrom(f.FieldType)))
            f.SetValue(game, Dialog(f.FieldType, gt));

        // The prefab lies under an inactive holder, so only its clones wake.
        var prefabs = Make("Prefabs", gt);
        prefabs.SetActive(false);
        var cardObject = Make("Card", prefabs.transform);
        cardObject.AddComponent<Image>();
        var card = game.cardPrefab = cardObject.AddComponent<Card>();
        var face = Make("Face", card.transform).transform;
        card.bigSuitImg = Add<Image>("BigSuit", face);
        card.smallSuitImg = Add<Image>("SmallSuit", face);
        card.valueText = Add<Text>("ValueText", face);
        card.valueImage = Add<Image>("Value", face);

        var t = Add<AnimationTester>("AnimationTester", rt);
        // The tester is active only when --test-animation was given. Its first word names an
        // AnimatorCtrl.Type. The second names a CircleAnimator.Type for Circle or a
        // FourCircleAnimator.Type for FourCircle, and is ignored otherwise. Unknown or missing
        // names throw.
        t.active = testType != null;
        t.animationtype = t.active ? Enum.Parse<AnimatorCtrl.Type>(testType) : AnimatorCtrl.Type.Circle;
        t.circleType = t.animationtype == AnimatorCtrl.Type.Circle && t.active ? Enum.Parse<CircleAnimator.Type>(testSubtype) : default;
        t.type = t.animationtype == AnimatorCtrl.Type.FourCircle ? Enum.Parse<FourCircleAnimator.Type>(testSubtype) : default;
        t.angleSpeed = 180;
        t.deltaradiu1 = 1;
        t.minRadius1 = 100;
        t.maxRadius1 = 200;
        t.radius1 = 150;
        t.centers = new[] { new Vector2(-150, 100), new Vector2(150, 100), new Vector2(-150, -100), new Vector2(150, -100) };
        t.circleCout1 = t.circleCout2 = 2;
        t.deltaradiu2 = 0.5f;
        t.minRadius2 = 40;
        t.maxRadius2 = 80;
        t.radius2 = 60;
        t.radius3 = 20;
        Add<AutoPlay>("AutoPlay", rt);
        Add<DateTimeToString>("DateTimeToString", rt);
        root.SetActive(true);
    }

    // The piles laid out like a table, with the rules of AlphaGo's model.
    static CardAnchor Anchor(int i, Transform panel)
    {
        var name = i == 0 ? "Stock" : i == 1 ? "Waste" : i < 6 ? "Foundation" + (i - 1) : i < 13 ? "Column" + (i - 5) : "Animation";
        // Names and positions by index: 0 is Stock at (-300, 250) and 1 is Waste at (-200, 250). 2
        // to 5 are Foundation1 to Foundation4 at x 0 to 300 on y 250. 6 to 12 are Column1 to
        // Column7 at x -300 to 300 on y 100. 13 is Animation at the origin.
        var a = Add<CardAnchor>(name, panel, i < 2 ? -300 + 100 * i : i < 6 ? 100 * (i - 2) : i < 13 ? 100 * (i - 9) : 0, i < 6 ? 250 : i < 13 ? 100 : 0);
        // The animation anchor falls through to Generic like the columns.
        a.anchorType = i == 0 ? CardAnchor.AnchorType.DealFrom : i == 1 ? CardAnchor.AnchorType.DealTo : i < 6 ? CardAnchor.AnchorType.SeqSink : CardAnchor.AnchorType.Generic;
        if (i == 0)
        {
            a.dealsLeftText = Add<Text>("DealsLeft", a.transform);
            a.extraSiblingIdx = 1;
        }
        else if (i > 1 && i < 6)
        {
            // Foundations build and move by same suit, ascending, starting from an ace.
            a.buildSuit = a.moveSuit = CardAnchor.SuitType.SameSuit;
            a.buildSeq = a.moveSeq = CardAnchor.SeqType.Asc;
            a.startSeq = CardAnchor.StartSeq.Ace;
        }
        else if (i > 5 && i < 13)
        {
            // Columns use RB suits, descending, starting from a king, laid out in a row with each
            // card 30 units below the last.
            a.buildSuit = a.moveSuit = CardAnchor.SuitType.RB;
            a.buildSeq = a.moveSeq = CardAnchor.SeqType.Dsc;
            a.startSeq = CardAnchor.StartSeq.King;
            a.layoutType = CardAnchor.Type.Row;
            a.cardOffset = new Vector2(0, -30);
        }
        return a;
    }

    static void Button(string name, Transform parent, Game game)
    {
        var g = Make(name, parent);
        var anim = g.AddComponent<ButtonAnimation>();
        anim.image = g.AddComponent<Image>();
        anim.selectSprite = new Sprite("select");
        // Each button passes its own GameObject to Game.onClick.
        g.AddComponent<Button>().onClick.AddListener(() => game.onClick(g));
        // The label's localization key is the button's name.
        Add<Text>("Label", g.transform).gameObject.AddComponent<Loaclize>().key = name;
    }

    // A dialog: its component, and a Content that plays its animations and holds its UI fields.
    static BaseUI Dialog(Type type, Transform parent)
    {
        var g = Make(type.Name, parent);
        g.SetActive(false);
        var ui = (BaseUI)g.AddComponent(type);
        var content = Make("Content", g.transform);
        var animator = content.AddComponent<Animator>();
        // Two named events go on the Content's Animator, and the controller is linked back to the
        // dialog.
        animator.AddEvent(1, 0.2f, "所有进场动画播放完毕");
        animator.AddEvent(4, 0.2f, "所有出场动画播放完毕");
        var ctrl = content.AddComponent<AnimatorControler>();
        ctrl.界面 = ui;
        ctrl.出场动画延时 = 0;
        ctrl.普通动画延时 = 0.3f;
        ctrl.最后一个进场动画 = ctrl.最后一个出场动画 = true;
        content.AddComponent<FadeInAnimation>();
        // Public instance fields of type GameObject, Text, Image or Button each get a child of
        // Content named after the field; other types stay unset. DailyVictoryDlg, for example,
        // gets Texts bestScore, bestMove and bestTime.
        foreach (var f in type.GetFields().Where(f => !f.IsStatic))
        {
            if (f.FieldType == typeof(GameObject)) f.SetValue(ui, Make(f.Name, content.transform));
            else if (f.FieldType == typeof(Text) || f.FieldType == typeof(Image) || f.FieldType == typeof(Button)) f.SetValue(ui, Make(f.Name, content.transform).AddComponent(f.FieldType));
        }
        return ui;
    }
}
