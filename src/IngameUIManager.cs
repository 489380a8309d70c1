/*
 * Scene-wide UI hub reached through Instance. It relays play, speed and reset presses to
 * GamePlayer, ignoring play and speed presses while InputManager's touchEnable is off, and keeps
 * UI in step with GamePlayer callbacks: each logic update refreshes the clear glow and a reset
 * re-shows the play button. It also gives other code entry points for the truck speech bubbles and
 * the truck count box.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;

public class IngameUIManager : MonoBehaviour
{
    static IngameUIManager instance;
    public static IngameUIManager Instance { get { return instance; } }

    [SerializeField] Button SpeedChangeButton;
    [SerializeField] Sprite SlowSpeedImage;
    [SerializeField] Sprite FastSpeedImage;

    [SerializeField] Button PlayGameButton;

    [SerializeField] GameObject ClearGlow;

    [SerializeField] Canvas mainCanvas;
    [SerializeField] TruckBubbleUI truckBubble;
    [SerializeField] TruckBubbleUI truckBubbleOnClear;

    [SerializeField] GameObject truckMaxObj;
    [SerializeField] TextMeshProUGUI truckMaxText;
    [SerializeField] GameObject count1Img;
    [SerializeField] GameObject count2Img;
    [SerializeField] GameObject count3Img;

    /// <summary>
    /// Last speed state handed to GameSpeedButtonUI; it is returned unchanged when a press is
    /// ignored.
    /// </summary>
    bool speedToggle;

    private void Awake()
    {
        instance = this;
    }

    private void OnDestroy()
    {
        instance = null;
    }

    public Canvas MainCanvas
    {
        get
        {
            return mainCanvas;
        }
    }
    // Start is called before the first frame update
    void Start()
    {
        PlayGameButton.gameObject.SetActive(true);
        SpeedChangeButton.gameObject.SetActive(true);
    }

    void OnEnable()
    {
        AddDelegate();
    }

    private void OnDisable()
    {
        RemoveDelegate();
    }

   

   

    void AddDelegate()
    {
        // GamePlayer.Instance is dereferenced without a check here, so it must already exist when
        // this object is enabled.
        GamePlayer.Instance.LogicUIUpdateDel += ClearGlowUpdate;
        

        GamePlayer.Instance.OnResetUIDel += OnResetUI;
    }

    void RemoveDelegate()
    {
        if (GamePlayer.Instance == null) return;
        GamePlayer.Instance.LogicUIUpdateDel -= ClearGlowUpdate;
        
        GamePlayer.Instance.OnResetUIDel -= OnResetUI;
    }

    

    void ClearGlowUpdate()
    {

        // Called on each GamePlayer logic update, so the glow follows IsGameClear from frame to
        // frame.
        ClearGlow.SetActive(GamePlayer.Instance.IsGameClear);
    }

   
    /// <summary>
    /// Returns false only while touch is blocked; otherwise it forwards the requested state and
    /// reports success without checking GamePlayer's outcome.
    /// </summary>
    public bool PushChangeGamePlayButton(bool flag)
    {
       
        if (!InputManager.Instance.touchEnable) return false;

        GamePlayer.Instance.ChangeGamePlayerTrigger(flag);

        return true;
       
        


    }
    public bool PushSpeedButton()
    {

        if (!InputManager.Instance.touchEnable)
        {
            return speedToggle;
        }
        // ChangeTruckSpeed returns the new state, with true meaning fast as InitSpeedButton uses
        // it; the change is then reported with the current chapter and stage.
        bool ret = GamePlayer.Instance.ChangeTruckSpeed();
        speedToggle = ret;
        
        GamePlayEvents.StageFaster(GlobalVariables.SelectedChapterName, GlobalVariables.StageIndex, ret);
        
        return ret;
    }

    public bool InitSpeedButton()
    {

        // Seeds speedToggle from the saved mode so a press ignored before any change still reports
        // the right state.
        if(GlobalVariables.SpeedMode == GlobalVariables.TruckSpeedMode.Fast)
        {
            speedToggle = true;
            return true;
        }
        else
        {
            speedToggle = false;
            return false;
        }
    }


    void OnResetUI()
    {
        PlayGameButton.gameObject.SetActive(true);
    }
    public void PushResetButton()
    {
        AudioManager.Instance.PlayUIButtonClick();
        GamePlayer.Instance.ResetGamePlay();
    }

    public void ShowTruckBubble(string str)
    {
        // Both bubble references are optional; a missing one turns the call into a no-op.
        if(truckBubble != null)
        {
            truckBubble.ShowBubbleString(str);
        }
    }

    public void ShowTruckBubbleOnClear()
    {
        if(truckBubbleOnClear != null)
        {
            truckBubbleOnClear.PopBubble();
        }
    }
    /// <summary>
    /// Only 1, 2 or 3 switch on a count image, while any value sets the text; images are only ever
    /// switched on here, so ones turned on by earlier calls stay visible.
    /// </summary>
    public void ShowTruckMaxBox(int value)
    {
        truckMaxObj.SetActive(true);
        if(value == 1)
        {
            count1Img.SetActive(true);
        }else if(value == 2)
        {
            count2Img.SetActive(true);
        }else if(value == 3)
        {
            count3Img.SetActive(true);
        }
        truckMaxText.text = value.ToString();
    }

   



}
