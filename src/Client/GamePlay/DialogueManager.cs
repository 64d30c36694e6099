using System;
using System.Collections.Generic;
using System.IO;
using Newtonsoft.Json;
using UnityEngine;
using static Common.Assets.Scripts.Common.GlobalCommon;

namespace Scripts.Client.GamePlay
{
    /// <summary>
    /// Plays the story dialogues of Resources/Dialogues.json, keyed by GetDialogueName. The lines
    /// go to the log, and DialogueFinishedHandler fires when the last one is shown, at once for a
    /// level without a dialogue.
    /// </summary>
    public class DialogueManager
    {
        public enum DialogueType
        {
            BeforeBattle,
            AfterBattle,
        }

        private static DialogueManager _instance;

        public static DialogueManager Instance
        {
            get { return _instance ?? (_instance = new DialogueManager()); }
        }

        public event Action DialogueFinishedHandler;

        private readonly Dictionary<string, List<string>> _dialogues;

        public DialogueManager()
        {
            var path = Path.Combine(AppContext.BaseDirectory, "Resources", "Dialogues.json");
            _dialogues = JsonConvert.DeserializeObject<Dictionary<string, List<string>>>(File.ReadAllText(path));
        }

        public static string GetDialogueName(CampaignRace race, int levelOrder, DialogueType dialogueType)
        {
            return string.Format("{0}_{1}_{2}", race, levelOrder, dialogueType);
        }

        public void BeginDialogue(string dialogueName)
        {
            List<string> lines;
            if (_dialogues.TryGetValue(dialogueName, out lines))
            {
                foreach (var line in lines)
                {
                    Debug.Log(line);
                }
            }

            if (DialogueFinishedHandler != null)
            {
                DialogueFinishedHandler();
            }
        }
    }
}
