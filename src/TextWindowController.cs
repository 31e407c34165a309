/*
 * Shows a message window that opens and closes with an animation and types out text from a
 * resource file one character at a time, with a blip sound. OpenWindow loads the text, resets the
 * cursor and starts the opening animation. Update then acts on windowState: it animates opening or
 * closing, or while the window is open it reveals characters. Once the end is reached, it bobs an
 * indicator and waits for a key or click that calls CloseWindow. In the text, a backslash followed
 * by e toggles a highlighted colour span, by w inserts a pause, and by p toggles an alternate
 * sound. A first press speeds typing up and a second shows the rest at once; all timing uses the
 * component's own clock, now.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Rendering;

public class TextWindowController : MonoBehaviour
{
    [Header("Config")]
    [SerializeField] private float defaultMessageSpeed = 16f;
    /// <summary>
    /// Written into rich-text color tags through Util.ColorToColorCode, so its alpha is ignored.
    /// </summary>
    [SerializeField] private Color colorEmphasis = new Color(1, 0.5f, 0.6f);
    [SerializeField] private float windowOpenTransitionTime = 0.15f;
    [SerializeField] private float windowCloseTransitionTime = 0.05f;

    [Header("Parts")]
    [SerializeField] private GameObject windowBG;
    [Header("Parts")]
    [SerializeField] private GameObject windowFrameL;
    [Header("Parts")]
    [SerializeField] private GameObject windowFrameR;
    [Header("Parts")]
    [SerializeField] private GameObject windowRabbit;

    [SerializeField] private Text text;
    [SerializeField] private AudioClip[] audioClips;
    [SerializeField] private AudioClip audioClipP;

    /// <summary>
    /// windowHeight / 4 = 40 is how far each frame bar sits from defaultWindowY when the window is
    /// fully shut.
    /// </summary>
    private float windowHeight = 160f;
    private float defaultWindowY = 100f;
    /// <summary>
    /// Seconds per pause command at normal speed; consecutive pauses add up.
    /// </summary>
    private float textWaitingTime = 0.5f;

    /// <summary>0=close;1=open;2=opening;-1=closing;</summary>
    public int windowState;

    /// <summary>
    /// cursor indexes the next unread character of textAll; a soundIndex of −1 means no blip.
    /// </summary>
    private int cursor, soundIndex = -1;
    private float messageSpeed;
    private string textAll;
    /// <summary>
    /// emphasisStartFlag marks that an opening color tag is still owed before the next highlighted
    /// character. pMode selects audioClipP and louder playback.
    /// </summary>
    private bool emphasis = false, emphasisStartFlag = false, pMode = false;
    /// <summary>
    /// fastMode and flashMode record the first and second press while typing; inputWaiting is set
    /// once the whole text is shown.
    /// </summary>
    private bool fastMode, flashMode, inputWaiting;
    private float windowTransitionStartTime, lastTextUpdate, textWaitingStartTime;
    /// <summary>
    /// Counts pause commands since the last drawn character, timed from textWaitingStartTime.
    /// </summary>
    private int textWaitingAccumulation = 0;

    /// <summary>
    /// Characters that are drawn without a blip.
    /// </summary>
    private string[] notPronounceChars = { ".", ",", "!", "?", "'", "\"", "-", "、", "。", "！", "？", "…", "「", "」", "『", "』" };

    /// <summary>
    /// now is advanced by deltaTime at the end of every Update.
    /// </summary>
    private float now, deltaTime;

    // Start is called before the first frame update
    void Start()
    {
        // 初期化
        messageSpeed = defaultMessageSpeed;
    }

    // Update is called once per frame
    void Update()
    {
        // タイミング調整用
        float transNow = now - windowTransitionStartTime;

        // While opening, t runs from 0 to 1 over windowOpenTransitionTime. The background's Y
        // scale goes from 0.5 to 1, and the bars slide from 40 below and above defaultWindowY onto
        // it. Halfway, t = 0.5 gives a Y scale of 0.75 and the left bar at 100 − 40 × 0.5 = 80.
        if (windowState == 2)
        {
            //ウィンドウ出現演出
            if (windowOpenTransitionTime > 0)
            {
                float setWindowScale = transNow / windowOpenTransitionTime;
                if (setWindowScale > 1f)
                {
                    setWindowScale = 1f;
                    // Clamping at 1 ends the animation on its final pose and switches to the open
                    // state in the same frame.
                    windowState = 1;
                }
                windowBG.transform.localScale = new Vector3(1f, 0.5f + setWindowScale * 0.5f, 1f);
                windowFrameL.GetComponent<RectTransform>().anchoredPosition = new Vector3(0f, defaultWindowY - (windowHeight / 4) * (1f - setWindowScale), 0f);
                windowFrameR.GetComponent<RectTransform>().anchoredPosition = new Vector3(0f, defaultWindowY + (windowHeight / 4) * (1f - setWindowScale), 0f);
            }
            else
            {
                //すぐ終了する場合
                windowState = 1;
                windowBG.transform.localScale = new Vector3(1f, 1f, 1f);
                windowFrameL.GetComponent<RectTransform>().anchoredPosition = new Vector3(0f, defaultWindowY, 0f);
                windowFrameR.GetComponent<RectTransform>().anchoredPosition = new Vector3(0f, defaultWindowY, 0f);
            }
        }
        else if (windowState < 0)
        {
            // Closing runs the same pose backwards. When t drops below 0, every part is hidden and
            // the state becomes closed.
            if (windowCloseTransitionTime > 0)
            {
                // 閉じドア
                float setWindowScale = 1f - transNow / windowCloseTransitionTime;
                if (setWindowScale < 0f)
                {
                    setWindowScale = 0f;
                    windowState = 0;
                    windowBG.SetActive(false);
                    windowFrameL.SetActive(false);
                    windowFrameR.SetActive(false);
                    text.gameObject.SetActive(false);
                }
                windowBG.transform.localScale = new Vector3(1f, 0.5f + setWindowScale * 0.5f, 1f);
                windowFrameL.GetComponent<RectTransform>().anchoredPosition = new Vector3(0f, defaultWindowY - (windowHeight / 4) * (1f - setWindowScale), 0f);
                windowFrameR.GetComponent<RectTransform>().anchoredPosition = new Vector3(0f, defaultWindowY + (windowHeight / 4) * (1f - setWindowScale), 0f);
            }
            else
            {
                //すぐ終了する場合
                windowState = 0;
                windowBG.SetActive(false);
                windowFrameL.SetActive(false);
                windowFrameR.SetActive(false);
                text.gameObject.SetActive(false);
                windowBG.transform.localScale = new Vector3(1f, 0f, 1f);
                windowFrameL.GetComponent<RectTransform>().anchoredPosition = new Vector3(0f, defaultWindowY - (windowHeight / 4), 0f);
                windowFrameR.GetComponent<RectTransform>().anchoredPosition = new Vector3(0f, defaultWindowY + (windowHeight / 4), 0f);
            }
        }
        else if (windowState == 1)
        {
            // Space, either Enter key, Z and the left mouse button all count as a press.
            bool buttonDown = Input.GetKeyDown(KeyCode.Space) || Input.GetKeyDown(KeyCode.KeypadEnter) || Input.GetKeyDown(KeyCode.Return) || Input.GetKeyDown(KeyCode.Z) || Input.GetMouseButtonDown(0);

            if (inputWaiting)
            {
                //入力待ち
                if (buttonDown) { CloseWindow(); }

                //うさぎの出現
                float val = now % 1;
                val *= 2;
                if (val >= 1) { val %= 1; }
                val -= 0.5f;
                val *= 2f;
                float x = 10f - Mathf.Pow(val, 2) * 10f;
                windowRabbit.GetComponent<RectTransform>().anchoredPosition = new Vector3(0f, defaultWindowY + x, 0f);
            }
            else
            {
                // 描写速度の計算
                if (buttonDown)
                {
                    // The first press switches to fast mode. A second press while still typing
                    // switches to flash mode, which shows the rest at once.
                    if (fastMode) { flashMode = true; }
                    else { fastMode = true; }
                }
                // 描写速度によって使い分ける
                float textSpeed;
                if (fastMode)
                {
                    // Fast mode ignores the per-window multiplier: 16 × 3 = 48 characters per
                    // second.
                    textSpeed = 1f / (defaultMessageSpeed * 3f);
                }
                else
                {
                    // Normal speed includes OpenWindow's multiplier; speed 2 gives 32 characters
                    // per second.
                    textSpeed = 1f / messageSpeed;
                }

                // 一括処理
                // 末尾まで一度に処理して抜ける
                if (flashMode)
                {
                    // 強調中なら
                    if (emphasis)
                    {
                        // 先頭なら<color>を付ける
                        if (emphasisStartFlag)
                        {
                            // The highlight began before the flash and its opening tag was still
                            // pending, so the tag is written now.
                            text.text += "<color=" + Util.ColorToColorCode(colorEmphasis) + ">";
                            emphasisStartFlag = false;
                        }
                        // 末尾なら</color>を消す
                        if (text.text.Length >= "</color>".Length)
                        {
                            // If emphasised text ended with a closing tag, it is removed so the
                            // rest joins the same span; the tag after the loop closes it again.
                            if (text.text.Substring(text.text.Length - "</color>".Length, "</color>".Length).Equals("</color>"))
                            {
                                text.text = text.text.Substring(0, text.text.Length - "</color>".Length);
                            }
                        }
                    }
                    // Everything left is gathered into addText and appended once. Pause and sound
                    // commands are dropped, and highlight commands become tags.
                    string addText = "";

                    // 出力
                    while (cursor < textAll.Length)
                    {
                        // 1文字ずつ取得して処理 
                        string cursorStrings = textAll.Substring(cursor, 1);

                        // 強調・待機コマンドとの前方一致判定
                        if (cursorStrings.Equals("\\"))
                        {
                            // Clamping the length to what is left makes a trailing backslash a
                            // one-character string. That string matches no command and is printed.
                            string checkString = textAll.Substring(cursor, System.Math.Min(2, textAll.Length - cursor));

                            // 強調コマンドの場合、emphの有効・無効を入れ替える
                            if (checkString.Equals("\\e"))
                            {
                                if (emphasis)
                                {
                                    addText += "</color>";
                                    emphasis = false;
                                }
                                else
                                {
                                    addText += "<color=" + Util.ColorToColorCode(colorEmphasis) + ">";
                                    emphasis = true;
                                }
                                // カーソルをコマンドの次に移動させる
                                cursor += 2;
                                continue;
                            }
                            else if (checkString.Equals("\\w"))
                            {
                                // ウェイトコマンドの場合、無視を実行
                                cursor += 2;
                                continue;
                            }
                            else if (checkString.Equals("\\p"))
                            {
                                // ポジティブコマンドの場合、無視を実行
                                cursor += 2;
                                continue;
                            }
                        }

                        // 出力文字列に追加部分を追加、カーソルを進める
                        addText += cursorStrings;
                        cursor++;
                    }

                    text.text += addText;
                    // An open highlight span is closed so the rich text stays balanced.
                    if (emphasis) { 
                        text.text += "</color>";
                        emphasis = false;
                    }

                    // 一括処理用のフラグ調整
                    lastTextUpdate = now;
                    textWaitingAccumulation = 0;
                    inputWaiting = true;
                    fastMode = false;
                    flashMode = false;
                    pMode = false;
                    windowRabbit.SetActive(true);
                }
                // 文章更新処理
                else if (now > textWaitingStartTime + (fastMode ? (textWaitingTime / 3) : textWaitingTime) * textWaitingAccumulation && (now - lastTextUpdate > textSpeed))
                {
                    // A step runs only when any pending pause has elapsed and at least textSpeed
                    // seconds have passed since the last step. Two pause commands hold the next
                    // character for 2 × 0.5 = 1 s, or 1/3 s in fast mode. The loop below consumes
                    // commands and line breaks without using a step. It stops on a printable
                    // character, which is left in cStr without advancing the cursor, or at the end
                    // of the text.
                    string cStr = "";

                    //前方一致判定
                    while (true)
                    {
                        // 本文末尾なら抜ける
                        if (cursor >= textAll.Length) { break; }

                        //1文字ずつで取得して、処理、
                        cStr = textAll.Substring(cursor, 1);

                        //強調・待機コマンドとの前方一致判定。
                        if (cStr.Equals("\\"))
                        {
                            string checkString = textAll.Substring(cursor, System.Math.Min(2, textAll.Length - cursor));
                            if (checkString.Equals("\\e"))
                            {
                                // 強調
                                if (emphasis)
                                {
                                    // 強調終了
                                    emphasis = false;
                                }
                                else
                                {
                                    // 強調開始
                                    emphasisStartFlag = true;
                                    // Only the flag is set here; the opening tag is written when
                                    // the first highlighted character is drawn.
                                    emphasis = true;
                                }
                                cursor += 2;
                                continue;
                            }
                            else if (checkString.Equals("\\w"))
                            {
                                // 文章待機
                                if (textWaitingAccumulation == 0)
                                {
                                    // The start time is taken at the first pause of a run, so two
                                    // pauses in a row wait twice as long from one start point.
                                    textWaitingStartTime = now;
                                }
                                textWaitingAccumulation++;
                                cursor += 2;
                                continue;
                            }
                            else if (checkString.Equals("\\p"))
                            {
                                // ポジティブ反転
                                pMode = !pMode;
                                cursor += 2;
                                continue;
                            }
                        }
                        // A line break is added at once, with no step and no sound.
                        if (cStr.Equals("\n"))
                        {
                            // 改行文字はそのまま追加
                            // Inside emphasis it goes before the closing tag, so the span stays whole.
                            text.text = (emphasis && text.text.EndsWith("</color>")) ? text.text.Insert(text.text.Length - "</color>".Length, "\n") : text.text + "\n";
                            cursor++;
                            continue;
                        }
                        break;
                    }

                    // 描画実行判定（前方一致判定+文章待機）
                    if (cursor < textAll.Length && now > textWaitingStartTime + (fastMode ? (textWaitingTime / 3) : textWaitingTime) * textWaitingAccumulation)
                    {
                        // The pause check is repeated because the loop above may just have added
                        // pauses. While waiting, the cursor stays on the held character, and later
                        // frames read it again.
                        textWaitingAccumulation = 0;

                        // 強調
                        if (emphasis)
                        {
                            // 先頭なら<color>を付ける
                            if (emphasisStartFlag)
                            {
                                // Each highlighted character joins one span: a trailing closing
                                // tag is removed and the character is appended with a fresh one.
                                // The shown text therefore always ends in balanced tags.
                                text.text += "<color=" + Util.ColorToColorCode(colorEmphasis) + ">";
                                emphasisStartFlag = false;
                            }
                            // 末尾なら</color>を消す
                            if (text.text.Length >= "</color>".Length)
                            {
                                // </color>で終わっていたら
                                if (text.text.Substring(text.text.Length - "</color>".Length, "</color>".Length).Equals("</color>"))
                                {
                                    // 末尾の</color>を外し、次の文字 と 新たな</color> をくっつけた全体を挿入
                                    text.text = text.text.Substring(0, text.text.Length - "</color>".Length) + cStr + "</color>";
                                }
                                else
                                {
                                    // 次の文字 と 新たな</color> をくっつけた全体を挿入
                                    text.text += cStr + "</color>";
                                }
                            }
                            else
                            {
                                // 次の文字 と 新たな</color> をくっつけた全体を挿入
                                text.text += cStr + "</color>";
                            }
                        }
                        else
                        {
                            // その次の文字「一個」を追加
                            text.text += cStr;
                        }

                        // A character listed in notPronounceChars is still drawn but plays no
                        // sound.
                        bool isPronounce = true;
                        foreach (string notPronounceChar in notPronounceChars)
                        {
                            if (cStr.Equals(notPronounceChar))
                            {
                                isPronounce = false;
                                break;
                            }
                        }

                        // A blip needs a valid soundIndex. OpenWindow stores −1 for an index past
                        // the array, and a negative index fails the first check.
                        if (soundIndex >= 0 && soundIndex < audioClips.Length && isPronounce)
                        {
                            AudioSource audioSource = GetComponent<AudioSource>();
                            // Fast mode uses pitch 2 and volume 0.05, or 0.15 with pMode. Normal
                            // speed uses pitch 1 and volume 0.15, or 0.3 with pMode.
                            if (fastMode)
                            {
                                audioSource.pitch = 2f;
                                audioSource.volume = pMode ? 0.15f : 0.05f;
                            }
                            else
                            {
                                audioSource.pitch = 1f;
                                audioSource.volume = pMode ? 0.3f : 0.15f;
                            }
                            audioSource.PlayOneShot(pMode ? audioClipP : audioClips[soundIndex]);
                        }

                        cursor++;
                    }

                    // lastTextUpdate is reset even when a pause held the character back.
                    lastTextUpdate = now;

                    // 本文末尾
                    if (cursor >= textAll.Length)
                    {
                        //入力待ちにする
                        inputWaiting = true;
                        // At the end of the text, fast mode, highlight and pMode are cleared and
                        // the indicator appears; the next press closes the window.
                        fastMode = false;
                        emphasis = false;
                        pMode = false;
                        windowRabbit.SetActive(true);
                    }
                }
            }
        }

        // When Time.deltaTime is zero, as while Time.timeScale is 0, the last nonzero step is
        // reused once one has been seen. This keeps the window animating and typing.
        if (!Mathf.Approximately(Time.deltaTime, 0))
        {
            deltaTime = Time.deltaTime;
        }
        now += deltaTime;
    }

    /// <summary>
    /// speed multiplies defaultMessageSpeed, and sound picks a clip from audioClips.
    /// </summary>
    public void OpenWindow(string filename, float speed, int sound = 0)
    {
        //本文取得（改行コードを統一する）
        try
        {
            // Resources.Load returns null when no asset exists under "Text/", the .text access
            // then throws, and the catch shows a highlighted placeholder at double speed. Line
            // endings are unified to \n so that each line break is one character for the typing
            // loop.
            textAll = (Resources.Load("Text/" + filename, typeof(TextAsset)) as TextAsset).text.Replace("\r\n", "\n");
        }
        catch
        {
            textAll = "\\e*** Missing Text File!! ***\\e";
            speed = 2f;
        }

        //初期化
        windowBG.transform.localScale = new Vector3(1f, 0.5f, 1f);
        // The window starts in its shut pose: the background at half height and the bars 40 units
        // off centre, matching t = 0 of the opening animation.
        windowFrameL.GetComponent<RectTransform>().anchoredPosition = new Vector3(0f, defaultWindowY - (windowHeight / 4), 0f);
        windowFrameR.GetComponent<RectTransform>().anchoredPosition = new Vector3(0f, defaultWindowY + (windowHeight / 4), 0f);
        windowRabbit.GetComponent<RectTransform>().anchoredPosition = new Vector3(0f, defaultWindowY, 0f);

        cursor = 0;
        windowState = 2;
        messageSpeed = defaultMessageSpeed * speed;

        inputWaiting = false;
        fastMode = false;

        // Animations are measured from now, not from Time.time.
        windowTransitionStartTime = now;

        //文章初期化
        text.text = string.Empty;

        // Any index past the clip array disables the blip; otherwise the index is kept as given.
        if (sound < audioClips.Length)
        {
            soundIndex = sound;
        }
        else
        {
            soundIndex = -1;
        }

        windowBG.SetActive(true);
        windowFrameL.SetActive(true);
        windowFrameR.SetActive(true);
        text.gameObject.SetActive(true);
    }

    public void CloseWindow()
    {
        // Setting state −1 starts the closing animation on the next Update. The text and indicator
        // hide at once, while the background and bars hide only when the animation ends.
        textAll = string.Empty;
        windowState = -1;
        windowTransitionStartTime = now;
        text.gameObject.SetActive(false);
        windowRabbit.SetActive(false);
    }
}
