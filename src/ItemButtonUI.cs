/*
 * Item button that shows the player's stock of one item in two text fields and asks GamePlayer to
 * use that item on click, playing a feedback clip only when the use succeeds.
 */
using UnityEngine;
using TMPro;
using UnityEngine.UI;

public class ItemButtonUI : MonoBehaviour
{
    public PlayerItem Item;
    [SerializeField] TextMeshProUGUI text;
    [SerializeField] TextMeshProUGUI textBack;
    [SerializeField] Button button;

    Animation anim;
    private void Awake()
    {
        // Filling the count in Awake makes it correct before the first frame; Update then
        // refreshes it every frame.
        UpdateItemAmount();
    }
    private void Update()
    {
        UpdateItemAmount();
    }
    void Start()
    {
        anim = GetComponent<Animation>();
    }

    void UpdateItemAmount()
    {
        if (GlobalVariables.PlayerInfo != null)
        {
            text.text = GlobalVariables.PlayerInfo.GetItem(Item).ToString();
            textBack.text = text.text;
        }
    }

    public void ClickButton()
    {
        if (GamePlayer.Instance == null) return;

        if (GamePlayer.Instance.ClickUseItemButton(Item))
        {
            PlayAnim();
        }

        // The count is refreshed whether or not the item was used.
        UpdateItemAmount();
    }
    
    public void PlayAnim()
    {
        anim.Stop();
        anim.Play();
    }
}
