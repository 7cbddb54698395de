/*
 * Parses the content of one inline dialogue tag, a name and its arguments separated by ':', and
 * forwards it to the DialogueController or the AudioModule. Content without a colon does nothing,
 * and an unknown name falls through the switch.
 */
using Features.Audio;
using Features.Modules;
using System.Globalization;
using System.Linq;

namespace Features.Dialogue
{
    public class TagReader
    {
        private DialogueController dialogueController;
        private AudioModule audioModule;

        public TagReader(DialogueController dialogueController)
        {
            this.dialogueController = dialogueController;
            audioModule = GameManager.Instance.World.GetModule<AudioModule>();
        }

        /// <summary>
        /// Example: "bg:forest:2" splits into ["bg", "forest", "2"], giving SetBackground("forest",
        /// 2); "bg:forest" passes -1 as the id.
        /// </summary>
        public void Read(string tagContent)
        {
            if (tagContent.Contains(':'))
            {
                var query = tagContent.Split(':').ToList();
                switch (query[0])
                {
                    case "title":
                        dialogueController.SetTitle(query[1]);
                        break;
                    case "bg":
                        // The returned Task is not awaited, so the tag is done before the sprite
                        // arrives.
                        dialogueController.SetBackground(query[1], query.Count > 2 ? int.Parse(query[2]) : -1);
                        break;
                    case "right":
                        dialogueController.SetPortretSprite(query[1], query.Count > 2 ? int.Parse(query[2]) : -1);
                        break;
                    case "left":
                        dialogueController.SetPortretSprite(query[1], query.Count > 2 ? int.Parse(query[2]) : -1, false);
                        break;
                    case "wait":
                        // Invariant culture makes "0.5" parse the same way under any locale.
                        dialogueController.Wait(float.Parse(query[1], CultureInfo.InvariantCulture));
                        break;
                    case "choice":
                        // The optional third part is handed to AddChoice as its line parameter.
                        dialogueController.AddChoice(query[1], query.Count > 2 ? query[2] : null);
                        break;
                    case "se":
                        audioModule.PlaySound(query[1]);
                        break;
                    case "anim":
                        dialogueController.SetAnimationTrigger(query[1]);
                        break;
                    case "bgm":
                        audioModule.PlayMusic(query[1]);
                        break;
                    case "color":
                        // An empty value, as in "color:", falls back to white.
                        dialogueController.SetColor(query[1] != "" ? query[1] : "white");
                        break;
                    case "exit":
                        // A value that is not an integer becomes 0.
                        dialogueController.Exit(int.TryParse(query[1], out var result) ? result : 0);
                        break;
                    case "place":
                        dialogueController.AddTrait();
                        break;
                    case "link":
                        // "link:x" opens a link and "link:" closes it.
                        dialogueController.AddLink(query[1] != "");
                        break;
                }
            }
        }
    }
}
