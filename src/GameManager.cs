/*
 * Runs one board of a tap-to-clear tile game: a 10 by 10 grid of randomly colored tiles, where
 * tapping an edge-connected group of two or more same-colored tiles removes it for points. Start
 * either begins a new game or shows tipsPanel so the player can resume at the level stored in
 * ApplicationData. A tap goes through OnClickItem, GetSelectedList (a flood fill), DeleteDelay
 * (score, effects, removal), then OnDropDown closes the gaps and GameEnd checks whether any move
 * is left. When none is, DeleteLeaveStar clears the remaining tiles and either NextLevel rebuilds
 * the board or the game is over. starsMatrix, selectedList, leaveStarList and the isBeingDelete
 * flag are shared by all these steps.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
using System;
using DG;
public class GameManager : MonoBehaviour {
    public GameObject combo5;
    public GameObject combo6;
    public GameObject combo7;
    public GameObject combo8;
    public GameObject arrive;
    public GameObject perfect;
    public GameObject tipsPanel;
    //返回开始的询问面板
    public GameObject backToStartPanel;
    /// <summary>
    /// A tile's color is its index into this array, and the same index picks its effect from
    /// starEffectPrefab, so the two arrays must line up.
    /// </summary>
    public GameObject[] starPrefabs;

    public RectTransform gridTrans;
    public GameObject scorePre;
    public GameObject scoreEffect;
    //消除粒子效果
    public GameObject[] starEffectPrefab;
    public Button restartBtn;
    public Button resumeBtn;
    public Text coinText;
    public Text levelText;
    public Text tarScoreText;
    public Text curScoreText;
    public Slider slider;
    //分数移动目标位置
    public Vector3 targetRect;
    public RectTransform curscoreRect;

    /// <summary>
    /// Both must stay 10: starArr lists exactly the cells of a 10 by 10 grid and getPositionByIndex
    /// spaces cells 72 units apart from -324.
    /// </summary>
    private int rowNum = 10;//行
    private int colNum = 10;//列

    /// <summary>
    /// Lets the arrive animation play only the first time the score reaches the target on a level;
    /// SetLevelInfo clears it.
    /// </summary>
    private bool hasShowSuccess = false;
    //过关需要的分数
    int passNeedScore;

    private Vector2 preMidLabelsPos;
    private string deleteTips;
    
    private bool playMusic = true;

    /// <summary>
    /// Indexed [i, j], where i gives the horizontal position and j the vertical one with j = 0 at
    /// the bottom. An empty cell holds null or a destroyed tile, both of which Unity compares equal
    /// to null.
    /// </summary>
    private GameObject[,] starsMatrix;

    /// <summary>
    /// True while DeleteDelay or DeleteLeaveStar is removing tiles; OnClickItem ignores taps and
    /// adjustMatrix skips the drop while it is set.
    /// </summary>
    private bool isBeingDelete;
    /// <summary>
    /// Set by CheckPass once SCORE reaches passNeedScore; DeleteLeaveStar reads it to choose
    /// between the next level and game over.
    /// </summary>
    private bool bIsPass;
    //没有被消除的糖
    ArrayList leaveStarList;
    //被选择的糖list
    Queue<GameObject> selectedList;

    /// <summary>
    /// Every grid cell as an "i,j" pair, ordered by rising i + j from "0,0" to "9,9";
    /// InitStarsMatrix names each tile by its position in this array.
    /// </summary>
    string[] starArr =
    {
        "0,0", "0,1", "1,0", "0,2", "1,1", "2,0", "0,3", "1,2", "2,1", "3,0",
        "0,4", "1,3", "2,2", "3,1", "4,0", "0,5", "1,4", "2,3", "3,2", "4,1",
        "5,0", "0,6", "1,5", "2,4", "3,3", "4,2", "5,1", "6,0", "0,7", "1,6",
        "2,5", "3,4", "4,3", "5,2", "6,1", "7,0", "0,8", "1,7", "2,6", "3,5",
        "4,4", "5,3", "6,2", "7,1", "8,0", "0,9", "1,8", "2,7", "3,6", "4,5",
        "5,4", "6,3", "7,2", "8,1", "9,0", "1,9", "2,8", "3,7", "4,6", "5,5",
        "6,4", "7,3", "8,2", "9,1", "2,9", "3,8", "4,7", "5,6", "6,5", "7,4",
        "8,3", "9,2", "3,9", "4,8", "5,7", "6,6", "7,5", "8,4", "9,3", "4,9",
        "5,8", "6,7", "7,6", "8,5", "9,4", "5,9", "6,8", "7,7", "8,6", "9,5",
        "6,9", "7,8", "8,7", "9,6", "7,9", "8,8", "9,7", "8,9", "9,8", "9,9"
    };

    void Awake()
    {
        //设置刷新率,60;
        Application.targetFrameRate = 60;
    }

    // Use this for initialization
    void Start()
    {
        // The anchors are set before localPosition is read, so targetRect, 100 units above the
        // score label, is where the "+N" labels from DeleteDelay fly to.
        curscoreRect.anchorMax = new Vector2(0.5f, 0.8f);
        curscoreRect.anchorMin = new Vector2(0.5f, 0.8f);
        targetRect = curscoreRect.localPosition + new Vector3(0, 100);
        selectedList = new Queue<GameObject>();

        starsMatrix = new GameObject[rowNum, colNum];

        isBeingDelete = false;
        bIsPass = false;
        leaveStarList = new ArrayList();

        restartBtn.onClick.AddListener(OnClickRestartBtn);
        resumeBtn.onClick.AddListener(OnClickResumeBtn);
        

        // A stored score of 0 starts a new game at once; any other score shows tipsPanel, and
        // restartBtn or resumeBtn then builds the board.
        if (ApplicationData.Instance.SCORE == 0)
        {
             OnClickRestartBtn();

        }
        else
        {
            tipsPanel.SetActive(true);

        }

    }
    /// <summary>
    /// In oneClick mode a tap clears the old selection, selects the tapped tile's group and deletes
    /// it at once. Taps while tiles are being removed, or on a destroyed tile, do nothing.
    /// </summary>
    void OnClickItem(GameObject s)
    {
        if (isBeingDelete == false && s)
        {
            // In twoClick the first tap only selects the group; a tap on the selected group clears it.
            if (clickMode == emClickMode.oneClick || !s.GetComponent<Star>().selected)
            {
                foreach (GameObject obj in selectedList)
                {
                    obj.GetComponent<Star>().selected = false;
                }
                GetSelectedList(s);
                if (clickMode == emClickMode.twoClick)
                {
                    return;
                }
            }
            DeleteSelectedList();
        }
    }

    public void InitStarsMatrix()
    {
        for (int i = 0; i < starArr.Length; i++)
        {
            //糖果颜色
            int starColorIndex = UnityEngine.Random.Range(0, starPrefabs.Length);
            //创建糖果
            GameObject starObj = Instantiate(starPrefabs[starColorIndex], gridTrans);
            // The name is the tile's index in starArr, not its grid position.
            starObj.name = i.ToString();
            Star star = starObj.GetComponent<Star>();
            star.color = starColorIndex;
            string[] zuobiao = starArr[i].Split(',');
            int indexi = int.Parse(zuobiao[0]);
            int indexj = int.Parse(zuobiao[1]);
            // The tile is stored in its target cell at once, while it is still falling into place.
            starsMatrix[indexi, indexj] = starObj;
            
            // Each tile starts 730 units above its cell and drops in over 0.2s; the delay grows
            // with i + j, so cell "9,9" starts 0.45s after "0,0" and the board fills diagonally.
            starObj.GetComponent<RectTransform>().localPosition = getPositionByIndex(indexj, indexi) + new Vector2(0, 730);
            var tweener = starObj.GetComponent<RectTransform>().DOLocalMoveY(getPositionByIndex(indexj, indexi).y, 0.2f);
            tweener.SetDelay(indexj * 0.025f + indexi * 0.025f);
            tweener.SetEase(Ease.InOutQuart);
            star.desPosition = getPositionByIndex(indexj, indexi);
            // desPosition and the stored indexes must match the matrix cell, since GetSelectedList
            // and OnDropDown read them back.
            star.setIndex_ij(indexi, indexj);

            var btn = starObj.GetComponent<LongPressOrClickEventtrigger>();
            // The delegate captures btn, so each tile reports its own GameObject to OnClickItem.
            btn.onClick.AddListener(
             delegate
             {
                 OnClickItem(btn.gameObject);
             }
            );
        }
        
    }

    /// <summary>
    /// Maps the first argument to y and the second to x, 72 units apart from -324: index 0 gives
    /// -324 and index 9 gives 324. Callers pass (j, i), so cell [i, j] takes x from i and y from j.
    /// </summary>
    public Vector2 getPositionByIndex(int i, int j)
    {
        int y = -324 + 72 * i;
        int x = -324 + 72 * j;
        Vector2 position = new Vector2(x, y);
        return position;
    }
    //重新开始按钮点击事件
    void OnClickRestartBtn()
    {
        // InitInfo drops the old matrix first, and SCORE is zeroed before SetLevelInfo so the
        // label shows 0.
        InitInfo();
        ApplicationData.Instance.SCORE = 0;
        ApplicationData.Instance.CURRENT_LEVEL = 1;
        SetLevelInfo(1);
        GameStart();
        tipsPanel.SetActive(false);
    }
    //继续按钮点击事件
    void OnClickResumeBtn()
    {
        InitInfo();
        // Keeps the stored SCORE, so the saved level's target is measured against the score
        // already earned.
        SetLevelInfo(ApplicationData.Instance.CURRENT_LEVEL);
        GameStart();
        tipsPanel.SetActive(false);

    }

    void GameStart()
    {
        // The count is taken first and Destroy is deferred to the end of the frame, so the old
        // tiles, effects and score labels all go while the new tiles, added after the loop, stay.
        int count = gridTrans.childCount;
        for (int i = 0; i < count; i++)
        {
            Destroy(gridTrans.GetChild(i).gameObject);
        }
        gameState = emGameState.GamePlay;
        InitStarsMatrix();
    }

    #region 消除糖果


    /// <summary>
    /// 查找有多少同种类颜色的糖果
    /// </summary>
    /// <param name="s"></param>
    void GetSelectedList(GameObject s)
    {
        // Breadth-first fill from s over same-colored tiles on the four sides, using Star.selected
        // as the visited mark. For a lone tile the list ends with just s.
        selectedList.Clear();
        Queue<GameObject> queue = new Queue<GameObject>();
        queue.Enqueue(s);
        while (queue.Count > 0)
        {
            //从队列中获取一个糖果对象，判断是否进入被选择的队列中
            GameObject obj = queue.Dequeue();
            
            //拿到该对象在棋盘的坐标
            int i = obj.GetComponent<Star>().GetIndexI();
            int j = obj.GetComponent<Star>().GetIndexJ();
            //判断该对象上方对象是否可以进入队列
            
            if (i + 1 < rowNum)
            {
                var upObj = starsMatrix[i + 1, j];
                if (upObj && upObj.GetComponent<Star>().selected == false && upObj.GetComponent<Star>().color == obj.GetComponent<Star>().color)
                    queue.Enqueue(upObj);
            }
            //判断该对象下面对象是否可以进入队列
            if (i - 1 >= 0)
            {
                var downObj = starsMatrix[i - 1, j];
                if (downObj && downObj.GetComponent<Star>().selected == false && downObj.GetComponent<Star>().color == obj.GetComponent<Star>().color)
                    queue.Enqueue(downObj);
            }
            //判断该对象左边对象是否可以进入队列
            if (j - 1 >= 0)
            {
                var leftObj = starsMatrix[i, j - 1];
                if (leftObj && leftObj.GetComponent<Star>().selected == false && leftObj.GetComponent<Star>().color == obj.GetComponent<Star>().color)
                    queue.Enqueue(leftObj);
            }

            //判断该对象右边对象是否可以进入队列 
            if (j + 1 < colNum)
            {
                var rightObj = starsMatrix[i, j + 1];
                if (rightObj && rightObj.GetComponent<Star>().selected == false && rightObj.GetComponent<Star>().color == obj.GetComponent<Star>().color)
                    queue.Enqueue(rightObj);
            }

            // A tile is marked only when dequeued, so it can be queued more than once; this test
            // keeps it out of selectedList the second time.
            if (!obj.GetComponent<Star>().selected)
            {
                obj.GetComponent<Star>().selected = true;
                selectedList.Enqueue(obj);
            }
        }
    }

    /// <summary>
    /// 消除选择的糖果
    /// </summary>
    void DeleteSelectedList()
    {
        //消失一批糖
        StartCoroutine(DeleteDelay());
    }

    /// <summary>
    /// 检查是否达成任务
    /// </summary>
    void CheckPass()
    {
        // Only sets bIsPass; the level change waits until no moves are left and DeleteLeaveStar
        // runs.
        if (ApplicationData.Instance.SCORE >= passNeedScore && !bIsPass)
        {
            bIsPass = true;
        }
    }

    /// <summary>
    /// 改变棋盘上糖果位置
    /// </summary>
    void adjustMatrix()
    {
        // Callers clear isBeingDelete first, so tiles drop only after the removal loop has
        // finished.
        if (isBeingDelete == false)
        {
            OnDropDown();
        }
    }

    IEnumerator DelayTimes(float t)
    {
        yield return new WaitForSeconds(t);
    }

    /// <summary>
    /// 棋盘上是否还有可消除的糖果
    /// </summary>
    /// <returns>The ended.</returns>
    bool IsEnded()
    {
        // Returns false as soon as any tile has a same-colored neighbor on one of its four sides.
        // Only when no tile has one does it return true, and then leaveStarList holds every tile
        // left; an empty board returns true with an empty list.
        leaveStarList.Clear();
        bool isEnd = true;
        for (int i = 0; i < rowNum; i++)
        {
            for (int j = 0; j < colNum; j++)
            {
                    if (starsMatrix[i, j])
                    {
                        int starColor = starsMatrix[i, j].GetComponent<Star>().color;
                        if (i - 1 >= 0 && starsMatrix[i - 1, j]!=null && starsMatrix[i - 1, j].GetComponent<Star>().color == starColor)
                        {
                            //上方颜色相同，说明存在可消除的糖果
                            return false;
                        }
                        if (i + 1 < rowNum && starsMatrix[i + 1, j] != null && starsMatrix[i + 1, j].GetComponent<Star>().color == starColor)
                        {
                            //下方颜色相同
                            return false;
                        }

                        if (j - 1 >= 0 && starsMatrix[i, j - 1] != null && starsMatrix[i, j - 1].GetComponent<Star>().color == starColor)
                        {
                            //左方颜色相同
                            return false;
                        }
                        if (j + 1 < colNum && starsMatrix[i, j + 1]!=null && starsMatrix[i, j + 1].GetComponent<Star>().color == starColor)
                        {
                            //右方颜色相同
                            return false;
                        }
                        leaveStarList.Add(starsMatrix[i, j]);
                    }
                
            }
        }
        return isEnd;
    }

    /// <summary>
    /// 有延时的消除下坠糖果
    /// </summary>
    /// <returns>The delay.</returns>
    IEnumerator DeleteDelay()
    {
        // A tap on a lone tile scores nothing: it is unselected and the usual drop and end checks
        // still run.
        if (selectedList.Count < 2)
        {
            while (selectedList.Count > 0)
            {
                selectedList.Dequeue().GetComponent<Star>().selected = false;
            }
            selectedList.Clear();

            isBeingDelete = false;
            adjustMatrix();
            CheckPass();
            GameEnd();
            yield break;
        }


        int count = selectedList.Count;
       
        Queue<GameObject> scoreList = new Queue<GameObject>();
        // Each tile of the group is worth 10 + 5 * (count - 2): a group of 2 scores 20, of 4
        // scores 4 * 20 = 80, of 8 scores 8 * 40 = 320.
        ApplicationData.Instance.SCORE += count * (10 + 5 * (count - 2));
        curScoreText.text = ApplicationData.Instance.SCORE.ToString();
        // The slider fills as a fraction of the level target, e.g. 400 of 800 gives 0.5.
        slider.DOValue((float)ApplicationData.Instance.SCORE / passNeedScore, 0.5f);
        isBeingDelete = true;
        if (count >= 2)
        {
            // The arrive animation takes the place of any combo animation on the tap that first
            // reaches the target; otherwise groups of 5, 6, 7, and 8 or more each play their own
            // combo.
            if (ApplicationData.Instance.SCORE >= passNeedScore && !hasShowSuccess)
            {
                ShowArrive();
                hasShowSuccess = true;
            }
            else if (count >= 5 && count < 6)
            {
                ShowCombo5();
            }
            else if (count >= 6 && count < 7)
            {
                ShowCombo6();
            }
            else if (count >= 7 && count < 8)
            {
                ShowCombo7();
            }
            else if (count >= 8)
            {
                ShowCombo8();
            }
        }

        
        // Removes the group in the order it was found, 0.07s apart, each tile leaving a particle
        // effect and a "+N" label with the per-tile points.
        for (int i = 0; i < count; i++)
        {
            GameObject obj = selectedList.Dequeue();
            int starColor = obj.GetComponent<Star>().color;
            //粒子效果
            GameObject effect = Instantiate(starEffectPrefab[starColor], this.gridTrans);
            effect.GetComponent<RectTransform>().localPosition = obj.transform.localPosition;
            ParticleSystem effectParticle = effect.transform.GetComponent<ParticleSystem>();
            GameObject scoreObj = Instantiate(scorePre, this.gridTrans);
            scoreObj.GetComponent<RectTransform>().localPosition = obj.transform.localPosition;
            scoreObj.transform.GetChild(0).GetComponent<Text>().text = "+" + (10 + 5 * (count - 2));
            scoreList.Enqueue(scoreObj);
            // The matrix cell keeps the destroyed tile; after the wait below it compares equal to
            // null, which OnDropDown and IsEnded rely on.
            Destroy(obj);
            yield return new WaitForSeconds(0.07f);
        }
        // The flag must clear before adjustMatrix or the drop is skipped.
        isBeingDelete = false;
        adjustMatrix();
        CheckPass();

        for (int i = 0; i < count; i++)
        {
            var obj = scoreList.Dequeue();
            obj.SetActive(true);
            // After 0.5s each label moves to targetRect over 0.7s, then hides and plays
            // scoreEffect; the labels start 0.05s apart.
            obj.GetComponent<RectTransform>().DOLocalMove(targetRect, 0.7f).SetDelay(0.5f).OnComplete(() =>
            {
                obj.SetActive(false);
                scoreEffect.GetComponent<ParticleSystem>().Play();
            });
            yield return new WaitForSeconds(0.05f);
        }
        // Runs after OnDropDown has updated the matrix, so IsEnded checks the settled board.
        GameEnd();
    }
    #endregion

    /// <summary>
    /// 获取颜色
    /// </summary>
    /// <returns>The color.</returns>
    /// <param name="s">S.</param>
    Color GetColor(GameObject s)
    {
        // Maps a color index 0 to 4 to a fixed Color, and any other index to white.
        int index = s.GetComponent<Star>().color;
        Color color = new Color();

        switch (index)
        {
            case 0:
                color = Color.blue;
                break;
            case 1:
                color = Color.green;
                break;
            case 2:
                color = Color.yellow;
                break;
            case 3:
                color = new Color32(0x8A, 0x2B, 0xE2, 0xFF);
                break;
            case 4:
                color = Color.red;
                break;
            default:
                color = Color.white;
                break;
        }

        return color;
    }

    void ShowCombo5()
    {
        combo5.GetComponent<Animation>().Play();
    }
    void ShowCombo6()
    {
        combo6.GetComponent<Animation>().Play();
    }
    void ShowCombo7()
    {
        combo7.GetComponent<Animation>().Play();
    }
    void ShowCombo8()
    {
        combo8.GetComponent<Animation>().Play();
    }
    void ShowArrive()
    {
        arrive.GetComponent<Animation>().Play();
    }

    /// <summary>
    /// 关闭按钮
    /// </summary>
    public void BackToStartClicked()
    {
        backToStartPanel.SetActive(true);
    }
    public void BackToStartYes()
    {
        // Hides the confirmation and shows tipsPanel; the board stays as it is until restart or
        // resume is chosen.
        backToStartPanel.SetActive(false);
        tipsPanel.SetActive(true);
    }
    public void BackToStartNo()
    {
        backToStartPanel.SetActive(false);
    }

    /// <summary>
    /// 音效按钮
    /// </summary>
    public void SoundButtonClicked()
    {
        //音效开关控制
        playMusic = !playMusic;
        // Flips playMusic and starts or stops the AudioSource on Camera.main to match, without
        // restarting a clip that is already playing.
        AudioSource audioSource = Camera.main.GetComponent<AudioSource>();
        if (playMusic)
        {
            if (!audioSource.isPlaying)
            {
                audioSource.Play();
            }
        }
        else
        {
            if (audioSource.isPlaying)
            {
                audioSource.Stop();
            }
        }
    }

    //点击模式转换
    enum emClickMode
    {
        oneClick, twoClick
    }
    emClickMode clickMode = emClickMode.oneClick;
    public void ClickModeClicked(GameObject gb)
    {
        // A toggle that is on means oneClick; off means twoClick.
        if (gb.GetComponent<Toggle>().isOn)
        {
            clickMode = emClickMode.oneClick;
        }
        else
        {
            clickMode = emClickMode.twoClick;
        }
    }


    //切换关卡,设置状态
    enum emGameState
    {
        GameReady, GamePlay, GameEnd, GameOver
    }
    emGameState gameState = emGameState.GameReady;

    private void SetLevelInfo(int level)
    {
        slider.value = 0;
        levelText.text = "关卡   " + level;
        // The target grows by 850 per level: level 1 needs 800, level 2 needs 1650, level 3 needs
        // 2500, all measured against the total SCORE, which NextLevel does not reset.
        passNeedScore = 800 * level + 50 * (level - 1);
        tarScoreText.text = "目标   " + passNeedScore;
        curScoreText.text = ApplicationData.Instance.SCORE.ToString();
        hasShowSuccess = false;
    }

    /// <summary>
    /// 游戏结束时的stars消除效果
    /// </summary>
    void RewardShow()
    {
        // StartCoroutine runs DeleteLeaveStar up to its first wait before returning, and CheckPass
        // runs after that.
        StartCoroutine(DeleteLeaveStar());
        
        CheckPass();
    }
    IEnumerator DeleteLeaveStar()
    {
        int count = leaveStarList.Count;
        // Removes the tiles left with no move, 0.08s apart. Then the level advances if the target
        // was met, otherwise the game is over. Taps are ignored until the last one is removed.
        isBeingDelete = true;
        for (int i = count - 1; i >= 0; i--)
        {
            GameObject gb = (GameObject)leaveStarList[i];
            int starColor = gb.GetComponent<Star>().color;
            GameObject effect = Instantiate(starEffectPrefab[starColor], this.gridTrans);
            effect.GetComponent<RectTransform>().localPosition = gb.transform.localPosition;
            ParticleSystem effectParticle = effect.transform.GetComponent<ParticleSystem>();
            Destroy(gb);
            yield return new WaitForSeconds(0.08f);
        }
        isBeingDelete = false;

        // When bIsPass is false only gameState changes, and the emptied board stays as it is.
        if (bIsPass)
        {
            gameState = emGameState.GameEnd;
            NextLevel();
        }
        else
        {
            gameState = emGameState.GameOver;
        }
    }

    //游戏结束当游戏棋盘为空时
    void GameEnd()
    {
        if (IsEnded())
        {
            
            RewardShow();
        }
    }

    void NextLevel()
    {
        // The new level is saved before SetLevelInfo reads it, so a later resume continues from
        // here.
        ApplicationData.Instance.CURRENT_LEVEL += 1;
        SetLevelInfo(ApplicationData.Instance.CURRENT_LEVEL);
        bIsPass = false;
        GameStart();
    }

    public void InitInfo()
    {
        // New containers replace the old ones; the tiles themselves are destroyed by GameStart.
        selectedList = new Queue<GameObject>();

        starsMatrix = new GameObject[rowNum, colNum];

        isBeingDelete = false;
        bIsPass = false;
        
        leaveStarList = new ArrayList();
    }
    private void OnDropDown()
    {
        // First pass, one i at a time: scanning j from top to bottom, each empty cell starts a run
        // of empties counted upward, and every tile above the run moves down by its length.
        // Repeating this down the column packs its tiles from j = 0 up; e.g. with j = 3 and 4
        // empty, the tile at j = 5 ends at 3.
        for (int i = 0; i <= rowNum - 1; i++)
        {
            for (int j = colNum - 1; j >= 0; j--)
            {
                if (starsMatrix[i, j] == null)
                {
                    int next_j = j;
                    int numNull = 0;
                    //计算出空值糖果的数量
                    while (starsMatrix[i, next_j] == null)
                    {
                        ++numNull;
                        ++next_j;
                        if (next_j > (colNum - 1))
                        {
                            break;
                        }
                    }
                    
                    // Moves each tile above the run down by numNull, updating its indexes and
                    // desPosition before updatePosition tweens it there.
                    for (int m = j + numNull; m <= colNum - 1; m++)
                    {
                        if (starsMatrix[i, m] != null)
                        {
                            
                            starsMatrix[i, m-numNull] = starsMatrix[i,m];
                            var needDown = starsMatrix[i,m];
                            needDown.GetComponent<Star>().setIndex_ij(i, m - numNull);
                            needDown.GetComponent<Star>().desPosition = getPositionByIndex(m - numNull, i);
                            needDown.GetComponent<Star>().updatePosition();
                            starsMatrix[i, m] = null;
                        }
                    }
                }
            }
        }
        // Second pass: a column whose bottom cell is empty is wholly empty after the first pass,
        // so the run of empty columns from i is counted and every later column shifts left by its
        // length, keeping the remaining columns side by side from i = 0.
        for (int i = 0; i < colNum; i++)
        {
            if (starsMatrix[i, 0] == null)
            {
                int next_i = i;
                int numNull = 0;
                while (starsMatrix[next_i, 0] == null)
                {
                    ++numNull;
                    ++next_i;
                    if (next_i > (colNum - 1))
                        break;
                }

                for (int j = i + numNull; j < colNum; j++)
                {
                    for (int n = 0; n < rowNum; n++)
                    {
                        if (starsMatrix[j, n] != null)
                        {
                            starsMatrix[j-numNull, n] = starsMatrix[j, n];
                            var needRove = starsMatrix[j - numNull, n];
                            needRove.GetComponent<Star>().setIndex_ij(j - numNull, n);
                            needRove.GetComponent<Star>().desPosition = getPositionByIndex(n, j - numNull);
                            needRove.GetComponent<Star>().updatePosition();
                            starsMatrix[j, n] = null;
                        }
                    }
                }
            }
        }
    }
}
