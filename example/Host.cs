// The example host: it does the part of the Unity scene and player for GameManager on the
// stand-in in stubs/. It builds the scene with placeholder art, runs the frames, delivers the
// taps and clicks typed on standard input, and prints the texts and the board.
using System;
using System.Text;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class Host
{
    public readonly GameManager game;
    /// <summary>
    /// These buttons are kept here so that Command can invoke them. The restart and resume buttons
    /// are kept on the game instead, and they get no listener in this host.
    /// </summary>
    private readonly Button soundBtn;
    private readonly Button backBtn;
    private readonly Button yesBtn;
    private readonly Button noBtn;
    private readonly Toggle modeToggle;

    public Host()
    {
        // AddComponent runs GameManager's Awake at once, before any field below is assigned. Its
        // Start waits for the first Engine.Frame. That is why Main and the tests run frames only
        // after the constructor has built the whole scene.
        game = new GameObject("GameManager").AddComponent<GameManager>();
        game.gridTrans = Make<RectTransform>("grid");
        // The five prefab slots are filled at the scene root rather than under gridTrans, so
        // TileAt never mistakes a prefab for a tile on the board.
        game.starPrefabs = new GameObject[5];
        game.starEffectPrefab = new GameObject[5];
        for (int i = 0; i < 5; i++)
        {
            // Each tile prefab carries a Star, which TileAt looks up on the clones, and a
            // LongPressOrClickEventtrigger, whose click handler Command calls for a tap.
            game.starPrefabs[i] = new GameObject("star" + i, typeof(RectTransform), typeof(Star), typeof(LongPressOrClickEventtrigger));
            game.starEffectPrefab[i] = Make<ParticleSystem>("effect" + i).gameObject;
        }
        game.scorePre = Make<RectTransform>("scorePre").gameObject;
        // The Text child travels with scorePre, because cloning a GameObject here also copies its
        // children.
        Make<Text>("scoreLabel", game.scorePre);
        game.scoreEffect = Make<ParticleSystem>("scoreEffect").gameObject;
        game.combo5 = Make<Animation>("combo5").gameObject;
        game.combo6 = Make<Animation>("combo6").gameObject;
        game.combo7 = Make<Animation>("combo7").gameObject;
        game.combo8 = Make<Animation>("combo8").gameObject;
        game.arrive = Make<Animation>("arrive").gameObject;
        game.tipsPanel = Make<RectTransform>("tipsPanel").gameObject;
        game.restartBtn = Make<Button>("restartBtn", game.tipsPanel);
        game.resumeBtn = Make<Button>("resumeBtn", game.tipsPanel);
        // Both panels start hidden. Command reads their activeSelf to decide which words it
        // accepts.
        game.tipsPanel.SetActive(false);
        game.backToStartPanel = Make<RectTransform>("backToStartPanel").gameObject;
        yesBtn = Make<Button>("yesBtn", game.backToStartPanel);
        noBtn = Make<Button>("noBtn", game.backToStartPanel);
        game.backToStartPanel.SetActive(false);
        game.levelText = Make<Text>("levelText");
        game.tarScoreText = Make<Text>("tarScoreText");
        game.curScoreText = Make<Text>("curScoreText");
        game.slider = Make<Slider>("slider");
        // Make gives every object a RectTransform, so this lookup on the score text always finds
        // one.
        game.curscoreRect = game.curScoreText.GetComponent<RectTransform>();
        // The music starts here, before the game runs. The camera's AudioSource is what
        // Camera.main hands to the sound test.
        new GameObject("Main Camera", typeof(Camera), typeof(AudioSource)).GetComponent<AudioSource>().Play();
        // A new Toggle has isOn true, which Show reports as one-click mode.
        modeToggle = Make<Toggle>("clickModeToggle");
        soundBtn = Make<Button>("soundBtn");
        backBtn = Make<Button>("backBtn");
        soundBtn.onClick.AddListener(game.SoundButtonClicked);
        backBtn.onClick.AddListener(game.BackToStartClicked);
        yesBtn.onClick.AddListener(game.BackToStartYes);
        noBtn.onClick.AddListener(game.BackToStartNo);
    }

    /// <summary>
    /// Make puts RectTransform and T together on one object. When T is itself RectTransform, the
    /// GameObject constructor adds it only once, as the transform. A null parent leaves the object
    /// at the root.
    /// </summary>
    private static T Make<T>(string name, GameObject parent = null) where T : Component
    {
        GameObject obj = new GameObject(name, typeof(RectTransform), typeof(T));
        obj.transform.SetParent(parent?.transform);
        return obj.GetComponent<T>();
    }

    // The tile whose position is the cell, as a pointer would find it.
    public Star TileAt(int col, int row)
    {
        // The arguments go in row, column order. A tile is found only when its localPosition
        // equals the cell exactly, so a tile still moving under a tween, or an empty cell, gives
        // null.
        Vector2 cell = game.getPositionByIndex(row, col);
        for (int i = 0; i < game.gridTrans.childCount; i++)
        {
            Transform child = game.gridTrans.GetChild(i);
            Star star = child.GetComponent<Star>();
            if (star != null && child.localPosition.x == cell.x && child.localPosition.y == cell.y)
            {
                return star;
            }
        }
        return null;
    }

    // Carries out one command, then runs frames until idle.
    public void Command(string line)
    {
        // A one-word line can name a button, and a button is offered only when the panels allow
        // it. For example, "restart" while the tips panel is hidden gives null and falls through
        // to the usage text. "back" is refused while either panel shows, and "sound" is always
        // accepted.
        string[] words = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
        bool tips = game.tipsPanel.activeSelf;
        bool question = game.backToStartPanel.activeSelf;
        Button button = words.Length != 1 ? null : words[0] switch
        {
            "restart" => tips ? game.restartBtn : null,
            "resume" => tips ? game.resumeBtn : null,
            "yes" => question ? yesBtn : null,
            "no" => question ? noBtn : null,
            "back" => tips || question ? null : backBtn,
            "sound" => soundBtn,
            _ => null
        };
        Star star = null;
        // A cell outside the board also yields null from TileAt, and that line ends at the usage
        // text.
        if (words.Length == 3 && words[0] == "tap" && !tips && !question && int.TryParse(words[1], out int col) && int.TryParse(words[2], out int row))
        {
            star = TileAt(col, row);
        }
        if (button != null)
        {
            button.onClick.Invoke();
        }
        else if (star != null)
        {
            // This calls the tile's first IPointerClickHandler, its click trigger, directly, as a
            // pointer click would.
            star.GetComponent<IPointerClickHandler>().OnPointerClick(new PointerEventData());
        }
        else if (line.Trim() == "mode")
        {
            // The toggle raises no event of its own, so the game is told of the change by hand.
            modeToggle.isOn = !modeToggle.isOn;
            game.ClickModeClicked(modeToggle.gameObject);
        }
        else
        {
            Console.WriteLine("usage: tap COL ROW (a tile's cell, 0..9, row 0 at the bottom) | sound | mode | back | quit;"
                + " restart, resume only while the tips panel shows; yes, no only while the question shows; no tap while a panel shows");
        }
        // Frames run after every line, usage included, so a tap's tweens and sweeps finish before
        // Show prints.
        Engine.RunUntilIdle();
    }

    public string Show()
    {
        StringBuilder text = new StringBuilder();
        text.AppendLine(game.levelText.text + "  " + game.tarScoreText.text + "  score " + game.curScoreText.text
            + "  slider " + game.slider.value.ToString("0.00") + "  tips panel " + (game.tipsPanel.activeSelf ? "shown" : "hidden")
            + (game.backToStartPanel.activeSelf ? "  question shown (yes/no)" : "")
            + "  mode " + (modeToggle.isOn ? "one-click" : "two-click"));
        // Rows are printed from 9 down to 0, which puts row 0 at the bottom. Each tile shows as
        // its colour number and an empty or moving cell as ".".
        for (int row = 9; row >= 0; row--)
        {
            for (int col = 0; col < 10; col++)
            {
                Star star = TileAt(col, row);
                text.Append(star != null ? star.color.ToString() : ".");
            }
            text.AppendLine();
        }
        return text.ToString();
    }

    public static void Main(string[] args)
    {
        if (args.Length > 0)
        {
            UnityEngine.Random.InitState(int.Parse(args[0]));
        }
        Host host = new Host();
        // The first frames run the pending Start calls before the board is printed.
        Engine.RunUntilIdle();
        Console.Write(host.Show());
        for (string line = Console.ReadLine(); line != null && line.Trim() != "quit"; line = Console.ReadLine())
        {
            host.Command(line);
            Console.Write(host.Show());
        }
    }
}
