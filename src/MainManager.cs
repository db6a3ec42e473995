/*
 * Runs one round of a 4x4 tile-merging game. InitGame builds the background blocks and spawns the
 * first tiles. Update turns arrow keys or a mouse drag into one of four move coroutines, and each
 * coroutine slides the tiles, merges them, slides again and then spawns a tile. NumbersGrid and
 * the static TOTAL_COUNT hold the board and must change together whenever a tile is created, moved
 * or destroyed. Each merge adds score, pushes it to PlayerData and the score counter, and calls
 * CheckIfWin, which compares the new value with the target for the current set. WIN and GAMEOVER
 * clear the game flags, destroy the board and tell the stat object the result.
 */
using UnityEngine;
using System.Collections;

public class MainManager : MonoBehaviour {

    public OpenUrl lineURL;

    /// <summary>
    /// Shows the texture of the highest tile value reached in this game, as set by
    /// UpdateCurrentGameAvatar.
    /// </summary>
    public MeshRenderer _currentResoultAvatar;

    public static float TOTAL_LERP_DURATION = 0.4f;
    /// <summary>
    /// Wait times used by the move coroutines: STEP_PAUSE_DURATION comes after the second slide,
    /// and SPAWN comes after a new tile appears and before CONTROLS is set again.
    /// </summary>
    public static float STEP_PAUSE_DURATION = 0.1f;
    public static float STEP_DURATION = 0.17f;
    public static float SPAWN = 0.3f;
    /// <summary>
    /// Number of cells on the 4x4 board. A spawn attempted while TOTAL_COUNT is at or above it ends
    /// the game.
    /// </summary>
    public static int MAX_COUNT = 16;
    /// <summary>
    /// Set by InitGame and cleared by WIN and GAMEOVER. The three reset methods destroy board
    /// objects only while it is true.
    /// </summary>
    public static bool GameWasStarted = false;

    /// <summary>
    /// Highest tile value whose texture is shown. It starts at 1, so the first tile created with
    /// any value of 2 or more sets the texture.
    /// </summary>
    public int _curent_avatar = 1;
    /// <summary>
    /// Raised by SetMaterial to the largest tile value it has been asked for. The merge methods
    /// declare a local of the same name, which hides this field inside them.
    /// </summary>
    public int avatar = 2;

    public GameObject stat;
    public GameObject bestScorePopup;
    public TextMesh bestScorePopupText;


    public GameObject FX;
    public GameObject gameArea;

    /// <summary>
    /// One background block per cell, built in InitGame and indexed the same way as NumbersGrid.
    /// </summary>
    public GameObject[,] baseGrid = new GameObject[4, 4];
    /// <summary>
    /// The tile or rock in each cell, or null when the cell is empty. The first index is the column
    /// (0 is left) and the second is the row (0 is bottom). The world position is (x - 1.5, y), so
    /// the columns sit at -1.5 to 1.5.
    /// </summary>
    public Numb[,] NumbersGrid = new Numb[4, 4];
    public GameObject p_win;
    public GameObject p_lose;
    /// <summary>
    /// True while a round is running. Update, the merge tests and both spawn methods check it, so
    /// clearing it stops input, further merges and spawning.
    /// </summary>
    public static bool INGAME = false;
    /// <summary>
    /// Indexed by tile value: index k holds the material for value 2^(k+1), so 2 maps to 0 and 2048
    /// maps to 10. SetMaterial needs at least 11 entries.
    /// </summary>
    public Material[] mergeMaterials;
    public int score = 0;
    public MeshRenderer aavl;
    public TextMesh aavlText;
    
    /// <summary>
    /// Text shown in the name field of the high-score box drawn by OnGUI.
    /// </summary>
    private string _name = "Your name";

    public ScoreCounterUpdate gui_score;
    public GameObject _blockEmpty;
    public GameObject _blockNumber;

    /// <summary>
    /// Vector3.zero means no drag is being tracked. GetSwipe sets the start on mouse-down and
    /// resets it to zero once a move has been started.
    /// </summary>
    private Vector3 swipeStart = Vector3.zero;
    private Vector3 swipeMove = Vector3.zero;

    /// <summary>
    /// True only while no move coroutine is running. Each coroutine clears it at its first step and
    /// sets it again at its end.
    /// </summary>
    public static bool CONTROLS = false;
    /// <summary>
    /// Count of occupied cells, rocks included. Every spawn and every CreateNewElement adds one,
    /// and each tile destroyed in a merge subtracts one, so a merge lowers it by one overall.
    /// </summary>
    public static int TOTAL_COUNT = 0;
    public PlayerData player;
    /// <summary>
    /// Cleared by ContinueGame and InitGame. While it is set, Update ignores input.
    /// </summary>
    public static bool PAUSE = false;

    public GUISkin skin;

    /// <summary>
    /// While true, OnGUI draws the new-high-score box. CheckBestScore sets it and the box's buttons
    /// clear it.
    /// </summary>
    private bool _putYourName = false;

    /// <summary>
    /// Set by any slide or merge during a move. The coroutine spawns a new tile only if it was set,
    /// or if the board is full.
    /// </summary>
    public bool wasMoved = false;
    public AudioClip[] popSounds; 

    /// <summary>
    /// Progress level shown as "count/target" by CheckIfWin. Starting from 1, SetMaterial raises it
    /// by one each time the next higher value appears in order.
    /// </summary>
    public int progres_count = 1;
    public TextMesh progres;
    /// <summary>
    /// Largest pre-merge value merged this game. It is reset to 0 in InitGame.
    /// </summary>
    private int maxScoreValue = 0;

    /// <summary>
    /// Its clip is chosen per set in InitGame. It plays only when CheckNewScoreMerge sees a new
    /// highest merge.
    /// </summary>
    public AudioSource soundMerge;
    public AudioSource soundPop;

    /// <summary>
    /// Material given to rock cells, which cannot merge.
    /// </summary>
    public Material rockMesh;

    /// <summary>
    /// Swaps the shown texture only when the value beats the one already shown. For example, after
    /// 16 is shown, an 8 changes nothing and a 32 replaces it.
    /// </summary>
    public void UpdateCurrentGameAvatar(int nr, Texture tex)
    {
        if (nr > _curent_avatar)
        {
            _curent_avatar = nr;
            _currentResoultAvatar.material.mainTexture = tex;
        }
    }



    /// <summary>
    /// Immediate-mode GUI for the high-score prompt. It is drawn every GUI pass while _putYourName
    /// is true.
    /// </summary>
    void OnGUI()
    {
        if (_putYourName)
        {
            GUI.skin = skin;
            // The sizes use integer division of the screen size. On an 800x600 screen the box sits
            // at (200, 225) and is 400 by 150, centred on the screen.
            GUI.Box(new Rect(Screen.width / 2 - Screen.width /4, Screen.height / 2 - Screen.height/8, Screen.width/2, Screen.height /4), "new global High score!");
            _name = GUI.TextField(new Rect(Screen.width / 2 - Screen.width / 6, Screen.height / 2 - Screen.height / 20, Screen.width / 2 - Screen.width/6, 50), _name);
            if (GUI.Button(new Rect(Screen.width / 2 - Screen.width / 6, Screen.height / 2 - Screen.height / 8 + Screen.height / 6, Screen.width / 6, Screen.height / 16), "Save"))
            {                
                // Here both Save and Cancel only clear the flag, which hides the box on the next
                // GUI pass.
                _putYourName = false;
            }
            if (GUI.Button(new Rect(Screen.width / 2, Screen.height / 2 - Screen.height / 8 + Screen.height / 6, Screen.width / 6, Screen.height / 16), "Cancel"))
            {
                _putYourName = false;
            }
        }

    }


    /// <summary>
    /// Maps a tile value to its material (value 2^(k+1) to index k). It also keeps the avatar field
    /// and progres_count up to date, and any value outside 2 to 2048 falls back to the first
    /// material.
    /// </summary>
    private Material SetMaterial(int nr)
    { 
        switch (nr)
        {
            case 2:
                if(avatar < 2){
                    avatar = nr;
                }
                return mergeMaterials[0];
            case 4:
                if (avatar < 4)
                {
                    avatar = nr;
                }
                // progres_count advances only when it equals the level of this value, so progress
                // must come in order. Starting at 1, a first 4 makes it 2, and a later 8 then
                // makes it 3. A 16 seen before any 8 leaves it unchanged.
                if (progres_count == 1)
                {
                    progres_count += 1;

                }
                return mergeMaterials[1];
            case 8:
                if (avatar < 8)
                {
                    avatar = nr;
                }
                if (progres_count == 2)
                {
                    progres_count += 1;                    
                }
                return mergeMaterials[2];
            case 16:
                if (avatar < 16)
                {
                    avatar = nr;
                }
                if (progres_count == 3)
                {
                    progres_count += 1; 
                }
                return mergeMaterials[3];
            case 32:
                if (avatar < 32)
                {
                    avatar = nr;
                }
                if (progres_count == 4)
                {
                    progres_count += 1; 
                }
                return mergeMaterials[4];
            case 64:
                if (avatar < 64)
                {
                    avatar = nr;
                }
                if (progres_count == 5)
                {
                    progres_count += 1; 
                }
                return mergeMaterials[5];
            case 128:
                if (avatar < 128)
                {
                    avatar = nr;
                }
                if (progres_count == 6)
                {
                    progres_count += 1; 
                }
                return mergeMaterials[6];
            case 256:
                if (avatar < 256)
                {
                    avatar = nr;
                }
                if (progres_count == 7)
                {
                    progres_count += 1;
                }
                return mergeMaterials[7];
            case 512:
                if (avatar < 512)
                {
                    avatar = nr;
                }
                if (progres_count == 8)
                {
                    progres_count += 1;
                }
                return mergeMaterials[8];
            case 1024:
                if (avatar < 1024)
                {
                    avatar = nr;
                }
                if (progres_count == 9)
                {
                    progres_count += 1;
                }
                return mergeMaterials[9];
            case 2048:
                if (avatar < 2048)
                {
                    avatar = nr;
                }
                if (progres_count == 10)
                {
                    progres_count += 1;
                }
                return mergeMaterials[10];
        }
        // Reached for values not in the switch, such as a rock's -1, and leaves both counters
        // unchanged.
        return mergeMaterials[0];
    }
    /// <summary>
    /// Ends a round as won. Called by CheckIfWin during a merge, after which INGAME being false
    /// stops the rest of that move's merges and spawns.
    /// </summary>
    public void WIN()
    {
        // Only logs when PlayerData reports a higher set than the current one; the steps below run
        // either way.
        if (player.GetMaxSet() > player.GetCurrentSet())
        {
            Debug.Log("WYGRALES ALE MASZ NOWY SET@!");

        }
        // Runs before GameWasStarted is cleared, because PreapareToReset destroys the board only
        // while that flag is still true.
        PreapareToReset();

        INGAME = false;
        GameWasStarted = false;

        // Taken by CheckBestScore below, which asks PlayerData whether the score is a new best.
        SendMessage("CheckBestScore");
        // The stat object is told about the result after the board is destroyed and the best score
        // is checked.
        stat.SendMessage("ActivateWin");

    }
    /// <summary>
    /// Shows the score popup and the name box only when PlayerData reports that the score was saved
    /// as a new best.
    /// </summary>
    void CheckBestScore()
    {
        if (player.SaveBestScore())
        {
            bestScorePopupText.text = score.ToString();
            bestScorePopup.SetActive(true);
            _putYourName = true;
        }
    }
    /// <summary>
    /// Ends a round as lost, in the same order as WIN. It is reached from the spawn methods or
    /// CreateNewElement when the board is full.
    /// </summary>
    public void GAMEOVER()
    {
        PreapareToReset();

        INGAME = false;
        GameWasStarted = false;
        SendMessage("CheckBestScore");


        stat.SendMessage("ActivateLose");
    }

    /// <summary>
    /// Resumes input. Update checks PAUSE before reading keys or swipes.
    /// </summary>
    public void ContinueGame()
    {
        Debug.Log("--CONTINUE");
        PAUSE = false;
    }

    /// <summary>
    /// Destroys every tile and background block if a round has been started. The grid arrays keep
    /// their references, and InitGame clears NumbersGrid itself before reuse.
    /// </summary>
    public void RestartGame()
    {
        Debug.Log("--RestartGame");
        if (GameWasStarted)
        {
            Debug.Log("Game was Started - destroyAll");
            foreach (Numb nr in NumbersGrid)
            {
                if (nr != null)
                {
                    Destroy(nr.gameObject);
                }
            }

            foreach (GameObject block in baseGrid)
            {
                if (block != null)
                {
                    Destroy(block.gameObject);
                }
            }
        }
    }
    /// <summary>
    /// Same board teardown as RestartGame, used by WIN and GAMEOVER before they clear the game
    /// flags.
    /// </summary>
    public void PreapareToReset()
    {

        if (GameWasStarted)
        {
            foreach (Numb nr in NumbersGrid)
            {
                if (nr != null)
                {
                    Destroy(nr.gameObject);
                }
            }

            foreach (GameObject block in baseGrid)
            {
                if (block != null)
                {
                    Destroy(block.gameObject);
                }
            }
        }
    }
    /// <summary>
    /// Zeroes the score, then tears down the board the same way as RestartGame.
    /// </summary>
    public void ResetCurrentGame()
    {
        score = 0;
        

        if (GameWasStarted)
        {
               foreach (Numb nr in NumbersGrid)
                {
                    if (nr != null)
                    {
                        Destroy(nr.gameObject);
                    }
                }

                foreach (GameObject block in baseGrid)
                {
                    if (block != null)
                    {
                       Destroy(block.gameObject);
                    }
                }
        }
    }

    /// <summary>
    /// Starts a new round: it resets counters and flags, removes the old board, builds 16 empty
    /// blocks, spawns the opening tiles through Init and picks the merge sound for the current set.
    /// </summary>
    public void InitGame()
    {
        maxScoreValue = 0;
        // Runs first so that GetCurrentSet, used by CheckIfWin, Init and the sound switch below,
        // reflects the latest set.
        player.CheckLatestSet();
        progres_count = 1;
        // With number 1 the doubled value is 2, which matches no win target, so this call only
        // writes the progress text, such as "1/5" for set 1.
        CheckIfWin(1);
        score = 0;
        PAUSE = false;
        CONTROLS = true;
        // Both flags must be true before Init runs, since SpawnMergeObject and SpawnRockObject do
        // nothing while INGAME is false.
        GameWasStarted = true;
        INGAME = true;
        // Tiles from an earlier game are removed before the new empty blocks are built. Destroy
        // only acts at the end of the frame, so their cells are emptied here for RandomPosition.
        foreach (Numb nr in NumbersGrid)
        {
            if (nr != null)
            {
                Destroy(nr.gameObject);
            }
        }
        System.Array.Clear(NumbersGrid, 0, NumbersGrid.Length);

        foreach (GameObject block in baseGrid)
        {
            if (block != null)
            {
                Destroy(block.gameObject);
            }
        }

        for (int i = 0; i < 4; i++)
        {
            // Rows are filled from the top down in each column. Each block is named "column  row"
            // with two spaces.
            for (int j = 3; j > -1; j--)
            {
                // Blocks sit at z 0 and tiles at z -1, so the tiles are drawn on the separate
                // layer in front of the grid.
                baseGrid[i, j] = Instantiate(_blockEmpty, new Vector3(i - 1.5f, j, 0f), Quaternion.identity) as GameObject;
                baseGrid[i, j].name = i.ToString() + "  " + j.ToString();
                baseGrid[i, j].transform.parent = gameArea.transform; 
            }
            
        }
        // Init also resets TOTAL_COUNT to 0, which matches the grid cleared above.
        Init();
        // Shows a zero score and a zero gain on the counter.
        gui_score.UpdateCounter(0, 0);

        int c_set = player.GetCurrentSet();

        // popSounds needs at least five clips, since set 3 uses index 4.
        soundPop.clip = popSounds[0];
        switch (c_set)
        { 
            case 1:
                soundMerge.clip = popSounds[1];
                break;
            case 2:
                soundMerge.clip = popSounds[2];
                break;
            case 3:
                soundMerge.clip = popSounds[4];
                break;
            case 4:
                soundMerge.clip = popSounds[0];
                break;
            case 5:
                soundMerge.clip = popSounds[1];
                break;
            case 6:
                soundMerge.clip = popSounds[1];
                break;
            case 7:
                soundMerge.clip = popSounds[3];
                break;
            case 8:
                soundMerge.clip = popSounds[2];
                break;
            case 9:
                soundMerge.clip = popSounds[2];
                break;
            case 10:
                soundMerge.clip = popSounds[1];
                break;
            case 11:
                soundMerge.clip = popSounds[0];
                break;
            case 12:
                soundMerge.clip = popSounds[2];
                break;
            case 13:
                soundMerge.clip = popSounds[1];
                break;
            case 14:
                soundMerge.clip = popSounds[1];
                break;
            case 15:
                soundMerge.clip = popSounds[3];
                break;
            case 16:
                soundMerge.clip = popSounds[1];
                break;
            case 17:
                soundMerge.clip = popSounds[0];
                break;
            case 18:
                soundMerge.clip = popSounds[2];
                break;
            case 19:
                soundMerge.clip = popSounds[2];
                break;
            default:
                soundMerge.clip = popSounds[0];
                break;
        }
        
    }
    IEnumerator IE_MoveUp()
    {
        // Sequence: slide, merge, slide again to close gaps left by merges, then spawn one tile
        // if something slid or merged; on a full board the spawn is tried too, and ends the game.
        // CONTROLS stays false until the end, so Update starts no new move meanwhile.
        wasMoved = false;
        CONTROLS = false;
        MoveUp();
        // STEP_DURATION gives the first slide time to play before merging.
        yield return new WaitForSeconds(STEP_DURATION);
        MergeUP();
        MoveUp();
        yield return new WaitForSeconds(STEP_PAUSE_DURATION);
        if (wasMoved || TOTAL_COUNT >= MAX_COUNT)
        {
            SpawnMergeObject();
            yield return new WaitForSeconds(SPAWN);
        }


        CONTROLS = true;
    }
    /// <summary>
    /// Same sequence as IE_MoveUp, with tiles moving toward row 0.
    /// </summary>
    IEnumerator IE_MoveDown()
    {
        wasMoved = false;
        CONTROLS = false;
        MoveDown();
        yield return new WaitForSeconds(STEP_DURATION);
        MergeDOWN();
        MoveDown();
        yield return new WaitForSeconds(STEP_PAUSE_DURATION);
        if (wasMoved || TOTAL_COUNT >= MAX_COUNT)
        {
            SpawnMergeObject();
            yield return new WaitForSeconds(SPAWN);
        }

        CONTROLS = true;
    }
    /// <summary>
    /// Same sequence as IE_MoveUp, with tiles moving toward column 0.
    /// </summary>
    IEnumerator IE_MoveLeft()
    {
        wasMoved = false;
        CONTROLS = false;
        MoveLeft();
        yield return new WaitForSeconds(STEP_DURATION);
        MergeLEFT();
        MoveLeft();
        yield return new WaitForSeconds(STEP_PAUSE_DURATION);
        if (wasMoved || TOTAL_COUNT >= MAX_COUNT)
        {
            SpawnMergeObject();
            yield return new WaitForSeconds(SPAWN);
        }

        CONTROLS = true;
    }
    /// <summary>
    /// Same sequence as IE_MoveUp, with tiles moving toward column 3.
    /// </summary>
    IEnumerator IE_MoveRight()
    {
        wasMoved = false;
        CONTROLS = false;
        MoveRight();
        yield return new WaitForSeconds(STEP_DURATION);
        MergeRIGHT();
        MoveRight();
        yield return new WaitForSeconds(STEP_PAUSE_DURATION);
        if (wasMoved || TOTAL_COUNT >= MAX_COUNT)
        {
            SpawnMergeObject();
            yield return new WaitForSeconds(SPAWN);
        }
        CONTROLS = true;
    }
    /// <summary>
    /// Unlike Update, these entry points start a move without checking CONTROLS, INGAME or PAUSE.
    /// </summary>
    public void Left()
    {
        StartCoroutine("IE_MoveLeft");
    }
    public void Right()
    {
        StartCoroutine("IE_MoveRight");
    }
    public void Up()
    {
        StartCoroutine("IE_MoveUp");
    }
    public void Down()
    {
        StartCoroutine("IE_MoveDown");
    }
    /// <summary>
    /// Turns a mouse drag into one move. The move follows the drag's larger axis once the drag is
    /// more than 60 pixels long, and it can fire while the button is still held.
    /// </summary>
    void GetSwipe()
    {

        if (Input.GetMouseButtonDown(0))
        {
            swipeStart = Input.mousePosition;
        }

        if (Input.GetMouseButton(0) && swipeStart != Vector3.zero)
        {
            swipeMove = Input.mousePosition;

            Vector3 delta = swipeMove - swipeStart;
            // For example, a drag of (70, -20) is about 72.8 pixels long, and since |70| > |20|
            // and x > 0 it starts IE_MoveRight. A drag of (30, 40) is exactly 50 pixels and does
            // nothing yet.
            if (Vector3.Distance(swipeStart, swipeMove) > 60f)
            {
                if (Mathf.Abs(delta.x) > Mathf.Abs(delta.y))
                {
                    if (delta.x > 0)
                    {
                        // Zeroing the start ends tracking, so one drag triggers a single move
                        // until the button is pressed again.
                        swipeStart = Vector3.zero;
                        swipeMove = Vector3.zero;
                        StartCoroutine("IE_MoveRight");
                    }
                    else
                    {
                        swipeStart = Vector3.zero;
                        swipeMove = Vector3.zero;
                        StartCoroutine("IE_MoveLeft");
                    }
                }
                else
                {
                    if (delta.y > 0)
                    {
                        swipeStart = Vector3.zero;
                        swipeMove = Vector3.zero;
                        StartCoroutine("IE_MoveUp");
                    }
                    else
                    {
                        swipeStart = Vector3.zero;
                        swipeMove = Vector3.zero;
                        StartCoroutine("IE_MoveDown");
                    }
                }
            }
        }
    }

    /// <summary>
    /// Reads input only while a round runs, no move is in progress and the game is not paused.
    /// </summary>
    void Update()
    {

        if (CONTROLS && INGAME && !PAUSE)
        {
            GetSwipe();
            // The else-if chain starts at most one arrow-key move per frame, and up takes priority
            // over down, left and right.
            if (Input.GetKeyDown(KeyCode.UpArrow) )
            {
                StartCoroutine("IE_MoveUp");
            }
            else if (Input.GetKeyDown(KeyCode.DownArrow) )
            {
                StartCoroutine("IE_MoveDown");
            }
            else if (Input.GetKeyDown(KeyCode.LeftArrow))
            {
                StartCoroutine("IE_MoveLeft");
            }
            else if (Input.GetKeyDown(KeyCode.RightArrow))
            {
                StartCoroutine("IE_MoveRight");
            } 
        }
    }

    /// <summary>
    /// Writes the progress text and calls WIN when the merged value (twice the number passed in)
    /// equals the set's target. The target is 32 for sets 1-4, 64 for sets 5-8, 128 for sets 9-12,
    /// 256 for sets 13-15, 512 for sets 16-18, and 1024 for set 19 or any other set.
    /// </summary>
    void CheckIfWin(int number)
    {
        switch (player.GetCurrentSet())
        {
            case 1:
                // Called after the merged tile's material is set, so progres_count already
                // includes the new value. For set 1, merging two 16s makes a 32, which raises the
                // count to 5, shows "5/5" and wins.
                progres.text = progres_count.ToString() + "/5";                
                if (number * 2 == 32)
                {
                    WIN();
                }
                break;
            case 2:
                progres.text = progres_count.ToString() + "/5";
                if (number * 2 == 32)
                {
                    WIN();
                }
                break;
            case 3:
                progres.text = progres_count.ToString() + "/5";
                if (number * 2 == 32)
                {
                    WIN();
                }
                break;
            case 4:
                progres.text = progres_count.ToString() + "/5";
                if (number * 2 == 32)
                {
                    WIN();
                }
                break;
            case 5:
                progres.text = progres_count.ToString() + "/6";
                if (number * 2 == 64)
                {
                    WIN();
                }
                break;
            case 6:
                progres.text = progres_count.ToString() + "/6";
                if (number * 2 == 64)
                {
                    WIN();
                }
                break;
            case 7:
                progres.text = progres_count.ToString() + "/6";
                if (number * 2 == 64)
                {
                    WIN();
                }
                break;
            case 8:
                progres.text = progres_count.ToString() + "/6";
                if (number * 2 == 64)
                {
                    WIN();
                }
                break;
            case 9:
                progres.text = progres_count.ToString() + "/7";
                if (number * 2 == 128)
                {
                    WIN();
                }
                break;
            case 10:
                progres.text = progres_count.ToString() + "/7";
                if (number * 2 == 128)
                {
                    WIN();
                }
                break;
            case 11:
                progres.text = progres_count.ToString() + "/7";
                if (number * 2 == 128)
                {
                    WIN();
                }
                break;
            case 12:
                progres.text = progres_count.ToString() + "/7";
                if (number * 2 == 128)
                {
                    WIN();
                }
                break;
            case 13:
                progres.text = progres_count.ToString() + "/8";
                if (number * 2 == 256)
                {
                    WIN();
                }
                break;
            case 14:
                progres.text = progres_count.ToString() + "/8";
                if (number * 2 == 256)
                {
                    WIN();
                }
                break;
            case 15:
                progres.text = progres_count.ToString() + "/8";
                if (number * 2 == 256)
                {
                    WIN();
                }
                break;
            case 16:
                progres.text = progres_count.ToString() + "/9";
                if (number * 2 == 512)
                {
                    WIN();
                }
                break;
            case 17:
                progres.text = progres_count.ToString() + "/9";
                if (number * 2 == 512)
                {
                    WIN();
                }
                break;
            case 18:
                progres.text = progres_count.ToString() + "/9";
                if (number * 2 == 512)
                {
                    WIN();
                }
                break;
            case 19:
                progres.text = progres_count.ToString() + "/10";
                if (number * 2 == 1024)
                {
                    WIN();
                }
                break;
            default:
                progres.text = progres_count.ToString() + "/10";
                if (number * 2 == 1024)
                {
                    WIN();
                }
                break;
        }
    }

    /// <summary>
    /// Plays the merge sound only for a value larger than any merged before in this game. For
    /// example, a first 2+2 plays it, a later 2+2 does not, and a 4+4 does.
    /// </summary>
    void CheckNewScoreMerge(int currentValue)
    {
        if (maxScoreValue < currentValue)
        {
            maxScoreValue = currentValue;
            soundMerge.Play();
        }
    }

    /// <summary>
    /// Merges equal neighbours in each column upward. The merged tile lands in the upper cell (j+1)
    /// and the lower cell is emptied.
    /// </summary>
    void MergeUP()
    {
        for (int i = 0; i < 4; i++)
        {
            for (int j = 2; j > -1; j--)
            {
                // The Unity object-to-bool conversion is false for empty cells and for destroyed
                // tiles.
                if (NumbersGrid[i, j] && NumbersGrid[i, j+1])
                {                
                    int number = NumbersGrid[i, j].number;
                    // The new tile's avatar is the lower tile's avatar plus one.
                    int avatar = NumbersGrid[i, j].avatar;
                    
                    // The number > 0 test keeps rocks, which carry -1, from merging with each
                    // other. INGAME stops the move's other merges once one has won the set.
                    if (number == NumbersGrid[i, j + 1].number && number > 0 && INGAME)
                    {
                        CheckNewScoreMerge(number);
                        if (!soundPop.isPlaying)
                        {
                            soundPop.Play();
                        }
                        wasMoved = true;
                        // The effect spawns at the destination cell, offset by -1 on z, and
                        // receives the points gained.
                        GameObject FXTemp = Instantiate(FX, NumbersGrid[i, j + 1].gameObject.transform.position - new Vector3(0,0,1f), Quaternion.identity) as GameObject;
                        FXTemp.SendMessage("Init", (int)((number * 10) * PlayerData.player_score_multipler));
                        Destroy(NumbersGrid[i, j + 1].gameObject);
                        TOTAL_COUNT--;
                        NumbersGrid[i, j + 1] = null;
                        // The tile is created at the lower cell's position and then sent to j+1 by
                        // MoveTo, so it animates into place. If CreateNewElement returned null
                        // here, the next line would fail.
                        NumbersGrid[i, j + 1] = CreateNewElement(i, j, number * 2,avatar + 1);
                        NumbersGrid[i, j + 1].transform.parent = gameArea.transform;
                        // Points are the pre-merge value times 10 times the multiplier, truncated
                        // to an int. Two 8s with a multiplier of 1.5 give 120.
                        score += (int)((number * 10) * PlayerData.player_score_multipler);
                        player.UpdateScore(score);
                        // Receives the pre-merge value, which CheckIfWin doubles before comparing
                        // it with the target.
                        CheckIfWin(number);
                        gui_score.UpdateCounter(score, (int)((number * 10) * PlayerData.player_score_multipler));                        
                        NumbersGrid[i, j + 1].MoveTo(i - 1.5f, j + 1);
                        Destroy(NumbersGrid[i, j].gameObject);
                        TOTAL_COUNT--;
                        NumbersGrid[i, j] = null;
                        // The scan starts at the side the tiles move to, so the nearest pair merges
                        // first. This step, plus the loop's own, skips the cell just emptied, and
                        // a merged tile cannot merge again in the same move. A column of 2,2,2,2
                        // becomes two 4s, not one 8.
                        j--;
                    }
                }
            }
        }
    }

    /// <summary>
    /// Merges equal neighbours in each column downward, scanning from row 1 up. The merged tile
    /// lands in the lower cell (j-1).
    /// </summary>
    void MergeDOWN()
    {
        for (int i = 0; i < 4; i++)
        {
            for (int j = 1; j < 4; j++)
            {
                if (NumbersGrid[i, j] && NumbersGrid[i, j-1])
                {
                    int number = NumbersGrid[i, j].number;
                    int avatar = NumbersGrid[i, j].avatar;
                    if (number == NumbersGrid[i, j - 1].number && number > 0 && INGAME)
                    {
                        CheckNewScoreMerge(number);
                        if (!soundPop.isPlaying)
                        {
                            soundPop.Play();
                        }
                        wasMoved = true;
                        GameObject FXTemp = Instantiate(FX, NumbersGrid[i, j - 1].gameObject.transform.position - new Vector3(0, 0, 1f), Quaternion.identity) as GameObject;
                        FXTemp.SendMessage("Init", (int)((number * 10) * PlayerData.player_score_multipler));
                        Destroy(NumbersGrid[i, j - 1].gameObject);
                        TOTAL_COUNT--;
                        NumbersGrid[i, j - 1] = null;
                        // Created at row j and sent to row j-1 by MoveTo below.
                        NumbersGrid[i, j - 1] = CreateNewElement(i, j, number * 2, avatar + 1);
                        NumbersGrid[i, j - 1].transform.parent = gameArea.transform;
                        score += (int)((number * 10) * PlayerData.player_score_multipler);
                        player.UpdateScore(score);                      
                        CheckIfWin(number);
                        gui_score.UpdateCounter(score, (int)((number * 10) * PlayerData.player_score_multipler));                        
                        NumbersGrid[i, j - 1].MoveTo(i - 1.5f, j - 1);
                        Destroy(NumbersGrid[i, j].gameObject);
                        TOTAL_COUNT--;
                        NumbersGrid[i, j] = null;
                        // Skips the cell just emptied, as in MergeUP.
                        j++;
                    }
                }
            }
        }
    }

    /// <summary>
    /// Merges equal neighbours in each row leftward, scanning from column 1 right. The merged tile
    /// lands in column i-1.
    /// </summary>
    void MergeLEFT()
    {
        for (int j = 0; j < 4; j++)
        {
            for (int i = 1; i < 4; i++)
            {
                if (NumbersGrid[i, j] && NumbersGrid[i - 1, j])
                {
                    int number = NumbersGrid[i, j].number;
                    int avatar = NumbersGrid[i, j].avatar;
                    if (number == NumbersGrid[i - 1, j].number && number > 0 && INGAME)
                    {
                        CheckNewScoreMerge(number);
                        if (!soundPop.isPlaying)
                        {
                            soundPop.Play();
                        }
                        GameObject FXTemp = Instantiate(FX, NumbersGrid[i - 1, j].gameObject.transform.position - new Vector3(0, 0, 1f), Quaternion.identity) as GameObject;
                        FXTemp.SendMessage("Init", (int)((number * 10) * PlayerData.player_score_multipler));
                        wasMoved = true;
                        Destroy(NumbersGrid[i - 1, j].gameObject);
                        TOTAL_COUNT--;
                        NumbersGrid[i - 1, j] = null;
                        NumbersGrid[i - 1, j] = CreateNewElement(i, j, number * 2, avatar + 1);
                        NumbersGrid[i - 1, j].transform.parent = gameArea.transform;
                        score += (int)((number * 10) * PlayerData.player_score_multipler);
                        player.UpdateScore(score);
                        CheckIfWin(number);
                        gui_score.UpdateCounter(score, (int)((number * 10) * PlayerData.player_score_multipler));
                        NumbersGrid[i - 1, j].MoveTo((i - 1) - 1.5f, j);
                        Destroy(NumbersGrid[i, j].gameObject);
                        TOTAL_COUNT--;
                        NumbersGrid[i, j] = null;
                        // Skips the cell just emptied, as in MergeUP.
                        i++;
                    }
                }
            }
        }
    }
    /// <summary>
    /// Merges equal neighbours in each row rightward, scanning from column 2 left. The merged tile
    /// lands in column i+1.
    /// </summary>
    void MergeRIGHT()
    {
        for (int j = 0; j < 4; j++)
        {
            for (int i = 2; i > -1; i--)
            {
                if (NumbersGrid[i, j] && NumbersGrid[i + 1, j])
                {
                    int number = NumbersGrid[i, j].number;
                    int avatar = NumbersGrid[i, j].avatar;
                    if (number == NumbersGrid[i + 1, j].number && number > 0 && INGAME)
                    {
                        CheckNewScoreMerge(number);
                        if (!soundPop.isPlaying)
                        {
                            soundPop.Play();
                        }
                        wasMoved = true;
                        GameObject FXTemp = Instantiate(FX, NumbersGrid[i + 1, j].gameObject.transform.position - new Vector3(0, 0, 1f), Quaternion.identity) as GameObject;
                        FXTemp.SendMessage("Init", (int)((number * 10) * PlayerData.player_score_multipler));
                        Destroy(NumbersGrid[i + 1, j].gameObject);
                        TOTAL_COUNT--;
                        NumbersGrid[i + 1, j] = null;
                        NumbersGrid[i + 1, j] = CreateNewElement(i, j, number * 2, avatar + 1);
                        NumbersGrid[i + 1, j].transform.parent = gameArea.transform;
                        score += (int)((number * 10) * PlayerData.player_score_multipler);
                        player.UpdateScore(score);
                        CheckIfWin(number);
                        gui_score.UpdateCounter(score, (int)((number * 10) * PlayerData.player_score_multipler));
                        NumbersGrid[i + 1, j].MoveTo((i + 1) - 1.5f, j);
                        Destroy(NumbersGrid[i, j].gameObject);
                        TOTAL_COUNT--;
                        NumbersGrid[i, j] = null;
                        // Skips the cell just emptied, as in MergeUP.
                        i--;
                    }
                }
            }
        }
    }

    /// <summary>
    /// Packs every column toward row 3. Rows are scanned from the top down, so the cells above each
    /// tile are already packed. For a column of 2 at row 0, empty row 1, 4 at row 2 and empty row
    /// 3, the 4 goes to row 3 and the 2 to row 2. Rocks move too.
    /// </summary>
    void MoveUp()
    {
        for (int i = 0; i < 4; i++)
        {
            for (int j = 3; j > -1; j--)
            {
                if (NumbersGrid[i, j] != null)
                {
                    // The first empty cell found from the top is the lowest free cell above the
                    // packed stack, and break stops at it.
                    for (int k = 3; k > j; k--)
                    {
                        if (NumbersGrid[i, k] == null)
                        {
                            wasMoved = true;
                            NumbersGrid[i, j].MoveTo(i - 1.5f, k);
                            NumbersGrid[i, k] = NumbersGrid[i, j];
                            NumbersGrid[i, j] = null;
                            // The slide sound on this object's own AudioSource plays at most once
                            // at a time, even when many tiles move.
                            if (!audio.isPlaying)
                            {
                                audio.Play();
                            }
                            break;
                        }

                    }
                }
            }
        }
    }
    /// <summary>
    /// Packs every column toward row 0. Row 0 cannot move lower, so the scan starts at row 1.
    /// </summary>
    void MoveDown()
    {
        for (int i = 0; i < 4; i++)
        {
            for (int j = 1; j < 4; j++)
            {
                if (NumbersGrid[i, j] != null)
                {
                    for (int k = 0; k < j; k++)
                    {
                        if (NumbersGrid[i, k] == null)
                        {
                            wasMoved = true;
                            NumbersGrid[i, j].MoveTo(i - 1.5f, k);
                            NumbersGrid[i, k] = NumbersGrid[i, j];
                            NumbersGrid[i, j] = null;
                            if (!audio.isPlaying)
                            {
                                audio.Play();
                            }
                            break;
                        }

                    }
                }
            }
        }
    }
    /// <summary>
    /// Packs every row toward column 0, scanning from column 1 and taking the leftmost free cell.
    /// </summary>
    void MoveLeft()
    {
        for (int j = 0; j < 4; j++)
        {
            for (int i = 1; i < 4; i++)
            {
                if (NumbersGrid[i, j] != null)
                {
                    for (int k = 0; k < i; k++)
                    {
                        if (NumbersGrid[k, j] == null)
                        {
                            wasMoved = true;
                            NumbersGrid[i, j].MoveTo((k) - 1.5f, j);
                            NumbersGrid[k, j] = NumbersGrid[i, j];
                            NumbersGrid[i, j] = null;
                            if (!audio.isPlaying)
                            {
                                audio.Play();
                            }
                            break;                          
                        }

                    }
                }
            }
        }
    }
    /// <summary>
    /// Packs every row toward column 3, scanning from column 2 and taking the rightmost free cell.
    /// </summary>
    void MoveRight()
    {
        for (int j = 0; j < 4; j++)
        {
            for (int i = 2; i > -1; i--)
            {
                if (NumbersGrid[i, j] != null)
                {
                    for (int k = 3; k > i; k--)
                    {
                            if (NumbersGrid[k, j] == null)
                            {
                                wasMoved = true;
                                NumbersGrid[i, j].MoveTo(k - 1.5f, j);
                                NumbersGrid[k, j] = NumbersGrid[i, j];
                                NumbersGrid[i, j] = null;
                                if (!audio.isPlaying)
                                {
                                    audio.Play();
                                }
                                break;
                            }

                    }
                }
            }
        }
    }

    /// <summary>
    /// Builds a merged tile at cell (x, y) with its value, material, avatar and text, and adds one
    /// to TOTAL_COUNT. It calls GAMEOVER and returns null instead if the count equals MAX_COUNT.
    /// </summary>
    Numb CreateNewElement(int x, int y, int number, int av)
    {
        // In the merge path, TOTAL_COUNT has just been lowered by one before this call.
        if (TOTAL_COUNT == MAX_COUNT)
        {//GAME OVER
            GAMEOVER();
            return null;
        }
        Numb newElement = (Instantiate(_blockNumber, new Vector3(x - 1.5f, y, -1f), Quaternion.identity) as GameObject).GetComponent<Numb>();
        // SetMaterial runs again two lines down for the texture. progres_count has already moved
        // past this value's level, so the second call does not advance it again.
        newElement.gameObject.renderer.material = SetMaterial(number);
        // Parented to gameArea's parent here. The merge methods then reparent the tile to gameArea
        // itself.
        newElement.gameObject.transform.parent = gameArea.transform.parent;
        newElement.avatar = av;
        player.CheckAvatar(av);
        TOTAL_COUNT++;
        UpdateCurrentGameAvatar(number, SetMaterial(number).mainTexture);
        newElement.number = number;
        newElement.UpdateText();
        return newElement;
    }

    /// <summary>
    /// Starts the board with two tiles, plus one rock in the sets listed below. TOTAL_COUNT is
    /// zeroed first so the spawn checks count from an empty board.
    /// </summary>
    void Init()
    {
        TOTAL_COUNT = 0;
        SpawnMergeObject();
        SpawnMergeObject();

        int set = player.GetCurrentSet();

        switch (set)
        {
            case 3:
            case 4:
            case 7:
            case 8:
            case 11:
            case 12:
            case 14:
            case 15:
            case 17:
            case 18:
                SpawnRockObject();
                break;
        }
    }

    /// <summary>
    /// Picks a random cell and retries by recursion until it finds an empty one. Callers first
    /// check that TOTAL_COUNT is below MAX_COUNT. With 15 cells filled, each try has a 1-in-16
    /// chance, so it takes about 16 tries on average.
    /// </summary>
    Vector2 RandomPosition()
    {
        Vector2 temp = new Vector2(Random.Range(0, 4), Random.Range(0, 4));
        if (NumbersGrid[(int)temp.x, (int)temp.y] != null)
        {// WYLOSUJ POLKO OD NOWA!
            temp = RandomPosition();
        }
        return temp;
    }

    /// <summary>
    /// Adds one tile to a random empty cell, or calls GAMEOVER when the board is full. It does
    /// nothing while INGAME is false.
    /// </summary>
    public void SpawnMergeObject()
    {
        if (INGAME)
        {
            if (TOTAL_COUNT >= MAX_COUNT)
            {
                GAMEOVER();
                return;
            }

            Vector2 pos = RandomPosition();
            // No number is set here, so the tile's value and material come from the prefab.
            NumbersGrid[(int)pos.x, (int)pos.y] = (Instantiate(_blockNumber, new Vector3(pos.x - 1.5f, pos.y, -1f), Quaternion.identity) as GameObject).GetComponent<Numb>();
            NumbersGrid[(int)pos.x, (int)pos.y].transform.parent = gameArea.transform;
            NumbersGrid[(int)pos.x, (int)pos.y].animation.Play("perIn");
            TOTAL_COUNT++;
            Debug.Log(TOTAL_COUNT.ToString());
        }
    }
    /// <summary>
    /// Adds one rock to a random empty cell, with the same INGAME and full-board checks as
    /// SpawnMergeObject.
    /// </summary>
    public void SpawnRockObject()
    {
        if (INGAME)
        {
            if (TOTAL_COUNT >= MAX_COUNT)
            {
                GAMEOVER();
                return;
            }

            Vector2 pos = RandomPosition();
            NumbersGrid[(int)pos.x, (int)pos.y] = (Instantiate(_blockNumber, new Vector3(pos.x - 1.5f, pos.y, -1f), Quaternion.identity) as GameObject).GetComponent<Numb>();
            NumbersGrid[(int)pos.x, (int)pos.y].transform.parent = gameArea.transform;
            // A value of -1 never passes the merge test's number > 0 check, so rocks only slide
            // and never merge.
            NumbersGrid[(int)pos.x, (int)pos.y].number = -1;
            NumbersGrid[(int)pos.x, (int)pos.y].renderer.material = rockMesh;
            NumbersGrid[(int)pos.x, (int)pos.y].animation.Play("perIn");
            TOTAL_COUNT++;
        }
    }

   
}
