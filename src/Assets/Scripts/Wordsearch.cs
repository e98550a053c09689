/*
 * Runs one timed word-search round in Unity: it builds a letter grid from a word list, turns
 * pointer drags into straight-line selections, scores the words found, and exchanges scores and
 * ranks with a web service. Start must run first, because it creates the shared SHA-256 instance,
 * loads or creates the player identity in PlayerPrefs, finds or creates the ScoreManager, seeds
 * Random, and builds Letters before the first grid is made. Drag, DragTo and DragFinished form one
 * gesture: Drag opens it and sets StartId and DraggedLine, DragTo snaps and updates the end, and
 * DragFinished matches the endpoints against WordList. Update drives the opening and closing
 * circle transitions, eases Score toward _targetScore, counts down the timer, and starts the
 * network coroutines, each guarded by its own flag so only one of a kind runs at a time.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using UnityEngine;
using UnityEngine.Networking;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Random = UnityEngine.Random;

/// <summary>
/// Grid cells are addressed by an id equal to x + y * GridWidth, with row 0 at the lowest ids; the
/// drag code, the grid builder and the word records all rely on this numbering.
/// </summary>
public class Wordsearch : MonoBehaviour
{
    private const string URL = "https://scores.example";

    /// <summary>
    /// One entry per child LetterInput, looked up by Id; the characters are overwritten each time a
    /// grid is generated, so Ids must cover every cell from 0 to GridWidth * GridHeight - 1.
    /// </summary>
    public List<Letter> Letters = new List<Letter>();
    /// <summary>
    /// Words still to be found in the current grid; DragFinished removes matches, and once it is
    /// empty a bonus grid is generated.
    /// </summary>
    public List<Word> WordList = new List<Word>();
    public GameObject ScoreManagerPrefab;
    public GameObject WordListText;
    public GameObject LettersSelectedText;
    public GameObject ScoreText;
    public GameObject RankText;
    public GameObject LeadersText;
    public int GridWidth = 11;
    public int GridHeight = 16;
    /// <summary>
    /// Round length in seconds; Timer is recomputed from it every frame, so changing Timer directly
    /// has no lasting effect.
    /// </summary>
    public int TimeAmount = 60;
    public GameObject TimerText;
    public GameObject TimerSpinner;
    public int Timer = 60;
    public GameObject TopBar;
    public GameObject BottomBar;
    public GameObject Transition;
    public GameObject EndTransition;
    public Material LineMaterial;
    public GameObject Line;
    public Vector3 StartPostion;
    public int StartId;

    public Vector3 EndPostion;
    public int EndId;
    public bool Dragging;
    public LineRenderer DraggedLine;
    /// <summary>
    /// Displayed score, eased each frame toward _targetScore, which holds the real value.
    /// </summary>
    public float Score;
    public float TimerSpinnerAngle;
    /// <summary>
    /// PlayerId, PlayerName and PlayerHash are persisted in PlayerPrefs on first run and reused on
    /// later runs.
    /// </summary>
    public Guid PlayerId;
    public string PlayerName;
    public string PlayerHash;

    /// <summary>
    /// Created in Start, so GetSha256Hash must not be called before Start has run.
    /// </summary>
    private static SHA256 _shaHash;

    /// <summary>
    /// Found by tag or instantiated in Start; it supplies the seed, theme colour, rank and offset,
    /// and receives the round's statistics and leaderboard.
    /// </summary>
    private ScoreManager _scoreManager;
    private float _startTime;
    /// <summary>
    /// Real score, starting from ScoreManager.Score; found words add to it and uploads send it
    /// rounded up.
    /// </summary>
    private float _targetScore;
    private bool _foundWord;
    private string _foundWordText;
    /// <summary>
    /// Time.time of the last find; Update uses it to blink the found word for one second.
    /// </summary>
    private float _foundWordTime;
    private string _selectedText;
    /// <summary>
    /// Earliest Time.time for the next rank poll; it starts at zero, so the first poll begins on
    /// the first play frame.
    /// </summary>
    private float _rankingTime;
    /// <summary>
    /// Real time of the last find; if two hours (7200 s) pass without one, Update regenerates the
    /// grid and zeroes the score.
    /// </summary>
    private float _lastFoundWordTime;

    /// <summary>
    /// Each flag stops a second coroutine of its kind from starting while one is running;
    /// _updatingLeaderboard is never cleared, so the leaderboard is fetched at most once per
    /// instance.
    /// </summary>
    private bool _updatingRanking;
    private bool _updatingScore;
    private bool _updatingLeaderboard;

    private int _wordsFound;
    private int _wordsFoundBonus;
    private int _wordsMissed;
    private string _bestWord = string.Empty;
    private int _bestWordScore;

    /// <summary>
    /// Set once every word of the first grid is found; later finds count as bonus words and no
    /// words are reported missed.
    /// </summary>
    private bool _bonusRound;
    /// <summary>
    /// Starts true so the opening circle shrinks before play begins.
    /// </summary>
    private bool _transition = true;
    private bool _endTransition;

    /// <summary>
    /// Hashes the UTF-8 bytes of the input and writes each byte as two lowercase hex digits, giving
    /// a 64-character string.
    /// </summary>
    private static string GetSha256Hash(string input)
    {
        var hashBytes = _shaHash.ComputeHash(Encoding.UTF8.GetBytes(input));

        StringBuilder hashString = new StringBuilder();

        for (int i = 0; i < hashBytes.Length; i++)
        {
            // The "x2" format pads small bytes, so byte 10 becomes "0a" and every byte adds
            // exactly two characters.
            hashString.Append(hashBytes[i].ToString("x2"));
        }

        return hashString.ToString();
    }

    /// <summary>
    /// Only the first call of a gesture has an effect; later calls are ignored until DragFinished
    /// clears Dragging.
    /// </summary>
    public void Drag(Vector3 position, int id)
    {
        if (!Dragging)
        {
            StartPostion = position;
            // z is set to 1 for both line ends so the line is drawn at a fixed depth relative to
            // the letters.
            StartPostion.z = 1;
            StartId = id;
            Dragging = true;
            // Both ends start on the first letter, so the new line has zero length until DragTo
            // moves its end.
            DraggedLine = Instantiate(Line, StartPostion, transform.rotation).GetComponent<LineRenderer>();
            DraggedLine.SetPosition(0, StartPostion);
            DraggedLine.SetPosition(1, StartPostion);
            _selectedText = Letters.First(i => i.Id == StartId).Character;

            // While a found word is blinking, the label is left to Update, which shows the current
            // selection again once the blink ends.
            if (!_foundWord)
            {
                LettersSelectedText.GetComponent<Text>().text = _selectedText;
            }
        }
    }

    /// <summary>
    /// Snaps the pointer cell to the nearest of eight straight directions from the start cell,
    /// moves the line end there, and rebuilds _selectedText from the letters along the way.
    /// </summary>
    public void DragTo(Vector3 position, int id)
    {
        if (Dragging)
        {
            // Id to column and row: with GridWidth 11, id 25 gives x = 25 % 11 = 3 and y = (25 -
            // 3) / 11 = 2.
            Vector2 enteringPoint = new Vector2(StartId % GridWidth, (StartId - StartId % GridWidth) / GridWidth);
            Vector2 exitingPoint = new Vector2(id % GridWidth, (id - id % GridWidth) / GridWidth);
            // This difference is start minus pointer, so a positive x means the pointer lies left
            // of the start cell and a positive y means it lies on a lower row.
            Vector2 difference = enteringPoint - exitingPoint;

            // Mostly horizontal when the x gap is more than twice the y gap: the start row is kept
            // and the pointer column is taken. Example: a gap of (5, 2) gives 5 > 4, so the
            // selection is horizontal.
            if (Mathf.Abs(difference.x) > Mathf.Abs(difference.y) * 2)
            {
                float index = exitingPoint.x + enteringPoint.y * GridWidth;
                Letter nextLetter = Letters.First(i => i.Id == index);
                position = nextLetter.Position;
                id = (int) index;
            }
            else if (Mathf.Abs(difference.y) > Mathf.Abs(difference.x) * 2)
            {
                float index = enteringPoint.x + exitingPoint.y * GridWidth;
                Letter nextLetter = Letters.First(i => i.Id == index);
                position = nextLetter.Position;
                id = (int) index;
            }
            else
            {
                // Otherwise the selection is diagonal, and its length is the larger gap. Example:
                // start (5,5) and pointer (8,7) give a difference of (-3,-2), which passes neither
                // test, so the footprint is 3 and the down-right branch gives cell (8,8), id 96
                // when GridWidth is 11.
                float footprint = Mathf.Max(Mathf.Abs(difference.x), Mathf.Abs(difference.y));

                // Each branch moves away from the start, opposite to the difference, and shortens
                // the footprint so the end stays inside the grid. If the pointer is back on the
                // start cell, both gaps are 0, no branch matches, and the end snaps to the start.
                if (difference.x > 0 && difference.y > 0)
                {
                    if (enteringPoint.x - footprint < 0)
                    {
                        footprint = enteringPoint.x;
                    }
                    else if (enteringPoint.y - footprint < 0)
                    {
                        footprint = enteringPoint.y;
                    }

                    enteringPoint.x -= footprint;
                    enteringPoint.y -= footprint;
                }
                else if (difference.x < 0 && difference.y > 0)
                {
                    if (enteringPoint.x + footprint > GridWidth - 1)
                    {
                        footprint = GridWidth - 1 - enteringPoint.x;
                    }
                    else if (enteringPoint.y - footprint < 0)
                    {
                        footprint = enteringPoint.y;
                    }

                    enteringPoint.x += footprint;
                    enteringPoint.y -= footprint;
                }
                else if (difference.x < 0 && difference.y < 0)
                {
                    if (enteringPoint.x + footprint > GridWidth - 1)
                    {
                        footprint = GridWidth - 1 - enteringPoint.x;
                    }
                    else if (enteringPoint.y + footprint > GridHeight - 1)
                    {
                        footprint = GridHeight - 1 - enteringPoint.y;
                    }

                    enteringPoint.x += footprint;
                    enteringPoint.y += footprint;
                }
                else if (difference.x > 0 && difference.y < 0)
                {
                    if (enteringPoint.x - footprint < 0)
                    {
                        footprint = enteringPoint.x;
                    }
                    else if (enteringPoint.y + footprint >= GridHeight - 1)
                    {
                        footprint = GridHeight - 1 - enteringPoint.y;
                    }

                    enteringPoint.x -= footprint;
                    enteringPoint.y += footprint;
                }

                float index = enteringPoint.x + enteringPoint.y * GridWidth;
                Letter nextLetter = Letters.First(i => i.Id == index);
                position = nextLetter.Position;
                id = (int) index;
            }

            // The line end is moved only after snapping, so the drawn line always joins the start
            // to a real cell in one of the eight directions.
            EndPostion = position;
            EndPostion.z = 1;
            DraggedLine.SetPosition(1, EndPostion);
            EndId = id;

            // The gap is recomputed as end minus start, the opposite sign of the one above, so the
            // branches below walk from the start toward the end and text dragged backwards reads
            // backwards.
            Vector2 startPos = new Vector2(StartId % GridWidth, (StartId - StartId % GridWidth) / GridWidth);
            Vector2 endPos = new Vector2(EndId % GridWidth, (EndId - EndId % GridWidth) / GridWidth);
            Vector2 diffVec = endPos - startPos;

            // Diagonal cases read |dx| + 1 letters, stepping x and y by one each. A zero gap
            // matches this first branch and yields just the start letter.
            if (Mathf.Abs(diffVec.x) == Mathf.Abs(diffVec.y) && diffVec.x >= 0 && diffVec.y >= 0)
            {
                var selectedText = string.Empty;

                for (int i = 0; i < Mathf.Abs(diffVec.x) + 1; i++)
                {
                    int x = i + (int) startPos.x;
                    int y = i + (int) startPos.y;
                    selectedText += Letters.First(o => o.Id == x + y * GridWidth).Character;
                }

                _selectedText = selectedText;
            }
            else if (Mathf.Abs(diffVec.x) == Mathf.Abs(diffVec.y) && diffVec.x >= 0 && diffVec.y < 0)
            {
                var selectedText = string.Empty;

                for (int i = 0; i < Mathf.Abs(diffVec.x) + 1; i++)
                {
                    int x = i + (int) startPos.x;
                    int y = (int) startPos.y - i;
                    selectedText += Letters.First(o => o.Id == x + y * GridWidth).Character;
                }

                _selectedText = selectedText;
            }
            else if (Mathf.Abs(diffVec.x) == Mathf.Abs(diffVec.y) && diffVec.x < 0 && diffVec.y < 0)
            {
                var selectedText = string.Empty;

                for (int i = 0; i < Mathf.Abs(diffVec.x) + 1; i++)
                {
                    int x = (int) startPos.x - i;
                    int y = (int) startPos.y - i;
                    selectedText += Letters.First(o => o.Id == x + y * GridWidth).Character;
                }

                _selectedText = selectedText;
            }
            else if (Mathf.Abs(diffVec.x) == Mathf.Abs(diffVec.y) && diffVec.x < 0 && diffVec.y >= 0)
            {
                var selectedText = string.Empty;

                for (int i = 0; i < Mathf.Abs(diffVec.x) + 1; i++)
                {
                    int x = (int) startPos.x - i;
                    int y = (int) startPos.y + i;
                    selectedText += Letters.First(o => o.Id == x + y * GridWidth).Character;
                }

                _selectedText = selectedText;
            }
            else if (diffVec.x == 0 && diffVec.y >= 0)
            {
                var selectedText = string.Empty;

                for (int i = 0; i < diffVec.y + 1; i++)
                {
                    int y = i + (int) startPos.y;
                    selectedText += Letters.First(o => o.Id == startPos.x + y * GridWidth).Character;
                }

                _selectedText = selectedText;
            }
            else if (diffVec.y == 0 && diffVec.x >= 0)
            {
                var selectedText = string.Empty;

                for (int i = 0; i < diffVec.x + 1; i++)
                {
                    int x = i + (int) startPos.x;
                    selectedText += Letters.First(o => o.Id == x + startPos.y * GridWidth).Character;
                }

                _selectedText = selectedText;
            }
            else if (diffVec.y == 0 && diffVec.x < 0)
            {
                var selectedText = string.Empty;

                // Leftward walk: i counts down, so a gap of -3 gives i = 0, -1, -2, -3, which is
                // four letters.
                for (int i = 0; i > diffVec.x - 1; i--)
                {
                    int x = i + (int) startPos.x;
                    selectedText += Letters.First(o => o.Id == x + startPos.y * GridWidth).Character;
                }

                _selectedText = selectedText;
            }
            else if (diffVec.x == 0 && diffVec.y < 0)
            {
                var selectedText = string.Empty;

                for (int i = 0; i > diffVec.y - 1; i--)
                {
                    int y = i + (int) startPos.y;
                    selectedText += Letters.First(o => o.Id == startPos.x + y * GridWidth).Character;
                }

                _selectedText = selectedText;
            }

            if (!_foundWord)
            {
                LettersSelectedText.GetComponent<Text>().text = _selectedText;
            }
        }
    }

    /// <summary>
    /// Ends the gesture: a drag whose start and end ids equal a remaining word's first and last
    /// letter ids counts as a find; any other drag discards its line.
    /// </summary>
    public void DragFinished()
    {
        Dragging = false;
        // The ids must match in placement order, so dragging a word from its last letter to its
        // first does not match.
        Word word = WordList.FirstOrDefault(i => i.LetterPositions.First().Id == StartId && i.LetterPositions.Last().Id == EndId);

        if (word != null)
        {
            WordList.Remove(word);
            WordListText.GetComponent<Text>().text = string.Join(" ", WordList.Select(i => i.Text).OrderBy(i => i).ToArray());
            // The score grows with the square root of the length: four letters, if Distinct keeps
            // all four entries, give (int)(2 * 100) + (int)sqrt(80) = 200 + 8 = 208.
            int foundWordScore = (int) (Mathf.Sqrt(word.LetterPositions.Count) * 100f) +
                                 (int) Mathf.Sqrt(word.LetterPositions.Distinct().Count() * 20f);

            _targetScore += foundWordScore;

            if (foundWordScore > _bestWordScore)
            {
                _bestWordScore = foundWordScore;
                _bestWord = word.Text;
            }

            if (!_bonusRound)
            {
                _wordsFound++;
            }
            else
            {
                _wordsFoundBonus++;
            }

            // The matched line is kept as a mark on the grid; it stays until GenerateWordSearch
            // destroys objects tagged "Line".
            _foundWord = true;
            _foundWordTime = Time.time;
            _foundWordText = word.Text;
            _selectedText = string.Empty;

            // If an upload is already running, no second one starts; the next find uploads the
            // total again, since _targetScore is cumulative.
            if (!_updatingScore)
            {
                _updatingScore = true;
                StartCoroutine("UpdateScore");
            }

            _lastFoundWordTime = Time.realtimeSinceStartup;

            // Clearing every word starts the bonus round with a fresh grid and, through
            // GenerateWordSearch, a new theme colour.
            if (WordList.Count == 0)
            {
                _bonusRound = true;
                GenerateWordSearch(GridWidth, GridHeight);
            }
        }
        else
        {
            // An unmatched drag removes its line and clears the selection.
            Destroy(DraggedLine.gameObject);
            _selectedText = string.Empty;

            if (!_foundWord)
            {
                LettersSelectedText.GetComponent<Text>().text = _selectedText;
            }
        }
    }

    /// <summary>
    /// The order matters: the hash instance must exist before PlayerHash is derived, and the
    /// ScoreManager must be set up before the grid uses its Seed and Theme.
    /// </summary>
    void Start()
    {
        _shaHash = SHA256.Create();
        _shaHash.Initialize();

        if (PlayerPrefs.HasKey("PlayerId"))
        {
            // A stored id is reused, so the player keeps the same identity and hash across
            // sessions.
            PlayerId = new Guid(PlayerPrefs.GetString("PlayerId"));
        }
        else
        {
            PlayerId = Guid.NewGuid();
            PlayerPrefs.SetString("PlayerId", PlayerId.ToString());
        }

        if (PlayerPrefs.HasKey("PlayerName"))
        {
            PlayerName = PlayerPrefs.GetString("PlayerName");
        }
        else
        {
            // Seeding with the id's hash makes the generated name follow from the id; Random is
            // reseeded for the grid further down, so this draw does not shift the grid layout.
            Random.InitState(PlayerId.GetHashCode());
            var adjectives1 = new List<string>
            {
                "Furious",
                "Big",
                "Huge",
                "Giant",
                "Puny",
                "Miniature",
                "Enormous",
                "Mini",
                "Tiny",
                "Small",
                "Shaggy",
                "Fluffy",
                "Hairy",
                "Woolly",
                "Smelly",
                "Stinky",
                "Cute",
                "Adorable",
                "The",
                "Emotional",
                "Happy",
                "Playful",
                "Sad",
                "Angry",
                "Bashful",
                "Tired",
                "Enraged",
                "Energetic",
                "Powerful",
                "Brave",
                "Calm",
                "Delightful",
                "Eager",
                "Jolly",
                "Kind",
                "Silly",
                "Witty",
                "Wonderful",
                "Dazzling",
                "Chubby",
                "Beautiful",
                "Fancy",
                "Fabulous",
                "Plump",
                "Gorgeous",
                "Handsome",
                "Pretty",
                "Skinny",
                "Slim",
                "Clumsy",
                "Fierce",
                "Jealous",
                "Lazy",
                "Nervous",
                "Pitiful",
                "Scary",
                "Worried"
            };

            var adjectives2 = new List<string>
            {
                "Flailing",
                "Clawing",
                "Muddy",
                "Farting",
                "Tipsy",
                "Wiggling",
                "Squirming",
                "Shining",
                "Wobbly",
                "Fighting",
                "Licking",
                "Charming",
                "Blasting",
                "Bossy",
                "Dashing",
                "Jumping",
                "Sleeping",
                "Napping",
                "Flying",
                "Prancing",
                "Flopping",
                "Pooping",
                "Bouncing",
                "Running",
                "Snoring",
                "Purring",
                "Barking",
                "Romancing",
                "Growling",
                "Howling",
                "Lying",
                "Resting",
                "Exhausted",
                "Victorious",
                "Defeated",
                "Clinging",
                "Chasing",
                "Charging",
                "Speeding",
                "Bursting",
                "Biting",
                "Dreaming",
                "Shaking",
                "Standing",
                "Slippery",
                "Slimy",
                "Sparkling",
                "Sneaking",
                "Swiming",
                "Swinging",
                "Vengful",
                "Terrorising",
                "Weeping",
                "Diving"
            };

            var nouns = new List<string>
            {
                "Dog",
                "Kitten",
                "Cat",
                "Puppy",
                "Warus",
                "Sloth",
                "Robot",
                "Bird",
                "Chicken",
                "Duck",
                "Duckling",
                "Owl",
                "Elephant",
                "Bunny",
                "Fish",
                "Fox",
                "Rabbit",
                "Kangaroo",
                "Quokka",
                "Dragon",
                "Bear",
                "Phoenix",
                "Tiger",
                "Porcupine",
                "Meerkat",
                "Horse",
                "Seal",
                "Seahorse",
                "Crab",
                "Lizard",
                "Cow",
                "Bull",
                "Calf",
                "Hamster",
                "Rat",
                "Mouse",
                "Panda",
                "Monkey",
                "Wolf",
                "Emu",
                "Snake",
                "Python",
                "Turkey",
                "Otter",
                "Leopard",
                "Koala",
                "Puffin",
                "Deer",
                "Wombat",
                "Squirrel",
                "Mammoth",
                "Hedgehog",
                "Giraffe",
                "Sheep",
                "Goat",
                "Squid",
                "Beaver",
                "Raccoon",
                "Platypus",
                "Pig",
                "Piglet",
                "Boar",
                "Zebra",
                "Lion",
            };

            // Random.Range with int bounds excludes the maximum, so each index stays inside its
            // list; names have the form adjective, adjective, animal.
            PlayerName = adjectives1[Random.Range(0, adjectives1.Count)] + " " + adjectives2[Random.Range(0, adjectives2.Count)] + " " + nouns[Random.Range(0, nouns.Count)];
            PlayerPrefs.SetString("PlayerName", PlayerName);
        }

        if (PlayerPrefs.HasKey("PlayerHash"))
        {
            PlayerHash = PlayerPrefs.GetString("PlayerHash");
        }
        else
        {
            // The hash, not the raw id, is what leaderboard entries are compared against in
            // UpdateLeaderboard.
            PlayerHash = GetSha256Hash(PlayerId.ToString());
            PlayerPrefs.SetString("PlayerHash", PlayerHash);
        }

        Debug.Log(PlayerName);
        Debug.Log(PlayerHash);

        GameObject scoreManager = GameObject.FindGameObjectWithTag("ScoreManager");

        if (scoreManager == null)
        {
            scoreManager = Instantiate(ScoreManagerPrefab, Vector3.zero, Quaternion.identity);
        }

        _scoreManager = scoreManager.GetComponent<ScoreManager>();
        _targetScore = _scoreManager.Score;
        Transition.SetActive(true);

        // A white theme is treated as unset, so the transition keeps its own colour.
        if (_scoreManager.Theme != Color.white)
        {
            Transition.GetComponent<Image>().color = _scoreManager.Theme;
        }

        // Zero means the server time offset has not been fetched yet, so it is requested once and
        // the result is kept on the ScoreManager.
        if (_scoreManager.OffsetTicks == 0)
        {
            StartCoroutine("UpdateOffsetTicks");
        }

        _scoreManager.NextRound();
    
        // Seeding after NextRound means the grid depends on the Seed the ScoreManager holds at
        // that point; the same seed and word list give the same first grid.
        Random.InitState(_scoreManager.Seed);
        Letters = GetComponentsInChildren<LetterInput>().Select(i => new Letter(i.Id, i.transform)).ToList();
        ScoreText.GetComponent<Text>().text = "0";
        RankText.GetComponent<Text>().text = _scoreManager.Rank;
        LeadersText.GetComponent<Text>().text = string.Empty;
        _lastFoundWordTime = Time.realtimeSinceStartup;
        _startTime = Time.time;
        // Builds the first grid; later grids come from the bonus round, the R key, or the idle
        // reset.
        GenerateWordSearch(GridWidth, GridHeight);
    }

    /// <summary>
    /// Fills the grid with up to 30 words drawn from the "GeneralWordList" text asset, fills the
    /// remaining cells with letters that occur in those words, and replaces WordList with the
    /// placed words.
    /// </summary>
    private void GenerateWordSearch(int gridWidth, int gridHeight)
    {
        // Clears the lines left from the previous grid so old marks do not sit over new letters.
        GameObject[] lines = GameObject.FindGameObjectsWithTag("Line");

        foreach (var line in lines)
        {
            Destroy(line);
        }

        if (_bonusRound)
        {
            _scoreManager.RandomColorChange();
        }

        TopBar.GetComponent<Image>().color = _scoreManager.Theme;
        BottomBar.GetComponent<Image>().color = _scoreManager.Theme;
        LineMaterial.color = _scoreManager.Theme;
        EndTransition.GetComponent<Image>().color = _scoreManager.Theme;

        // One word per line; blank lines are dropped, the rest are uppercased and duplicates
        // removed.
        List<string> wordList = ((TextAsset) Resources.Load("GeneralWordList")).text
            .Split('\n').Where(i => !string.IsNullOrEmpty(i.Trim())).Distinct().ToList();
        wordList = wordList.Select(i => i.ToUpper()).ToList().Distinct().ToList();
        List<string> strippedList = new List<string>();

        foreach (var word in wordList)
        {
            char[] charArray = word.ToCharArray();
            // Keeps letters only, so an entry such as "ICE-CREAM" with a trailing carriage return
            // becomes "ICECREAM"; entries with no letters are skipped.
            charArray = Array.FindAll(charArray, char.IsLetter);
            string strippedWord = new string(charArray);

            if (!string.IsNullOrEmpty(strippedWord))
            {
                strippedList.Add(strippedWord);
            }
        }

        wordList = strippedList.Distinct().ToList();
        var originalWordList = wordList.ToList();
        // Filler letters come only from letters used in the list, so padding cells look like parts
        // of words.
        List<char> charList = wordList.SelectMany(i => i).Distinct().ToList();
        List<Word> wordsAdded = new List<Word>();
        // The grid is indexed [row, column]; "-" marks a cell that no word uses yet.
        string[,] grid = new string[gridHeight, gridWidth];

        for (int h = 0; h < gridHeight; h++)
        {
            for (int w = 0; w < gridWidth; w++)
            {
                grid[h, w] = "-";
            }
        }

        // Each slot is an ordered run of free cells a word can be written along. GridPoint's first
        // argument is the row and its second the column, which is why ids are built as Y + X *
        // gridWidth.
        List<List<GridPoint>> emptySlots = new List<List<GridPoint>>();

        // Columns, read top to bottom.
        for (int w = 0; w < gridWidth; w++)
        {
            List<GridPoint> points = new GridPoint[gridHeight].ToList();
            for (int h = 0; h < gridHeight; h++)
            {
                points[h] = new GridPoint(h, w);
            }

            emptySlots.Add(points.ToList());
        }

        // Rows, read left to right.
        for (int h = 0; h < gridHeight; h++)
        {
            List<GridPoint> points = new GridPoint[gridWidth].ToList();
            for (int w = 0; w < gridWidth; w++)
            {
                points[w] = new GridPoint(h, w);
            }

            emptySlots.Add(points.ToList());
        }

        // Anti-diagonals start on the top row and walk down-left; after the reversal they read
        // from bottom-left to top-right.
        for (int i = 0; i < gridWidth; i++)
        {
            int col = i;
            int row = 0;
            List<GridPoint> points = new List<GridPoint>();
            while (col >= 0 && row < gridHeight)
            {
                points.Add(new GridPoint(row, col));
                row++;
                col--;
            }

            points.Reverse();
            // Each diagonal is added twice, which doubles its chance of being picked; both copies
            // are trimmed whenever one of their cells is used.
            emptySlots.Add(points.ToList());
            emptySlots.Add(points.ToList());
        }

        for (int i = 1; i < gridHeight; i++)
        {
            int row = i;
            int col = gridWidth - 1;
            List<GridPoint> points = new List<GridPoint>();
            while (row < gridHeight && col >= 0)
            {
                points.Add(new GridPoint(row, col));
                row++;
                col--;
            }

            points.Reverse();
            emptySlots.Add(points.ToList());
            emptySlots.Add(points.ToList());
        }

        // Down-right diagonals that start on the top row.
        for (int i = gridWidth - 1; i > 0; i--)
        {
            int col = i;
            int row = 0;
            List<GridPoint> points = new List<GridPoint>();
            while (col < gridWidth)
            {
                points.Add(new GridPoint(row, col));
                row++;
                col++;
            }

            emptySlots.Add(points.ToList());
            emptySlots.Add(points.ToList());
        }

        // Down-right diagonals that start on the left column, beginning at row 1.
        for (int i = 1; i < gridHeight; i++)
        {
            int row = i;
            int col = 0;
            List<GridPoint> points = new List<GridPoint>();
            while (row < gridHeight && col < gridWidth)
            {
                points.Add(new GridPoint(row, col));
                row++;
                col++;
            }

            emptySlots.Add(points.ToList());
            emptySlots.Add(points.ToList());
        }

        // Placement stops after 200 attempts, 30 words, or when no slot longer than three cells is
        // left.
        PopulateRemainingSlots(200, emptySlots, wordList, grid, originalWordList, wordsAdded, gridWidth, gridHeight);

        Text[] texts = GetComponentsInChildren<Text>();

        for (int h = 0; h < gridHeight; h++)
        {
            for (int w = 0; w < gridWidth; w++)
            {
                if (grid[h, w] == "-")
                {
                    // Any cell no word claimed gets a random filler letter.
                    grid[h, w] = charList[Random.Range(0, charList.Count())].ToString();
                }

                int index = w + h * gridWidth;
                Letters.First(i => i.Id == index).Character = grid[h, w];
                // This assumes the child Text components are returned in the same order as the
                // letter ids.
                texts[index].text = grid[h, w];
            }
        }

        WordList = wordsAdded.ToList();

        WordListText.GetComponent<Text>().text =
            string.Join(" ", WordList.Select(i => i.Text).OrderBy(i => i).ToArray());
    }
    /// <summary>
    /// Places random words into random slots; wordList, grid, emptySlots and wordsAdded are all
    /// changed in place, and each placed letter removes its cell from every slot so words never
    /// cross.
    /// </summary>
    public void PopulateRemainingSlots(int tryCount, List<List<GridPoint>> emptySlots, List<string> wordList, string[,] grid, List<string> originalWordList, List<Word> wordsAdded, int gridWidth, int gridHeight)
    {
        for (int attempt = 0; attempt < tryCount; attempt++)
        {
            if (wordsAdded.Count() >= 30)
            {
                return;
            }

            // Only slots longer than three cells are used; the sort does not affect the pick
            // below, which is uniform.
            List<List<GridPoint>> orderedEmptySlots = emptySlots.Where(i => i.Count > 3).ToList().OrderByDescending(i => i.Count).ToList();

            if (!orderedEmptySlots.Any())
            {
                return;
            }

            List<GridPoint> nextSlot = orderedEmptySlots[Random.Range(0, orderedEmptySlots.Count)].ToList();
            // Unused words that fit are preferred; once none fit, words from the full list may be
            // placed again.
            List<string> possibleWords = wordList.Where(i => i.Length <= nextSlot.Count).ToList();

            string word = possibleWords.Count > 0 ? possibleWords[Random.Range(0, possibleWords.Count)] : null;

            if (word == null)
            {
                var possibleOriginalWords = originalWordList.Where(i => i.Length <= nextSlot.Count).ToList();

                if (possibleOriginalWords.Any())
                {
                    word = possibleOriginalWords[Random.Range(0, possibleOriginalWords.Count)];
                }
            }

            if (word != null)
            {
                // Taking the word out of the unused list makes repeats happen only through the
                // fallback above.
                wordList.Remove(word);
                List<int> wordIds = new List<int>();
                // The int range excludes its maximum: a 10-cell slot and a 6-letter word give
                // offsets 0 to 3, and equal lengths give 0.
                int offset = Random.Range(0, nextSlot.Count - word.Length);
                for (int i = 0; i < word.Length; i++)
                {
                    var point = nextSlot[i + offset];
                    grid[point.X, point.Y] = word[i].ToString();
                    wordIds.Add(point.Y + point.X * gridWidth);

                    // Every slot through the used cell is trimmed: the cell is cut from the front
                    // or back, or the slot is split in two around it. Short pieces stay in the
                    // list but are filtered out by the length test.
                    List<List<GridPoint>> slotsWithPoint = emptySlots.Where(o => o.Any(l => l.X == point.X && l.Y == point.Y)).ToList();

                    foreach (var list in slotsWithPoint)
                    {
                        if (list.First().X == point.X && list.First().Y == point.Y)
                        {
                            list.RemoveAt(0);
                        }
                        else if (list.Last().X == point.X && list.Last().Y == point.Y)
                        {
                            list.RemoveAt(list.Count - 1);
                        }
                        else
                        {
                            var index = list.FindIndex(o => o.X == point.X && o.Y == point.Y);
                            var slotBeforePoint = list.Take(index).ToList();
                            var slotAfterPoint = list.Skip(index + 1).ToList();
                            emptySlots.Remove(list);
                            emptySlots.Add(slotBeforePoint);
                            emptySlots.Add(slotAfterPoint);
                        }
                    }
                }
        
                // Letter records are built in placement order, so the first and last entries are
                // the endpoints DragFinished compares.
                wordsAdded.Add(new Word(word, wordIds.Select(i => new Letter(i, Letters.First(o => o.Id == i).Transform)).ToList()));
            }
        }
    }

    /// <summary>
    /// Runs one of three modes each frame: the opening circle, the closing circle, or live play.
    /// </summary>
    void Update()
    {
        if (_transition)
        {
            // Lerp by deltaTime * 8 removes a fixed share of the remaining size each frame; the
            // circle is hidden once it is under one unit wide.
            float diameter = Mathf.Lerp(Transition.GetComponent<RectTransform>().sizeDelta.x, 0, Time.deltaTime * 8);
            Transition.GetComponent<RectTransform>().sizeDelta = new Vector2(diameter, diameter);

            if (diameter < 1)
            {
                Transition.SetActive(false);
                _transition = false;
            }
        }
        else if (_endTransition)
        {
            // The closing circle grows toward 4000 and the next scene loads once it passes 1999,
            // so this share-per-frame approach never has to reach its target.
            float diameter = Mathf.Lerp(EndTransition.GetComponent<RectTransform>().sizeDelta.x, 4000, Time.deltaTime * 4);
            EndTransition.GetComponent<RectTransform>().sizeDelta = new Vector2(diameter, diameter);
            float startScore = Score;
            Score = Mathf.Lerp(startScore, _targetScore, Time.deltaTime * 2);

            if (_targetScore != startScore)
            {
                ScoreText.GetComponent<Text>().text = $"{Mathf.CeilToInt(Score)}";
            }

            if (diameter > 1999)
            {
                SceneManager.LoadScene("AfterRound");
            }
        }
        else
        {
            // Idle reset: after 7200 real seconds with no find, a new grid is made and the score
            // drops to zero.
            if ((_lastFoundWordTime + 7200) < Time.realtimeSinceStartup)
            {
                GenerateWordSearch(GridWidth, GridHeight);
                _targetScore = 0;
                Score = 0;
                ScoreText.GetComponent<Text>().text = "0";
                _lastFoundWordTime = Time.realtimeSinceStartup;
            }

            if (Input.GetKeyUp("r"))
            {
                GenerateWordSearch(GridWidth, GridHeight);
            }

            // Blink after a find: blank at 0.2 to 0.4 s, the word at 0.4 to 0.6, blank at 0.6 to
            // 0.8, the word at 0.8 to 1.0, and then the live selection again. Before 0.2 s the
            // label keeps showing the dragged text.
            if (_foundWord)
            {
                if (_foundWordTime + 1f < Time.time)
                {
                    _foundWord = false;
                    LettersSelectedText.GetComponent<Text>().text = _selectedText;
                }
                else if (_foundWordTime + 0.8f < Time.time)
                {
                    LettersSelectedText.GetComponent<Text>().text = _foundWordText;
                }
                else if (_foundWordTime + 0.6f < Time.time)
                {
                    LettersSelectedText.GetComponent<Text>().text = string.Empty;
                }
                else if (_foundWordTime + 0.4f < Time.time)
                {
                    LettersSelectedText.GetComponent<Text>().text = _foundWordText;
                }
                else if (_foundWordTime + 0.2f < Time.time)
                {
                    LettersSelectedText.GetComponent<Text>().text = string.Empty;
                }
            }

            float startScore = Score;
            // At 60 fps the factor is about 0.033, closing roughly 3% of the gap each frame;
            // CeilToInt makes the shown number reach the target.
            Score = Mathf.Lerp(startScore, _targetScore, Time.deltaTime * 2);

            if (_targetScore != startScore)
            {
                ScoreText.GetComponent<Text>().text = $"{Mathf.CeilToInt(Score)}";
            }

            // Whole seconds left, truncated: 12.7 s elapsed of 60 shows 48.
            Timer = TimeAmount - (int) (Time.time - _startTime);

            // Writes the round's results to the ScoreManager and starts the closing circle; from
            // the next frame the end branch runs instead, so this happens once.
            if (Timer <= 0)
            {
                _scoreManager.Score = Mathf.CeilToInt(_targetScore);
                _scoreManager.Rank = RankText.GetComponent<Text>().text;
                _scoreManager.WordsFound = _wordsFound;
                _scoreManager.WordsBonus = _wordsFoundBonus;
                // In the bonus round the first grid was fully found, so nothing counts as missed.
                _scoreManager.WordsMissed = _bonusRound ? 0 : WordList.Count;
                _scoreManager.TotalFound += _scoreManager.WordsFound + _scoreManager.WordsBonus;
                _scoreManager.TotalMissed += _scoreManager.WordsMissed;
                _scoreManager.BestWord = _bestWord;
                _scoreManager.RandomColorChange();
                EndTransition.GetComponent<Image>().color = _scoreManager.Theme;
                _endTransition = true;
            }

            // The leaderboard is requested with five seconds left, so it can arrive during the
            // closing transition.
            if (Timer <= 5 && !_updatingLeaderboard)
            {
                _updatingLeaderboard = true;
                StartCoroutine("UpdateLeaderboard");
            }

            // One turn per second: at t = 12.25, ceil gives 13 and the angle is 360 - 0.75 * 360 =
            // 90.
            TimerSpinnerAngle = 360 - ((Mathf.Ceil(Time.time) - Time.time) * 360);
            Vector3 localAngles = TimerSpinner.GetComponent<RectTransform>().localEulerAngles;
            localAngles.z = TimerSpinnerAngle;
            TimerSpinner.GetComponent<RectTransform>().localEulerAngles = localAngles;
            TimerText.GetComponent<Text>().text = Timer.ToString();

            if (!_updatingRanking && _rankingTime < Time.time)
            {
                _updatingRanking = true;
                StartCoroutine("UpdateRanking");
            }
        }
    }

    /// <summary>
    /// Adds the English ordinal suffix: numbers ending in 11, 12 or 13 get "th" (111 becomes
    /// "111th"), otherwise the last digit decides (22 becomes "22nd", 0 becomes "0th").
    /// </summary>
    private string GetRankText(int rank)
    {
        string rankText = rank.ToString();

        if (rankText.Length >= 2 && rankText.Substring(rankText.Length - 2, 2) == "11")
        {
            rankText += "th";
        }
        else if (rankText.Length >= 2 && rankText.Substring(rankText.Length - 2, 2) == "12")
        {
            rankText += "th";
        }
        else if (rankText.Length >= 2 && rankText.Substring(rankText.Length - 2, 2) == "13")
        {
            rankText += "th";
        }
        else if (rankText.Last() == '1')
        {
            rankText += "st";
        }
        else if (rankText.Last() == '2')
        {
            rankText += "nd";
        }
        else if (rankText.Last() == '3')
        {
            rankText += "rd";
        }
        else
        {
            rankText += "th";
        }

        return rankText;
    }

    /// <summary>
    /// Polls the player's rank and nearby scores, then schedules the next poll 5 to 10 seconds
    /// later, whether or not the request succeeded.
    /// </summary>
    private IEnumerator UpdateRanking()
    {
        string requestUrl = $"{URL}/api/scores/{PlayerId.ToString()}";
        // The logged URL has the raw player id masked.
        Debug.Log(requestUrl.Replace(PlayerId.ToString(), "<player>"));
        UnityWebRequest www = UnityWebRequest.Get(requestUrl);
        yield return www.SendWebRequest();

        if (www.isNetworkError || www.isHttpError)
        {
            Debug.Log(www.error);
        }
        else
        {
            Debug.Log("Rank Updated!");
            RankResponse rankResponse = JsonUtility.FromJson<RankResponse>(www.downloadHandler.text);

            if (rankResponse != null)
            {
                RankText.GetComponent<Text>().text = rankResponse.Rank;

                if (rankResponse.Close.Any())
                {
                    List<string> leaders = new List<string>();
                    var foundRank = false;

                    foreach (var leader in rankResponse.Close)
                    {
                        // Ranks arrive as ordinals, so the last two characters are cut before
                        // comparing ("12th" becomes 12). "You" is placed before the first nearby
                        // entry ranked below the player: with "5th" and entries 3rd, 4th and 6th,
                        // it goes between 4th and 6th.
                        if (!foundRank && int.Parse(leader.Rank.Substring(0, leader.Rank.Length - 2)) >
                            int.Parse(rankResponse.Rank.Substring(0, rankResponse.Rank.Length - 2)))
                        {
                            foundRank = true;
                            leaders.Add(rankResponse.Rank + ":You");
                        }

                        leaders.Add(leader.Rank + ":" + leader.Score);
                    }

                    // If no nearby entry ranks below the player, "You" goes last.
                    if (!foundRank)
                    {
                        leaders.Add(rankResponse.Rank + ":You");
                    }
                    
                    var leaderboard = string.Join(" ", leaders.ToArray());
                    Debug.Log(leaderboard);
                    LeadersText.GetComponent<Text>().text = leaderboard;
                }
            }
        }

        // This draws from the same global Random that the grid seed uses, so bonus grids generated
        // later depend on how many polls have run.
        _rankingTime = Time.time + Random.Range(5f, 10f);
        _updatingRanking = false;
    }

    /// <summary>
    /// Fetches the leaderboard and stores it on the ScoreManager with the player's own entry
    /// marked; entries are identified by the SHA-256 hash of a player id.
    /// </summary>
    private IEnumerator UpdateLeaderboard()
    {
        string requestUrl = $"{URL}/api/scores/leaderboard/{PlayerId.ToString()}";
        Debug.Log(requestUrl.Replace(PlayerId.ToString(), "<player>"));
        UnityWebRequest www = UnityWebRequest.Get(requestUrl);
        yield return www.SendWebRequest();

        if (www.isNetworkError || www.isHttpError)
        {
            Debug.Log(www.error);
        }
        else
        {
            Debug.Log("Leaderboard Updated!");
            var data = JsonUtility.FromJson<LeaderboardResponse>(www.downloadHandler.text).Values.ToList();
            var playerHash = GetSha256Hash(PlayerId.ToString());

            if (!data.Any(i => i.Id == playerHash))
            {
                // If the player is not listed, they are appended one place below the lowest listed
                // rank, or at 1st when the list is empty. Example: a lowest entry of "10th" gives
                // "11th".
                var rank = data.Any() ? data.Max(i => int.Parse(i.Rank.Substring(0, i.Rank.Length - 2))) + 1 : 1;
                data.Add(new RankData
                {
                    Id = playerHash,
                    Name = PlayerName + " (You)",
                    Rank = GetRankText(rank),
                    Score = Mathf.CeilToInt(_targetScore)
                });
            }
            else
            {
                data.First(i => i.Id == playerHash).Name += " (You)";
            }

            _scoreManager.Leaderboard = data.ToList();
        }
    }

    /// <summary>
    /// Stores how far local UTC ticks are ahead of the server's tick count, parsed from the
    /// plain-text response.
    /// </summary>
    private IEnumerator UpdateOffsetTicks()
    {
        string requestUrl = $"{URL}/api/seed";
        Debug.Log(requestUrl);

        UnityWebRequest www = UnityWebRequest.Get(requestUrl);
        yield return www.SendWebRequest();

        if (www.isNetworkError || www.isHttpError)
        {
            Debug.Log(www.error);
        }
        else
        {
            Debug.Log("Offset Ticks Updated!");
            _scoreManager.OffsetTicks = DateTimeOffset.UtcNow.Ticks - long.Parse(www.downloadHandler.text);
        }
    }

    /// <summary>
    /// The score is serialised before the first yield, so the upload carries the total as it was
    /// when the coroutine started; the flag is cleared whatever the outcome.
    /// </summary>
    private IEnumerator UpdateScore()
    {
        string json = JsonUtility.ToJson(new ScoreData
        {
            Id = PlayerId.ToString(),
            Name = PlayerName,
            Score = Mathf.CeilToInt(_targetScore)
        });

        string requestUrl = $"{URL}/api/scores";
        Debug.Log(requestUrl);
        UnityWebRequest www = UnityWebRequest.Put(requestUrl, json);
        www.SetRequestHeader("Content-Type", "application/json");
        yield return www.SendWebRequest();
        
        if (www.isNetworkError || www.isHttpError)
        {
            Debug.Log(www.error);
        }
        else
        {
            Debug.Log("Score Updated!");
        }

        _updatingScore = false;
    }
}
