/*
 * Types dialogue lines one character at a time into a TextMeshPro view, taking the lines from the
 * localization module and passing inline tags to a TagReader, which calls back into this
 * controller. When the module view updates, Play either reloads the line list, if the dialogue id
 * changed, or retypes the current line. PlayNext then advances through the lines, or, while a line
 * is still typing, only sets skip. Typer shares the fields i and line with the tag callbacks, so
 * AddTrait edits the text ahead of the cursor and a restarted Typer resumes where the old one
 * stopped. A pending choice blocks PlayNext until ChoiceSelected, and running out of lines or an
 * exit tag makes Stop close the parent window.
 */
using Features.Localization;
using Features.Modules;
using Features.UI;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using TMPro;
using UnityEngine;

namespace Features.Dialogue
{
    public sealed class DialogueController : ModuleProvider<LocModule>
    {
        public event Action OnLineChange = delegate { };
        public event Action<string, int> OnChoiceAdd = delegate { };
        public event Action<bool> OnChoice = delegate { };
        public event Action<bool> OnTyping = delegate { };
        [SerializeField] private TextMeshProUGUI lineTextView;
        [SerializeField] private TextMeshProUGUI titleTextView;
        [SerializeField, Space] private AnimatedImageView bgImage;
        [SerializeField] private AnimatedImageView portretSprImageRight;
        [SerializeField] private AnimatedImageView portretSprImageLeft;

        /// <summary>
        /// Lines of the loaded dialogue as GetLocalizedText returned them; index points at the line
        /// being shown and is -1 before the first one.
        /// </summary>
        private readonly List<string> lyrics = new List<string>();
        private int index = -1;

        private bool typing;
        /// <summary>
        /// Seconds per ordinary character and per punctuation character (see IsSign). Awake reads
        /// them once to build reusable real-time waits, so typing keeps going while timeScale is 0.
        /// </summary>
        private float textSpeed = 0.025f;
        private float signSpeed = 0.05f;

        private readonly char tagOpen = '<';
        private readonly char tagClose = '>';

        private WaitForSecondsRealtime waitForSeconds;
        private WaitForSecondsRealtime waitForSecondsSign;

        private Window currentWindow;

        private bool isChoice;

        /// <summary>
        /// Dialogue id currently held in lyrics, compared with module.NextDialogue in Play; Stop
        /// empties it so the same id is loaded again next time.
        /// </summary>
        private string currentDialogue;


        /// <summary>
        /// Set by PlayNext or ChoiceSelected during typing. Typer then drops the per-character
        /// delay, though each character still takes one frame. TypeLine resets it.
        /// </summary>
        private bool skip;

        private TagReader tagReader;
        private CoroutineExtension coroutine;

        /// <summary>
        /// Typer's position in line. It is a field so that Wait, OnFocus and AddTrait all work from
        /// the same position.
        /// </summary>
        int i;

        Animator animator;

        /// <summary>
        /// Set by Exit; the next PlayNext after typing ends calls Stop instead of advancing.
        /// </summary>
        bool exit;

        Features.Level.LevelModule levelModule;
        /// <summary>
        /// Id of the last trait inserted by AddTrait; AddLink writes it into the link tag.
        /// </summary>
        int lastId;

        /// <summary>
        /// The string Typer walks. AddTrait edits it in place, and every restart through
        /// Typer(line) uses the edited text.
        /// </summary>
        string line;

        /// <summary>
        /// OnChoice fires only when the value actually changes.
        /// </summary>
        public bool IsChoice
        {
            get => isChoice;
            set
            {
                if (isChoice != value)
                {
                    isChoice = value;
                    OnChoice(value);
                }
            }
        }

        /// <summary>
        /// OnTyping fires only on a change; LockButtonOnType and TypingView listen to it.
        /// </summary>
        public bool Typing
        {
            get => typing;
            set
            {
                if (typing != value)
                {
                    typing = value;
                    OnTyping(value);
                }
            }
        }

        private void Awake()
        {
            coroutine = new CoroutineExtension(this);
            waitForSeconds = new WaitForSecondsRealtime(textSpeed);
            waitForSecondsSign = new WaitForSecondsRealtime(signSpeed);
            currentWindow = GetComponentInParent<Window>();
            animator = GetComponent<Animator>();
            levelModule = GameManager.Get<Features.Level.LevelModule>();
        }

        /// <summary>
        /// Appends straight to the view rather than through Typer, so the link opens or closes at
        /// the current typed position. An opened link wraps the characters typed after it, using
        /// lastId.
        /// </summary>
        public void AddLink(bool start)
        {
            if (start)
            {
                lineTextView.text += string.Format("<link=\"{0}\">", lastId);
            }
            else
            {
                lineTextView.text += "</link>";
            }
        }

        /// <summary>
        /// Called from Typer while a tag is read, when i sits on the tag's last content character.
        /// Insert at i + 2 therefore lands just after '&gt;', which is where Typer resumes.
        /// Example: in "ab&lt;place&gt;cd" i ends at 7, and the description goes in at 9, before
        /// 'c'. A null trait inserts nothing.
        /// </summary>
        public void AddTrait()
        {
            var trait = levelModule.GetBanItem();

            if (trait != null)
            {
                line = line.Insert(i + 2, trait.Description);
                lastId = trait.Id;
            }
        }

        public void SetAnimationTrigger(string trigger) => animator.SetTrigger(trigger);

        /// <summary>
        /// TagReader is created here, so typing needs the module to be initialised first.
        /// </summary>
        protected override void OnModuleInited()
        {
            tagReader = new TagReader(this);
        }

        /// <summary>
        /// Playback starts 0.1 s of real time later; OnDisable removes the focus handler.
        /// </summary>
        protected override void UpdateView()
        {
            currentWindow.OnFocus += OnFocus;
            StartCoroutine(DelayedAction(0.1f, Play));
        }

        /// <summary>
        /// Losing focus pauses the typer. Regaining focus starts Typer again on the same line from
        /// position i, so the text typed so far stays.
        /// </summary>
        private void OnFocus(bool isFocused)
        {
            if (!isFocused)
            {
                Pause();
            }
            else
            {
                if (gameObject.activeSelf)
                {
                    if (Typing)
                    {
                        coroutine.Coroutine = StartCoroutine(Typer(line));
                    }
                }
            }
        }

        IEnumerator DelayedAction(float delay, Action callback)
        {
            yield return new WaitForSecondsRealtime(delay);
            callback();
        }

        /// <summary>
        /// A new dialogue id reloads the lines. Otherwise TypeLine clears the view and types the
        /// current line again from the start.
        /// </summary>
        private void Play()
        {
            if (currentDialogue != module.NextDialogue)
            {
                Initialize();
            }
            else
            {
                TypeLine();
            }
        }

        /// <summary>
        /// The task is not awaited by Play. Setting index to -1 lets PlayNext move to 0; if the
        /// list comes back empty, PlayNext calls Stop.
        /// </summary>
        private async Task Initialize()
        {
            index = -1;

            lyrics.Clear();
            lyrics.AddRange(await module.GetLocalizedText());
            currentDialogue = module.NextDialogue;

            PlayNext();
        }

        /// <summary>
        /// Ignored while a choice is pending, and only requests a skip while typing. Otherwise it
        /// advances or ends. Example: with 3 lines and index 2, 2 + 1 &gt;= 3, so Stop runs.
        /// </summary>
        public void PlayNext()
        {
            if (isChoice)
            {
                return;
            }

            if (!typing)
            {
                if (exit || index + 1 >= lyrics.Count)
                {
                    Stop();
                }
                else
                {
                    index++;
                    TypeLine();
                }
            }
            else
            {
                skip = true;
            }
        }

        /// <summary>
        /// The color tag opens at the current position and colors every character typed after it.
        /// </summary>
        public void SetColor(string color) => lineTextView.text += "<color=" + color + ">";

        public void SetTitle(string title) => titleTextView.text = title;

        /// <summary>
        /// TagReader does not await this, so typing goes on while the sprite loads.
        /// </summary>
        public async Task SetBackground(string path, int id) => bgImage.SetSprite(await module.GetSprite(path), id);

        public void SetPortretSprite(string path, int id, bool isRight = true)
        {
            if (isRight)
            {
                portretSprImageRight.SetSprite(module.GetSpriteFromAtlas(path), id);
            }
            else
            {
                portretSprImageLeft.SetSprite(module.GetSpriteFromAtlas(path), id);
            }
        }

        /// <summary>
        /// A numeric parameter is passed as parameter - 1. Example: "5" gives 4, and
        /// ChoiceSelected(4) then makes PlayNext show lyrics[5]. Without a number the current index
        /// is passed, so the choice continues with the next line.
        /// </summary>
        public void AddChoice(string content, string parameter = null, string maxCount = null)
        {
            IsChoice = true;
            OnChoiceAdd(content, int.TryParse(parameter, out var result) ? result - 1 : index);
        }

        /// <summary>
        /// While a Typer coroutine is held, this only speeds it up and returns false, so the choice
        /// is not taken yet.
        /// </summary>
        public bool ChoiceSelected(int id)
        {
            if (coroutine.Coroutine != null)
            {
                skip = true;
                return false;
            }

            index = id;
            IsChoice = false;
            PlayNext();
            return true;
        }

        /// <summary>
        /// Character codes 33 to 47 are the ASCII punctuation from '!' to '/'; space (32) is
        /// excluded.
        /// </summary>
        private bool IsSign(char letter) => letter > 32 && letter < 48;

        /// <summary>
        /// Like Pause, this sets coroutine.Coroutine to null. TypePause then starts a new Typer
        /// after the delay, and it continues from the shared position i.
        /// </summary>
        public void Wait(float seconds)
        {
            coroutine.Coroutine = null;
            StartCoroutine(TypePause(seconds));
        }

        IEnumerator TypePause(float seconds)
        {
            yield return new WaitForSecondsRealtime(seconds);
            coroutine.Coroutine = StartCoroutine(Typer(line));
        }

        /// <summary>
        /// Resets position, skip and the view before typing lyrics[index]; setting Typing to true
        /// notifies the listeners.
        /// </summary>
        private void TypeLine()
        {
            Typing = true;
            skip = false;
            i = 0;
            lineTextView.text = string.Empty;
            coroutine.Coroutine = StartCoroutine(Typer(lyrics[index]));
        }

        /// <summary>
        /// Each step waits one frame. When '&lt;' is found, the characters up to the one before
        /// '&gt;' are collected and read as a tag, then i += 2 steps past the last content
        /// character and '&gt;'. Example: in "&lt;title:Bob&gt;Hi" the tag is "title:Bob", i ends
        /// at 9, and it resumes at 11 ('H'). The tag text itself is never typed.
        /// </summary>
        private IEnumerator Typer(string str)
        {
            // Fires on every start of Typer, including restarts after Wait or regained focus.
            OnLineChange();

            line = str;

            while (i < line.Length)
            {
                yield return null;

                if (line[i].Equals(tagOpen))
                {
                    string tag = string.Empty;
                    do
                    {
                        tag += line[++i];
                    } while (!line[i + 1].Equals(tagClose));
                    tagReader.Read(tag);
                    i += 2;
                }
                else
                {
                    if (!skip)
                    {
                        yield return IsSign(line[i]) ? waitForSecondsSign : waitForSeconds;
                    }

                    lineTextView.text += line[i];
                    i++;
                }
            }

            // After the last character the finished line is logged with its title, and typing
            // ends.
            yield return null;

            module.AddLogEntry(lineTextView.text, titleTextView.text);
            Typing = false;
            coroutine.Stop();
        }

        /// <summary>
        /// Marks the dialogue to end: once typing finishes, the next PlayNext calls Stop instead of
        /// advancing.
        /// </summary>
        public void Exit(int index = 0)
        {
            this.index = index - 1;
            exit = true;
        }

        public void Pause() => coroutine.Coroutine = null;

        /// <summary>
        /// Clearing currentDialogue makes the next Play reload the dialogue even if the id is the
        /// same.
        /// </summary>
        public void Stop()
        {
            currentDialogue = "";
            currentWindow.Close(currentWindow.WindowInfo);
        }

        private void OnDisable()
        {
            coroutine.Coroutine = null;
            // The backing fields are set directly, so OnChoice and OnTyping do not fire during
            // teardown.
            isChoice = false;
            typing = false;
            // Reset so the next dialogue does not end at its first PlayNext.
            exit = false;
            titleTextView.text = "";
            lineTextView.text = "";
            currentWindow.OnFocus -= OnFocus;
        }
    }
}
