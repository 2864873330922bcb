/*
 * Builds a two-level help browser from the HelpMenuData resource. Enabling the menu fills the
 * topic panel with numbered buttons. Clicking a topic rebuilds the question panel for it, and
 * clicking a question shows its answer. Buttons store no index: each click reads the number prefix
 * from the selected button's label, so labels must keep the form "n. text". IsTranslateReady
 * switches labels and answers to strings localized by key.
 */
using I2.Loc;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class HelpMenu : MonoBehaviour
{
    public HelpMenuObject data;
    public GameObject topicPanel;
    public GameObject questionPanel;
    public Text awnersPanel;
    public Button topicButton;
    public Button questionButton;
    int selectedTopic;

    public bool IsTranslateReady;

    /// <summary>
    /// The topic buttons of an earlier enable are removed before the new set is added.
    /// </summary>
    void OnEnable()
    {
        foreach (Transform child in topicPanel.transform)
        {
            Destroy(child.gameObject);
        }
        // The asset is loaded again from Resources on every enable.
        data =(HelpMenuObject)Resources.Load("WelbeVel/HelpMenuData");
        int lenght = data.topics.Count;
        for (int i = 0; i < lenght; i++)
        {
            CreateButton(i, data.topics[i].topicLocalizationID, topicPanel, true, topicButton);
        }
    }

    private void CreateButton(int number,string key, GameObject parent,bool isTopic, Button newButton)
    {
        Button d = Instantiate(newButton, Vector3.zero, Quaternion.identity);

        string displayText = string.Empty;

        if (isTopic)
        {
            // Listeners take no index; the handlers find out which button was clicked through
            // GetButtonNumber.
            d.onClick.AddListener(delegate { SetQuestionButtons(); });
            displayText = (number + 1) + ". " + data.topics[number].topicName;
        }
        else
        {
            d.onClick.AddListener(delegate { SetAwnserText(); });
            // Question labels read from selectedTopic, so SetQuestionButtons must set it before
            // creating them.
            displayText = (number + 1) + ". " + data.topics[selectedTopic].questions[number].question;
        }

        if (IsTranslateReady)
        {
            // When translation is ready, the localized key text replaces the plain text but keeps
            // the same number prefix.
            displayText = (number + 1) + ". " + ScriptLocalization.Get(key);
        }

        d.GetComponentInChildren<Text>().text = displayText;

        d.transform.SetParent(parent.transform);
        d.transform.localScale = new Vector3(1, 1, 1);
        // Z is reset to zero so the button lies flat in the UI panel after reparenting.
        d.transform.localPosition = new Vector3(d.transform.localPosition.x, d.transform.localPosition.y, 0);
    }

    private int GetButtonNumber()
    {
        // The clicked button is the EventSystem's selected object. Its label is scanned for the
        // first "." within the first four characters, and the digits before it are parsed and made
        // zero-based: "3. Sails" gives 3 and returns 2.
        string buttonText = EventSystem.current.currentSelectedGameObject.GetComponentInChildren<Text>().text;
        string number = string.Empty;

        for (int i = 0; i < 4; i++)
        {
            number = buttonText.Substring(i, 1);

            if (number == ".")
            {
                number = buttonText.Substring(0, i);
                break;
            }
        }

        int.TryParse(number, out int newNumber);

        return --newNumber;
    }

    private void SetQuestionButtons()
    {

        foreach(Transform child in questionPanel.transform)
        {
            Destroy(child.gameObject);
        }

        // The clicked topic index is stored, because question buttons and answers look it up
        // later.
        selectedTopic = GetButtonNumber();

        int length = data.topics[selectedTopic].questions.Count;
        for (int i = 0; i < length; i++)
        {
            CreateButton(i, data.topics[selectedTopic].questions[i].questionLocalizationID, questionPanel, false,questionButton);
        }
    }

    private void SetAwnserText()
    {
        int selectedQuestion = GetButtonNumber();

        // Both the topic and the question entry are checked before the answer text is chosen.
        if (data.topics[selectedTopic] != null && data.topics[selectedTopic].questions[selectedQuestion] != null)
        {
            string displayText = string.Empty;

            if (IsTranslateReady)
            {
                displayText = ScriptLocalization.Get(data.topics[selectedTopic].questions[selectedQuestion].awnserLocalizationID);
            }
            else
            {
                displayText = data.topics[selectedTopic].questions[selectedQuestion].awnser;
            }

            awnersPanel.text = displayText;
        }
    }
}
